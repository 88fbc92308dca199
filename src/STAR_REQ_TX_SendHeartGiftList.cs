/*
 * Encodes and decodes a request that holds a list of strings, friendNoList. On the wire, the
 * optional identifier is followed by a big-endian 32-bit element count, then by each string in
 * list order as UTF-8. GetLength mirrors that layout so it matches what Save writes. Load reads
 * the count first and then exactly that many strings.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_TX_SendHeartGiftList : IMessage
{
	public const int nMsgID = 35866938;

	/// <summary>
	/// This is initialized here, so Save and GetLength can enumerate it without a null check. Load
	/// refills this same instance.
	/// </summary>
	public List<String> friendNoList = new List<String>();

	private bool bSubMessageFlag;

	public STAR_REQ_TX_SendHeartGiftList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_TX_SendHeartGiftList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_TX_SendHeartGiftList";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// The 4 counts the element-count int that Save writes before the strings, even when the
		// list is empty. For example, with the flag set and two strings, the length is 4 plus the
		// two string lengths.
		nLength += 4;
		List<String>.Enumerator enumerator = this.friendNoList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			String current = enumerator.Current;
			nLength += Translator.Serializer.GetStringLength(current, "utf-8");
		}
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The count is written by hand in network byte order, matching how Load reads it with
		// NetworkToHostOrder.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.friendNoList.Count));
		List<String>.Enumerator enumerator = this.friendNoList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			String current = enumerator.Current;
			Translator.Serializer.SaveString(stream, current, "utf-8");
		}
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_TX_SendHeartGiftList.Load() - Invalid message identifier");
			}
		}
		// The list is cleared first, so loading into a reused object replaces earlier contents
		// instead of adding to them.
		this.friendNoList.Clear();
		int nCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// A count of zero or below leaves the list empty, because the loop body does not run.
		for (int i = 0; i < nCount; i++)
		{
			String item = Translator.Serializer.LoadString(stream, "utf-8");
			this.friendNoList.Add(item);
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
