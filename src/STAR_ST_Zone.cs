//==================================
// Description:ゾーン情報
//==================================

using System;

using XDR.Translator;


/*****
 * ゾーン情報
*****/
    [Serializable]
    public sealed class STAR_ST_Zone : XDR.IMessage {
	/// <summary>
	/// First int of a top-level zone record; Load throws if it differs.
	/// </summary>
	public const int nMsgID = 28515370; // ゾーン情報
	protected bool bSubMessageFlag;
	public int zoneNo; // ゾーンNo
	public long zoneOpenDate; // ゾーン開放日時
	public string zoneJson; // ゾーン情報ＪＳＯＮ
	public sbyte bonusStageMedalType; // ボーナスステージのメダル種別

	public STAR_ST_Zone() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Zone";
	}
	
	/// <summary>
	/// Sums an int, a long, a UTF-8 string and an sbyte. zoneJson is the variable-size part, and
	/// the sbyte that follows it is counted with GetSByteLength.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (zoneNo);
		nLength += XDR.Translator.Serializer.GetLongLength (zoneOpenDate);
		nLength += XDR.Translator.Serializer.GetStringLength (zoneJson, "utf-8");
		nLength += XDR.Translator.Serializer.GetSByteLength (bonusStageMedalType);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// zoneNo, zoneOpenDate, zoneJson, bonusStageMedalType is the order Load reads. The sbyte
		// trails the string, so a reader must decode zoneJson fully before it reaches the medal
		// type.
		XDR.Translator.Serializer.SaveInt (stream, zoneNo);
		XDR.Translator.Serializer.SaveLong (stream, zoneOpenDate);
		XDR.Translator.Serializer.SaveString (stream, zoneJson, "utf-8");
		XDR.Translator.Serializer.SaveSByte (stream, bonusStageMedalType);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// On a wrong identifier, XDRException is thrown and all four fields keep their
			// previous values.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Zone.Load() - Invalid message identifier");
			}
		}
		zoneNo = XDR.Translator.Serializer.LoadInt (stream);
		zoneOpenDate = XDR.Translator.Serializer.LoadLong (stream);
		zoneJson = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		// Read with LoadSByte to match SaveSByte; a mismatched width here would misreport the
		// medal type and leave bytes unread.
		bonusStageMedalType = XDR.Translator.Serializer.LoadSByte (stream);
	}
	
	/// <summary>
	/// A parent message sets this so the zone record is written and read without its leading ID.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
