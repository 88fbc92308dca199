/*
 * Encodes and decodes a request with a UTF-8 string, productId, followed by an int, productSeq.
 * GetLength, Save and Load all use that field order. Swapping it in only one of them would make
 * the reader take string bytes as the int, or the reverse. The identifier prefix appears only
 * while the sub-message flag is clear.
 */
using System;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_TX_BuyCoin : IMessage
{
	public const int nMsgID = 28005354;

	public String productId;

	public int productSeq;

	private bool bSubMessageFlag;

	public STAR_REQ_TX_BuyCoin()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_TX_BuyCoin.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_TX_BuyCoin";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This passes the same encoding name as Save, so the counted size matches the UTF-8 bytes
		// actually produced.
		nLength += Translator.Serializer.GetStringLength(this.productId, "utf-8");
		nLength += Translator.Serializer.GetIntLength(this.productSeq);
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The encoding here must match the one Load uses, or non-ASCII characters will not
		// round-trip.
		Translator.Serializer.SaveString(stream, this.productId, "utf-8");
		Translator.Serializer.SaveInt(stream, this.productSeq);
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_TX_BuyCoin.Load() - Invalid message identifier");
			}
		}
		// This must stay before productSeq, in the same order Save writes them.
		this.productId = Translator.Serializer.LoadString(stream, "utf-8");
		// This is read last, because Save writes it after the string.
		this.productSeq = Translator.Serializer.LoadInt(stream);
	}

	override public void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}

	override public bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
