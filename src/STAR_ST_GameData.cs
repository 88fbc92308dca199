//==================================
// Description:ゲーム情報情報
//==================================

using System;

using XDR.Translator;


/*****
 * ゲーム情報情報
*****/
    [Serializable]
    public sealed class STAR_ST_GameData : XDR.IMessage {
	/// <summary>
	/// Expected as the first int of a top-level stream; a different value makes Load throw.
	/// </summary>
	public const int nMsgID = 260800794; // ゲーム情報情報
	protected bool bSubMessageFlag;
	public string dataId; // データID
	public long val; // 整数値
	public string valJson; // 文字列

	public STAR_ST_GameData() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_GameData";
	}
	
	/// <summary>
	/// The long sits between two UTF-8 strings, so the total varies with the contents of dataId and
	/// valJson rather than being fixed.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetStringLength (dataId, "utf-8");
		nLength += XDR.Translator.Serializer.GetLongLength (val);
		nLength += XDR.Translator.Serializer.GetStringLength (valJson, "utf-8");
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// Load expects dataId, val, valJson in this order. Because the long follows a
		// variable-length string, a reader must decode dataId completely before it can locate val.
		XDR.Translator.Serializer.SaveString (stream, dataId, "utf-8");
		XDR.Translator.Serializer.SaveLong (stream, val);
		XDR.Translator.Serializer.SaveString (stream, valJson, "utf-8");
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			// On a mismatch, XDRException is thrown before dataId, val or valJson change.
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_GameData.Load() - Invalid message identifier");
			}
		}
		// Both strings are read with the same "utf-8" encoding they were saved with. Changing the
		// encoding on one side alone garbles the text and the offset of every later field.
		dataId = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		val = XDR.Translator.Serializer.LoadLong (stream);
		valJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
	}
	
	/// <summary>
	/// Set to true when this record is embedded in a parent, so its header is skipped in all three
	/// of GetLength, Save and Load.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
