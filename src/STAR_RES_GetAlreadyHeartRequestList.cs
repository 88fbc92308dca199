/*
 * Serializes a response whose payload is a list of strings, friendNoList. Save writes the list
 * size as a big-endian 32-bit int after the optional identifier, followed by each element as a
 * UTF-8 string. Load reads the size and then that many strings back into the cleared list.
 * GetLength sums the same parts so it agrees with Save.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_GetAlreadyHeartRequestList : IMessage
{
	public const int nMsgID = 28390522;

	/// <summary>
	/// A non-null empty list exists from construction, so an unfilled response encodes as a zero
	/// count.
	/// </summary>
	public List<String> friendNoList = new List<String>();

	private bool bSubMessageFlag;

	public STAR_RES_GetAlreadyHeartRequestList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_GetAlreadyHeartRequestList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_GetAlreadyHeartRequestList";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This is the 32-bit size prefix, which is present even for an empty list. In that case,
		// with the flag set, the length is 4.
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
		// The size is written ahead of the strings, so the reader knows how many to expect.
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
				throw new XDRException("STAR_RES_GetAlreadyHeartRequestList.Load() - Invalid message identifier");
			}
		}
		// Earlier contents are discarded, so the list reflects only this stream.
		this.friendNoList.Clear();
		int nCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// The strings are appended in the order they were written, which preserves list order.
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
