//==================================
// Description:プロフィール情報
//==================================

using System;

using XDR.Translator;


/*****
 * プロフィール情報
*****/
    [Serializable]
    public sealed class STAR_ST_Profile : XDR.IMessage {
	/// <summary>
	/// First int of a top-level profile on the wire; Load rejects any other value.
	/// </summary>
	public const int nMsgID = 134567162; // プロフィール情報
	protected bool bSubMessageFlag;
	public string userNo; // ユーザーNo
	public int repCar; // リプレイス先の車
	public int lastStageNo; // 最終到達ステージNo
	public int coinCount; // 所持コイン枚数

	public STAR_ST_Profile() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Profile";
	}
	
	/// <summary>
	/// One UTF-8 string, then three ints. Only userNo's contribution depends on its content.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetStringLength (userNo, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength (repCar);
		nLength += XDR.Translator.Serializer.GetIntLength (lastStageNo);
		nLength += XDR.Translator.Serializer.GetIntLength (coinCount);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// userNo is a string, not a number, so it goes through SaveString with "utf-8". It is the
		// first field after the header, and the three ints follow in the order Load reads them
		// back.
		XDR.Translator.Serializer.SaveString (stream, userNo, "utf-8");
		XDR.Translator.Serializer.SaveInt (stream, repCar);
		XDR.Translator.Serializer.SaveInt (stream, lastStageNo);
		XDR.Translator.Serializer.SaveInt (stream, coinCount);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// A wrong ID throws before userNo or any count is replaced.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Profile.Load() - Invalid message identifier");
			}
		}
		userNo = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		// repCar, lastStageNo and coinCount are all ints read in sequence. Their order must match
		// Save exactly, because a swap would not be detected.
		repCar = XDR.Translator.Serializer.LoadInt (stream);
		lastStageNo = XDR.Translator.Serializer.LoadInt (stream);
		coinCount = XDR.Translator.Serializer.LoadInt (stream);
	}
	
	/// <summary>
	/// Both ends must agree on this flag; otherwise the four-field layout is read starting at the
	/// wrong offset.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
