//==================================
// Description:ステージログ情報
//==================================

using System;

using XDR.Translator;


/*****
 * ステージログ情報
*****/
    [Serializable]
    public sealed class STAR_ST_StageLog : XDR.IMessage {
	/// <summary>
	/// Written ahead of a top-level stage log and checked by Load.
	/// </summary>
	public const int nMsgID = 98828090; // ステージログ情報
	protected bool bSubMessageFlag;
	public int logType; // ログ種別
	public string logJson; // ログ情報JSON
	public int playNo; // ステージ番号
	public int playScore; // スコア
	public long playStartDate; // プレイ開始日時
	public long playEndDate; // プレイ終了日時
	public sbyte playMedalType; // プレイ終了時の獲得メダル種別
	public int moveCount; // 進んだ距離
	public int continueCount; // コンティニューした回数
	public bool useItem; // アイテム使用したか
	public int repItemId; // リプレイスしたアイテムID

	public STAR_ST_StageLog() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_StageLog";
	}
	
	/// <summary>
	/// Adds up eleven fields: six ints, one UTF-8 string, two longs, one sbyte and one boolean, in
	/// Save's order. logJson is the only one whose size depends on content.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (logType);
		nLength += XDR.Translator.Serializer.GetStringLength (logJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength (playNo);
		nLength += XDR.Translator.Serializer.GetIntLength (playScore);
		nLength += XDR.Translator.Serializer.GetLongLength (playStartDate);
		nLength += XDR.Translator.Serializer.GetLongLength (playEndDate);
		nLength += XDR.Translator.Serializer.GetSByteLength (playMedalType);
		nLength += XDR.Translator.Serializer.GetIntLength (moveCount);
		nLength += XDR.Translator.Serializer.GetIntLength (continueCount);
		nLength += XDR.Translator.Serializer.GetBooleanLength (useItem);
		nLength += XDR.Translator.Serializer.GetIntLength (repItemId);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// Load reads these in exactly this sequence. Many adjacent fields share the int type, so a
		// misordered pair would decode without error but swap the values.
		XDR.Translator.Serializer.SaveInt (stream, logType);
		XDR.Translator.Serializer.SaveString (stream, logJson, "utf-8");
		XDR.Translator.Serializer.SaveInt (stream, playNo);
		XDR.Translator.Serializer.SaveInt (stream, playScore);
		// Start and end are separate longs; the code stores no duration. A reader derives it from
		// the two values, e.g. start 1000 and end 1600 give 600 in whatever unit the values use.
		XDR.Translator.Serializer.SaveLong (stream, playStartDate);
		XDR.Translator.Serializer.SaveLong (stream, playEndDate);
		// The sbyte sits between the longs and the ints, so its width must match LoadSByte, or
		// moveCount and every field after it are misread.
		XDR.Translator.Serializer.SaveSByte (stream, playMedalType);
		XDR.Translator.Serializer.SaveInt (stream, moveCount);
		XDR.Translator.Serializer.SaveInt (stream, continueCount);
		// The boolean is written through SaveBoolean and read back with LoadBoolean, just before
		// the final int repItemId.
		XDR.Translator.Serializer.SaveBoolean (stream, useItem);
		XDR.Translator.Serializer.SaveInt (stream, repItemId);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// A mismatch throws before any of the eleven fields changes.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_StageLog.Load() - Invalid message identifier");
			}
		}
		logType = XDR.Translator.Serializer.LoadInt (stream);
		logJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		playNo = XDR.Translator.Serializer.LoadInt (stream);
		playScore = XDR.Translator.Serializer.LoadInt (stream);
		playStartDate = XDR.Translator.Serializer.LoadLong (stream);
		playEndDate = XDR.Translator.Serializer.LoadLong (stream);
		playMedalType = XDR.Translator.Serializer.LoadSByte (stream);
		moveCount = XDR.Translator.Serializer.LoadInt (stream);
		continueCount = XDR.Translator.Serializer.LoadInt (stream);
		useItem = XDR.Translator.Serializer.LoadBoolean (stream);
		// repItemId is the last field; an exact read here confirms that every earlier field
		// consumed the number of bytes Save wrote.
		repItemId = XDR.Translator.Serializer.LoadInt (stream);
	}
	
	/// <summary>
	/// Must be true on both the writer and the reader when this log is embedded, otherwise the
	/// header offset breaks the whole layout.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
