//==================================
// Description:お知らせ情報
//==================================

using System;

using XDR.Translator;


/*****
 * お知らせ情報
*****/
    [Serializable]
    public sealed class STAR_ST_Notice : XDR.IMessage {
	/// <summary>
	/// Written first for a top-level notice and verified by Load before any field.
	/// </summary>
	public const int nMsgID = 88293434; // お知らせ情報
	protected bool bSubMessageFlag;
	public long noticeSeq; // お知らせシーケンス番号
	public string linkUrl; // リンク先URL
	public string bannerUrl; // バナー画像URL

	public STAR_ST_Notice() {
		bSubMessageFlag = false;
	}
	
	public override int GetID() {
		return nMsgID;
	}
	
	public override string GetName() {
		return "STAR_ST_Notice";
	}
	
	/// <summary>
	/// A long followed by two UTF-8 strings, so the total grows with the encoded lengths of linkUrl
	/// and bannerUrl.
	/// </summary>
	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag) {
			nLength += XDR.Translator.Serializer.GetIntLength (nMsgID);
		}		
		nLength += XDR.Translator.Serializer.GetLongLength (noticeSeq);
		nLength += XDR.Translator.Serializer.GetStringLength (linkUrl, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength (bannerUrl, "utf-8");
		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream) {
		if (!bSubMessageFlag) {
			stream.Write (System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// noticeSeq, then linkUrl, then bannerUrl, which is the order Load reads. Both URLs are
		// strings, so swapping them on one side would decode without error but exchange the two
		// values.
		XDR.Translator.Serializer.SaveLong (stream, noticeSeq);
		XDR.Translator.Serializer.SaveString (stream, linkUrl, "utf-8");
		XDR.Translator.Serializer.SaveString (stream, bannerUrl, "utf-8");
	}
	
	public override void Load(System.IO.BinaryReader stream) {
		if (!bSubMessageFlag) {
			int nID = System.Net.IPAddress.NetworkToHostOrder (stream.ReadInt32());
			// On a mismatch, XDRException is thrown with noticeSeq and both URLs left unchanged.
			if (nID != nMsgID) {
				throw new XDR.XDRException("STAR_ST_Notice.Load() - Invalid message identifier");
			}
		}
		noticeSeq = XDR.Translator.Serializer.LoadLong (stream);
		// Both strings use "utf-8", matching Save; a different encoding on either side corrupts
		// the text and misplaces bannerUrl.
		linkUrl = XDR.Translator.Serializer.LoadString (stream, "utf-8");
		bannerUrl = XDR.Translator.Serializer.LoadString (stream, "utf-8");
	}
	
	/// <summary>
	/// Set to true when this record is nested in another message, so the ID header is skipped in
	/// GetLength, Save and Load.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag) {
		this.bSubMessageFlag = bSubMessageFlag;
	}
	
	public override bool GetSubMessageFlag() {
		return this.bSubMessageFlag;
	}
}
