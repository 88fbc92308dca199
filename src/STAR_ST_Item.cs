//==================================
// Description:アイテム情報
//==================================

using System;

using XDR.Translator;


/*****
 * アイテム情報
*****/
    [Serializable]
    public sealed class STAR_ST_Item : XDR.IMessage {
	/// <summary>
	/// Written in front of the two ints for a top-level record and verified on Load.
	/// </summary>
	public const int nMsgID = 261022282; // アイテム情報
	protected bool bSubMessageFlag;
	public int itemId; // アイテムID
	public int itemCount; // 個数

	public STAR_ST_Item() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Item";
	}
	
	/// <summary>
	/// Top-level length is the ID header plus two int lengths. As a sub-message, only the two ints
	/// count.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (itemId);
		nLength += XDR.Translator.Serializer.GetIntLength (itemCount);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// itemId is written before itemCount, and Load reads them in the same order. Because both
		// are ints, swapping them on one side would still decode without error, but the two values
		// would be exchanged.
		XDR.Translator.Serializer.SaveInt (stream, itemId);
		XDR.Translator.Serializer.SaveInt (stream, itemCount);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			// A wrong identifier throws here, before itemId or itemCount is overwritten.
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Item.Load() - Invalid message identifier");
			}
		}
		itemId = XDR.Translator.Serializer.LoadInt (stream);
		itemCount = XDR.Translator.Serializer.LoadInt (stream);
	}
	
	/// <summary>
	/// Must be set the same way on both the writer and the reader, or the missing or extra ID
	/// header shifts both ints.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
