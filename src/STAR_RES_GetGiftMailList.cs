/*
 * Serializes a response that carries a list of STAR_ST_GiftMail entries, an element type different
 * from the STAR_ST_Mail list in the request of the same name. The layout is the identifier unless
 * the sub-message flag is set, then a four-byte big-endian count, then the entries in list order.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_RES_GetGiftMailList :  IMessage {
	public const int nMsgID = 42823226;
	private bool bSubMessageFlag;
	public List<STAR_ST_GiftMail > giftMailList = new System.Collections.Generic.List<STAR_ST_GiftMail >();
	public STAR_RES_GetGiftMailList()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_GetGiftMailList";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += sizeof(Int32);
		// Each entry's size is taken from Serializer.GetMessageLength, the counterpart of the
		// SaveMessage call in Save.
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
			// A mismatch throws before the list is cleared, so the previous contents survive a
			// failed Load.
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_RES_GetGiftMailList.Load() - Invalid message identifier"); 
			}
		}
		giftMailList.Clear();
		int nGiftMailListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nGiftMailListLength; i++)
		{
			// A fresh STAR_ST_GiftMail is created for each entry, filled by Serializer.LoadMessage
			// and then appended, which keeps stream order.
			STAR_ST_GiftMail temp = new STAR_ST_GiftMail();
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
