//==================================
// Description:アイテム所持情報
//==================================

using System;

using XDR.Translator;


/*****
 * アイテム所持情報
*****/
    [Serializable]
    public sealed class STAR_ST_ItemInven : XDR.IMessage {
	/// <summary>
	/// Leads a top-level record on the wire; Load throws XDRException when the first int read
	/// differs.
	/// </summary>
	public const int nMsgID = 86192842; // アイテム所持情報
	protected bool bSubMessageFlag;
	public int itemId; // アイテムID
	public int itemChargeCount; // 課金所持個数
	public int itemFreeCount; // 未課金所持個数
	public string itemJson; // アイテムJSON

	public STAR_ST_ItemInven() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_ItemInven";
	}
	
	/// <summary>
	/// Three ints, then one UTF-8 string, matching Save's order. itemJson is the only part whose
	/// size depends on content.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (itemId);
		nLength += XDR.Translator.Serializer.GetIntLength (itemChargeCount);
		nLength += XDR.Translator.Serializer.GetIntLength (itemFreeCount);
		nLength += XDR.Translator.Serializer.GetStringLength (itemJson, "utf-8");
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The charged count and the free count are separate ints in this fixed order. Load reads
		// them in the same order, so swapping the two lines on one side alone would quietly
		// exchange the two counts instead of failing.
		XDR.Translator.Serializer.SaveInt (stream, itemId);
		XDR.Translator.Serializer.SaveInt (stream, itemChargeCount);
		XDR.Translator.Serializer.SaveInt (stream, itemFreeCount);
		XDR.Translator.Serializer.SaveString (stream, itemJson, "utf-8");
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// Checked before any field is read, so a mismatch leaves all four fields as they were.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_ItemInven.Load() - Invalid message identifier");
			}
		}
		itemId = XDR.Translator.Serializer.LoadInt (stream);
		itemChargeCount = XDR.Translator.Serializer.LoadInt (stream);
		itemFreeCount = XDR.Translator.Serializer.LoadInt (stream);
		// Decoded with "utf-8" to match SaveString; the string is last, so nothing after it
		// depends on its length.
		itemJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
	}
	
	/// <summary>
	/// Set by an enclosing message so this record is written and read without its ID header.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
