//==================================
// Description:アイテム所持ログ情報
//==================================

using System;

using XDR.Translator;


/*****
 * アイテム所持ログ情報
*****/
    [Serializable]
    public sealed class STAR_ST_ItemInvenLog : XDR.IMessage {
	/// <summary>
	/// Prefixed to a top-level log record and compared on Load.
	/// </summary>
	public const int nMsgID = 245953210; // アイテム所持ログ情報
	protected bool bSubMessageFlag;
	public int logType; // ログ種別
	public string logJson; // ログ情報JSON
	public long logRegDate; // ログ登録日時
	public int itemId; // アイテムID
	public int itemChargeBeforeCount; // 変更前課金所持個数
	public int itemChargeAfterCount; // 変更後課金所持個数
	public int itemFreeBeforeCount; // 変更前未課金所持個数
	public int itemFreeAfterCount; // 変更後未課金所持個数
	public string itemBeforeJson; // 変更前アイテムJSON
	public string itemAfterJson; // 変更後アイテムJSON
	public int stageNo; // ステージNo

	public STAR_ST_ItemInvenLog() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_ItemInvenLog";
	}
	
	/// <summary>
	/// Sums the optional ID header with seven ints, one long and three UTF-8 strings, in the order
	/// Save writes them. Only logJson, itemBeforeJson and itemAfterJson vary in size, so each one
	/// must be counted here in the same position it has in Save.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (logType);
		nLength += XDR.Translator.Serializer.GetStringLength (logJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetLongLength (logRegDate);
		nLength += XDR.Translator.Serializer.GetIntLength (itemId);
		nLength += XDR.Translator.Serializer.GetIntLength (itemChargeBeforeCount);
		nLength += XDR.Translator.Serializer.GetIntLength (itemChargeAfterCount);
		nLength += XDR.Translator.Serializer.GetIntLength (itemFreeBeforeCount);
		nLength += XDR.Translator.Serializer.GetIntLength (itemFreeAfterCount);
		nLength += XDR.Translator.Serializer.GetStringLength (itemBeforeJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength (itemAfterJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength (stageNo);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The order on the wire is: logType, logJson, logRegDate, itemId, the charged before/after
		// pair, the free before/after pair, the two JSON snapshots, then stageNo. Load follows
		// exactly this sequence.
		XDR.Translator.Serializer.SaveInt (stream, logType);
		XDR.Translator.Serializer.SaveString (stream, logJson, "utf-8");
		XDR.Translator.Serializer.SaveLong (stream, logRegDate);
		XDR.Translator.Serializer.SaveInt (stream, itemId);
		// Before and after values are stored as separate ints, and the code never computes the
		// change. A reader derives it, e.g. charged before 10 and after 7 means a change of -3.
		XDR.Translator.Serializer.SaveInt (stream, itemChargeBeforeCount);
		XDR.Translator.Serializer.SaveInt (stream, itemChargeAfterCount);
		XDR.Translator.Serializer.SaveInt (stream, itemFreeBeforeCount);
		XDR.Translator.Serializer.SaveInt (stream, itemFreeAfterCount);
		XDR.Translator.Serializer.SaveString (stream, itemBeforeJson, "utf-8");
		XDR.Translator.Serializer.SaveString (stream, itemAfterJson, "utf-8");
		XDR.Translator.Serializer.SaveInt (stream, stageNo);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// A mismatch throws before any of the eleven fields is overwritten.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_ItemInvenLog.Load() - Invalid message identifier");
			}
		}
		logType = XDR.Translator.Serializer.LoadInt (stream);
		logJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		logRegDate = XDR.Translator.Serializer.LoadLong (stream);
		itemId = XDR.Translator.Serializer.LoadInt (stream);
		itemChargeBeforeCount = XDR.Translator.Serializer.LoadInt (stream);
		itemChargeAfterCount = XDR.Translator.Serializer.LoadInt (stream);
		itemFreeBeforeCount = XDR.Translator.Serializer.LoadInt (stream);
		itemFreeAfterCount = XDR.Translator.Serializer.LoadInt (stream);
		// Read in the same before-then-after order Save uses. Swapping the two lines would still
		// decode cleanly but exchange the snapshots.
		itemBeforeJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		itemAfterJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		// stageNo is the last field, so it can only be located after both variable-length JSON
		// strings have been consumed.
		stageNo = XDR.Translator.Serializer.LoadInt (stream);
	}
	
	/// <summary>
	/// Set by a parent message before Save or Load, so the header is omitted on both sides
	/// consistently.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
