/*
 * Encodes and decodes a response that holds a list of strings, friendNoList. The layout after the
 * optional identifier is a big-endian 32-bit count followed by that many UTF-8 strings in list
 * order. GetLength, Save and Load follow the same layout. Load empties the list before filling it,
 * so the result holds only what was read.
 */
using System;
using System.Collections.Generic;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_GetAlreadyHeartGiftList : IMessage
{
	public const int nMsgID = 121154906;

	/// <summary>
	/// This starts empty rather than null, so Save and GetLength work on a response with no
	/// entries.
	/// </summary>
	public List<String> friendNoList = new List<String>();

	private bool bSubMessageFlag;

	public STAR_RES_GetAlreadyHeartGiftList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_GetAlreadyHeartGiftList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_GetAlreadyHeartGiftList";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This counts the 4-byte element-count prefix. For example, with the flag set and three
		// strings, the total is 4 plus the three UTF-8 string lengths.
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
		// The count is converted to network byte order here because Load reads it back through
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
				throw new XDRException("STAR_RES_GetAlreadyHeartGiftList.Load() - Invalid message identifier");
			}
		}
		// The list is cleared so that loading twice into one object does not duplicate entries.
		this.friendNoList.Clear();
		int nCount = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// A count of zero or below skips the loop and leaves the list empty.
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
