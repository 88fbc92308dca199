/*
 * Encodes a request that holds a list of STAR_ST_Mail items. The layout is the identifier (unless
 * the sub-message flag is set), then a 32-bit big-endian count, then each item as written by
 * Serializer.SaveMessage. GetLength, Save and Load walk these parts in the same order, so a field
 * added to one of them must be added to all three.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_GetGiftMailList :  IMessage {
	public const int nMsgID = 224610506;
	private bool bSubMessageFlag;
	public List<STAR_ST_Mail > giftMailList = new System.Collections.Generic.List<STAR_ST_Mail >();
	public STAR_REQ_GetGiftMailList()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_GetGiftMailList";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		// Four bytes for the count prefix. With two mails, the total is the identifier length plus
		// 4 plus the lengths of both mails.
		length += sizeof(Int32);
		foreach(IMessage temp in giftMailList)
		{
			length += Serializer.GetMessageLength(temp);
		}
		return length;
	}
	public override void Save(BinaryWriter stream)
	{
		if(bSubMessageFlag == false )
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		stream.Write(IPAddress.HostToNetworkOrder(giftMailList.Count));
		foreach( IMessage temp in giftMailList )
		{
			Serializer.SaveMessage(stream,temp);
		}
	}
	public override void Load(BinaryReader stream)
	{
		if(bSubMessageFlag == false )
		{
			Int32 nCurMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_REQ_GetGiftMailList.Load() - Invalid message identifier"); 
			}
		}
		// Cleared first so that reusing an instance replaces the list instead of appending to it.
		// A count of zero leaves the list empty.
		giftMailList.Clear();
		int nGiftMailListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nGiftMailListLength; i++)
		{
			STAR_ST_Mail temp = new STAR_ST_Mail();
			Serializer.LoadMessage(stream, temp);
			giftMailList.Add(temp);
		}
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return bSubMessageFlag;
	}
}
