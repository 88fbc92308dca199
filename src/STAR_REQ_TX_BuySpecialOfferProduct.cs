/*
 * Encodes and decodes a request that carries a single UTF-8 string, productId, after the optional
 * big-endian message identifier. GetLength sizes the string with the same encoding name Save and
 * Load use, so the reported length matches the written bytes. Load throws if the identifier read
 * does not match.
 */
using System;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_TX_BuySpecialOfferProduct : IMessage
{
	public const int nMsgID = 24236794;

	/// <summary>
	/// This is the only payload field. It is stored and read as UTF-8 text.
	/// </summary>
	public String productId;

	private bool bSubMessageFlag;

	public STAR_REQ_TX_BuySpecialOfferProduct()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_TX_BuySpecialOfferProduct.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_TX_BuySpecialOfferProduct";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// The string's size comes from the serializer for the UTF-8 form, not from the character
		// count. Multibyte characters can therefore make it larger than productId.Length.
		nLength += Translator.Serializer.GetStringLength(this.productId, "utf-8");
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		Translator.Serializer.SaveString(stream, this.productId, "utf-8");
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_TX_BuySpecialOfferProduct.Load() - Invalid message identifier");
			}
		}
		// The string is read right after the identifier, or first of all when the sub-message flag
		// is set.
		this.productId = Translator.Serializer.LoadString(stream, "utf-8");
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
