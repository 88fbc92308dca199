/*
 * Serializes a response whose payload is a list of strings, friendNoList. After the optional
 * identifier, Save writes the list size as a big-endian 32-bit int and then each element as a
 * UTF-8 string. Load reverses this by reading the size and then that many strings into the cleared
 * list. GetLength adds 4 for the size field plus each string's encoded length.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_TX_SendHeartRequestList : IMessage
{
	public const int nMsgID = 194329338;

	/// <summary>
	/// A non-null list exists from construction, so an unfilled response still encodes as a zero
	/// count.
	/// </summary>
	public List<String> friendNoList = new List<String>();

	private bool bSubMessageFlag;

	public STAR_RES_TX_SendHeartRequestList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_TX_SendHeartRequestList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_TX_SendHeartRequestList";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This covers the 32-bit size prefix. An empty list with the flag set therefore yields
		// exactly 4.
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
		// The size goes out before any element, so the reader knows how many strings follow.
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
				throw new XDRException("STAR_RES_TX_SendHeartRequestList.Load() - Invalid message identifier");
			}
		}
		// Old entries are dropped before reading, so the list ends up holding only what this
		// stream contained.
		this.friendNoList.Clear();
		int nCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// The strings are read in the same order Save wrote them, so list order is preserved.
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
