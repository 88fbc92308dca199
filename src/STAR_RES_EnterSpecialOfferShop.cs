/*
 * Encodes and decodes a response that holds one list of nested special-offer product structures.
 * After the optional identifier, Save writes a big-endian 32-bit element count and then each
 * element through the serializer's message routine. Load reads the count and builds that many new
 * elements into the cleared list. GetLength adds 4 for the count plus each element's reported
 * length, so it matches what Save writes.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_EnterSpecialOfferShop : IMessage
{
	public const int nMsgID = 183337482;

	/// <summary>
	/// This is created at construction, so an empty response encodes as a zero count instead of
	/// failing on a null list.
	/// </summary>
	public List<STAR_ST_SpecialOfferProduct> packageProductList = new List<STAR_ST_SpecialOfferProduct>();

	private bool bSubMessageFlag;

	public STAR_RES_EnterSpecialOfferShop()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_EnterSpecialOfferShop.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_EnterSpecialOfferShop";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This is the 4-byte element count, which is written even for an empty list. With the flag
		// set and no elements, GetLength returns 4.
		nLength += 4;
		List<STAR_ST_SpecialOfferProduct>.Enumerator enumerator = this.packageProductList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			STAR_ST_SpecialOfferProduct current = enumerator.Current;
			nLength += Translator.Serializer.GetMessageLength(current);
		}
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The count precedes the elements, so Load can size its loop before reading any product.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.packageProductList.Count));
		List<STAR_ST_SpecialOfferProduct>.Enumerator enumerator = this.packageProductList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			STAR_ST_SpecialOfferProduct current = enumerator.Current;
			Translator.Serializer.SaveMessage(stream, current);
		}
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_RES_EnterSpecialOfferShop.Load() - Invalid message identifier");
			}
		}
		// Clearing first makes Load replace the list's contents rather than add to them.
		this.packageProductList.Clear();
		int nCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int i = 0; i < nCount; i++)
		{
			// Each element gets its own new object, which LoadMessage fills from the stream before
			// it is added.
			STAR_ST_SpecialOfferProduct product = new STAR_ST_SpecialOfferProduct();
			Translator.Serializer.LoadMessage(stream, product);
			this.packageProductList.Add(product);
		}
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
