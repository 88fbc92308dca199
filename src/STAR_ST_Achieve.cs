//==================================
// Description:実績情報
//==================================

using System;

using XDR.Translator;


/*****
 * 実績情報
*****/
    [Serializable]
    public sealed class STAR_ST_Achieve : XDR.IMessage {
	/// <summary>
	/// Written ahead of the fields for a top-level message; Load rejects any stream whose first int
	/// differs from it.
	/// </summary>
	public const int nMsgID = 166508186; // 実績情報
	protected bool bSubMessageFlag;
	public int achieveId; // 実績ID
	public long achieveCount; // 達成回数
	public bool achieveReward; // 報酬所得フラグ

	public STAR_ST_Achieve() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Achieve";
	}
	
	/// <summary>
	/// Mirrors Save's layout: the optional ID header, then an int, a long and a boolean, in that
	/// order. A field added to Save must be added here too, or the reported length will be wrong.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetIntLength (achieveId);
		nLength += XDR.Translator.Serializer.GetLongLength (achieveCount);
		nLength += XDR.Translator.Serializer.GetBooleanLength (achieveReward);
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// This order is the wire format. Load reads achieveId, achieveCount and achieveReward back
		// in exactly this sequence, so reordering only one side corrupts every field after the
		// change.
		XDR.Translator.Serializer.SaveInt (stream, achieveId);
		XDR.Translator.Serializer.SaveLong (stream, achieveCount);
		XDR.Translator.Serializer.SaveBoolean (stream, achieveReward);
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			// The identifier is checked before any field is touched, so the wrong message type
			// throws XDRException while the fields keep their earlier values.
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Achieve.Load() - Invalid message identifier");
			}
		}
		achieveId = XDR.Translator.Serializer.LoadInt (stream);
		achieveCount = XDR.Translator.Serializer.LoadLong (stream);
		achieveReward = XDR.Translator.Serializer.LoadBoolean (stream);
	}
	
	/// <summary>
	/// A parent message that embeds this one sets it to true, so the ID header is neither counted,
	/// written nor read.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
