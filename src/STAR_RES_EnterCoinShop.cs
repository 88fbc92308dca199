/*
 * Encodes and decodes a response that holds two lists of nested product structures. After the
 * optional identifier, each list is written as a big-endian 32-bit count followed by its elements.
 * Coin products come first and package products second, and the serializer's message routines
 * handle each element. GetLength, Save and Load walk the lists in that same order, and Load
 * rebuilds both lists from the stream.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_EnterCoinShop : IMessage
{
	public const int nMsgID = 252390122;

	/// <summary>
	/// This list is written first, and its count sits directly after the identifier.
	/// </summary>
	public List<STAR_ST_CoinProduct> coinProductList = new List<STAR_ST_CoinProduct>();

	/// <summary>
	/// This list is written second. Its count follows the last coin product element.
	/// </summary>
	public List<STAR_ST_CoinPackageProduct> coinPackageProductList = new List<STAR_ST_CoinPackageProduct>();

	private bool bSubMessageFlag;

	public STAR_RES_EnterCoinShop()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_EnterCoinShop.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_EnterCoinShop";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// These are the 4 bytes of the coin product count, followed by each element's own length.
		nLength += 4;
		List<STAR_ST_CoinProduct>.Enumerator enumerator = this.coinProductList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			STAR_ST_CoinProduct current = enumerator.Current;
			nLength += Translator.Serializer.GetMessageLength(current);
		}
		// This is the second count int, added even when coinProductList is empty. For example,
		// with the flag set and both lists empty, the total is 8.
		nLength += 4;
		List<STAR_ST_CoinPackageProduct>.Enumerator enumerator2 = this.coinPackageProductList.GetEnumerator();
		while (enumerator2.MoveNext())
		{
			STAR_ST_CoinPackageProduct current2 = enumerator2.Current;
			nLength += Translator.Serializer.GetMessageLength(current2);
		}
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// Each count is converted to network byte order before writing, matching the
		// NetworkToHostOrder calls in Load.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.coinProductList.Count));
		List<STAR_ST_CoinProduct>.Enumerator enumerator = this.coinProductList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			STAR_ST_CoinProduct current = enumerator.Current;
			Translator.Serializer.SaveMessage(stream, current);
		}
		// This count must come after every coin element. Load reads it only once the first loop
		// has consumed them.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.coinPackageProductList.Count));
		List<STAR_ST_CoinPackageProduct>.Enumerator enumerator2 = this.coinPackageProductList.GetEnumerator();
		while (enumerator2.MoveNext())
		{
			STAR_ST_CoinPackageProduct current2 = enumerator2.Current;
			Translator.Serializer.SaveMessage(stream, current2);
		}
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_RES_EnterCoinShop.Load() - Invalid message identifier");
			}
		}
		// Clearing first keeps a reused response from mixing old entries with newly loaded ones.
		this.coinProductList.Clear();
		int nCoinCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int i = 0; i < nCoinCount; i++)
		{
			// A fresh instance for each element means every list entry is a distinct object that
			// LoadMessage fills.
			STAR_ST_CoinProduct coinProduct = new STAR_ST_CoinProduct();
			Translator.Serializer.LoadMessage(stream, coinProduct);
			this.coinProductList.Add(coinProduct);
		}
		this.coinPackageProductList.Clear();
		// This is read only after the first loop, because the package count's position in the
		// stream depends on how many coin elements came before it.
		int nPackageCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// A count of zero or below leaves coinPackageProductList empty.
		for (int j = 0; j < nPackageCount; j++)
		{
			STAR_ST_CoinPackageProduct packageProduct = new STAR_ST_CoinPackageProduct();
			Translator.Serializer.LoadMessage(stream, packageProduct);
			this.coinPackageProductList.Add(packageProduct);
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
