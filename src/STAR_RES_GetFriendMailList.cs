/*
 * Encodes a response that holds a list of STAR_ST_FriendMail entries as an optional identifier, a
 * big-endian count and the entries. GetLength, Save and Load each handle these parts in the same
 * order. Load fails with XDRException when the leading identifier is not nMsgID.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_RES_GetFriendMailList :  IMessage {
	public const int nMsgID = 109739178;
	private bool bSubMessageFlag;
	public List<STAR_ST_FriendMail > friendMailList = new System.Collections.Generic.List<STAR_ST_FriendMail >();
	public STAR_RES_GetFriendMailList()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_GetFriendMailList";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += sizeof(Int32);
		foreach(IMessage temp in friendMailList)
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
		// HostToNetworkOrder makes the count big-endian whatever the machine's byte order, so a
		// count of 1 becomes the bytes 00 00 00 01.
		stream.Write(IPAddress.HostToNetworkOrder(friendMailList.Count));
		foreach( IMessage temp in friendMailList )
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
				throw new XDRException("STAR_RES_GetFriendMailList.Load() - Invalid message identifier"); 
			}
		}
		friendMailList.Clear();
		// The count is converted back to host order. A count of zero skips the loop and leaves the
		// list empty, since Clear has already run.
		int nFriendMailListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nFriendMailListLength; i++)
		{
			STAR_ST_FriendMail temp = new STAR_ST_FriendMail();
			Serializer.LoadMessage(stream, temp);
			friendMailList.Add(temp);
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
