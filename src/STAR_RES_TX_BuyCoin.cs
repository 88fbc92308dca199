/*
 * Encodes and decodes a response that carries a single UTF-8 string, productId, after the optional
 * message identifier. The identifier is written big-endian and checked on Load unless the
 * sub-message flag is set. GetLength sizes the string with the same encoding name Save and Load
 * pass, so the three agree on the byte count.
 */
using System;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_TX_BuyCoin : IMessage
{
	public const int nMsgID = 237841386;

	/// <summary>
	/// This is the only payload field. It is written and read as UTF-8.
	/// </summary>
	public String productId;

	private bool bSubMessageFlag;

	public STAR_RES_TX_BuyCoin()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_TX_BuyCoin.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_TX_BuyCoin";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This is the serializer's size for the UTF-8 encoding, not the character count. For
		// non-ASCII text the two can differ.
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
				throw new XDRException("STAR_RES_TX_BuyCoin.Load() - Invalid message identifier");
			}
		}
		// The string is read directly after the identifier, or first when the sub-message flag is
		// set.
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
