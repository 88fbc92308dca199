//==================================
// Description:プロダクト購入応答
//==================================

using System;

using XDR.Translator;


/*****
 * プロダクト購入応答
*****/public sealed class STAR_RES_TX_ConfirmBuyProductMarketProcess : XDR.IMessage {
	public const int nMsgID = 261307130; // プロダクト購入応答
	protected bool bSubMessageFlag;
	/// <summary>
	/// Created with the instance, so GetLength and Save see an empty list rather than null. Load
	/// refills this same list object.
	/// </summary>
	public System.Collections.Generic.List<STAR_ST_BuyProduct> purchaseList = new System.Collections.Generic.List<STAR_ST_BuyProduct>(); // 購入情報配列

	public STAR_RES_TX_ConfirmBuyProductMarketProcess() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_RES_TX_ConfirmBuyProductMarketProcess";
	}
	
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		// These four bytes hold the element count, which Save writes as a raw int ahead of the
		// elements. Example: a top-level message with two purchases has length = ID header length
		// + 4 + the two GetMessageLength results.
		nLength += 4;
		foreach (XDR.IMessage message in purchaseList) {
			nLength += XDR.Translator.Serializer.GetMessageLength (message);
		}
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The count is byte-swapped like the ID, and Load swaps it back to learn how many elements
		// follow.
		stream.Write (System.Net.IPAddress.HostToNetworkOrder(purchaseList.Count));
		foreach (XDR.IMessage message in purchaseList) {
			XDR.Translator.Serializer.SaveMessage (stream, message);
		}
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_RES_TX_ConfirmBuyProductMarketProcess.Load() - Invalid message identifier");
			}
		}
		// Clearing first keeps a reused instance from holding entries from an earlier Load. If a
		// read throws partway through, the list keeps only the elements loaded so far.
		purchaseList.Clear();
		int purchaseList_size = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// A count of zero or less runs no iterations and leaves the list empty.
		for (int i = 0; i < purchaseList_size; i++) {
			// Each element is a fresh STAR_ST_BuyProduct, so decoded entries share no state.
			STAR_ST_BuyProduct message = new STAR_ST_BuyProduct();
			XDR.Translator.Serializer.LoadMessage (stream, message);
			purchaseList.Add (message);
		}
	}
	
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
