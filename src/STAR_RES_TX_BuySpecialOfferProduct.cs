//==================================
// Description:プロダクト購入応答
//==================================


using XDR.Translator;


/*****
 * プロダクト購入応答
*****/public sealed class STAR_RES_TX_BuySpecialOfferProduct : XDR.IMessage {
	/// <summary>
	/// Checked by Load against the first int of the stream. Save writes it first unless the
	/// sub-message flag is set.
	/// </summary>
	public const int nMsgID = 24892154; // プロダクト購入応答
	protected bool bSubMessageFlag;
	public string productId; // プロダクトID

	public STAR_RES_TX_BuySpecialOfferProduct() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_RES_TX_BuySpecialOfferProduct";
	}
	
	/// <summary>
	/// Adds up the same pieces Save writes, in the same order: the ID header when top-level, then
	/// productId. The string is measured with the same "utf-8" encoding that SaveString uses, so
	/// the reported length and the bytes written stay consistent.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetStringLength (productId, "utf-8");
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveString (stream, productId, "utf-8");
	}
	
	/// <summary>
	/// A wrong leading ID throws before productId is read, so the earlier value stays in place.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_RES_TX_BuySpecialOfferProduct.Load() - Invalid message identifier");
			}
		}
		productId = XDR.Translator.Serializer.LoadString (stream, "utf-8");
	}
	
	/// <summary>
	/// Set this before Save or Load when the message is embedded, so no ID header is written or
	/// expected.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
