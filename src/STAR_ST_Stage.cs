//==================================
// Description:ステージ情報
//==================================

using System;

using XDR.Translator;


/*****
 * ステージ情報
*****/
    [Serializable]
    public sealed class STAR_ST_Stage : XDR.IMessage {
	/// <summary>
	/// Leads a top-level stage record and is compared on Load.
	/// </summary>
	public const int nMsgID = 32372970; // ステージ情報
	protected bool bSubMessageFlag;
	public int stageNo; // ステージNo
	public int stageScore; // ステージスコア
	/// <summary>
	/// Serialized with the SByte helpers in GetLength, Save and Load. Widening the field type means
	/// changing all three calls, and it changes the wire layout the other side must read.
	/// </summary>
	public sbyte stageMedalType; // メダル種別
	public string stageJson; // ステージJSON
	public int failCount; // プレイ失敗回数
	public long firstClearDate; // 初回クリア日時

	public STAR_ST_Stage() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Stage";
	}
	
	/// <summary>
	/// Sums six fields of four kinds (int, int, sbyte, UTF-8 string, int, long), matching Save's
	/// order. stageJson is the only part of variable size.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (stageNo);
		nLength += XDR.Translator.Serializer.GetIntLength (stageScore);
		nLength += XDR.Translator.Serializer.GetSByteLength (stageMedalType);
		nLength += XDR.Translator.Serializer.GetStringLength (stageJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength (failCount);
		nLength += XDR.Translator.Serializer.GetLongLength (firstClearDate);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// This order is the format Load relies on: stageNo, stageScore, stageMedalType, stageJson,
		// failCount, firstClearDate. Inserting a field anywhere shifts everything after it.
		XDR.Translator.Serializer.SaveInt (stream, stageNo);
		XDR.Translator.Serializer.SaveInt (stream, stageScore);
		XDR.Translator.Serializer.SaveSByte (stream, stageMedalType);
		XDR.Translator.Serializer.SaveString (stream, stageJson, "utf-8");
		XDR.Translator.Serializer.SaveInt (stream, failCount);
		XDR.Translator.Serializer.SaveLong (stream, firstClearDate);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// Throws before any of the six fields is read, leaving them unchanged.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Stage.Load() - Invalid message identifier");
			}
		}
		stageNo = XDR.Translator.Serializer.LoadInt (stream);
		stageScore = XDR.Translator.Serializer.LoadInt (stream);
		// The medal type is read with LoadSByte to match SaveSByte; reading it with another width
		// would shift stageJson and every later field.
		stageMedalType = XDR.Translator.Serializer.LoadSByte (stream);
		stageJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		failCount = XDR.Translator.Serializer.LoadInt (stream);
		firstClearDate = XDR.Translator.Serializer.LoadLong (stream);
	}
	
	/// <summary>
	/// Set by an enclosing message so this record's header is neither counted nor written nor
	/// expected.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
