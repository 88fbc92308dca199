//==================================
// Description:プロダクト購入要求
//==================================


using XDR.Translator;


/*****
 * プロダクト購入要求
*****/public sealed class STAR_REQ_TX_ConfirmBuyProductMarketProcess : XDR.IMessage {
	/// <summary>
	/// Identifies this request on the wire. Save writes it first when the message is top-level, and
	/// Load compares the first int it reads against it.
	/// </summary>
	public const int nMsgID = 65511514; // プロダクト購入要求
	/// <summary>
	/// True when this message is nested inside another. GetLength, Save and Load then all skip the
	/// ID header, so the writer and the reader must agree on the flag or every field shifts by the
	/// header's size.
	/// </summary>
	protected bool bSubMessageFlag;
	public bool checkForMissing; // 不足チェック可否

	/// <summary>
	/// A new instance starts as a top-level message, so its ID header is counted, written and
	/// checked until SetSubMessageFlag(true) is called.
	/// </summary>
	public STAR_REQ_TX_ConfirmBuyProductMarketProcess() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_REQ_TX_ConfirmBuyProductMarketProcess";
	}
	
	/// <summary>
	/// Must match what Save writes: the optional ID header, then the single boolean field.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetBooleanLength (checkForMissing);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveBoolean (stream, checkForMissing);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			// The ID is read before any field, so a mismatch throws XDRException and leaves
			// checkForMissing unchanged.
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_REQ_TX_ConfirmBuyProductMarketProcess.Load() - Invalid message identifier");
			}
		}
		checkForMissing = XDR.Translator.Serializer.LoadBoolean (stream);
	}
	
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
