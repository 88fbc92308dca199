/*
 * Frames a request message with no fields. On the wire it is only its 32-bit identifier in network
 * byte order, and even that is left out when the sub-message flag is set.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
public sealed class STAR_REQ_GetFriendMailList :  IMessage {
	public const int nMsgID = 118441546;
	/// <summary>
	/// When true, GetLength, Save and Load all skip the identifier, so this message then takes zero
	/// bytes.
	/// </summary>
	private bool bSubMessageFlag;
	public STAR_REQ_GetFriendMailList()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_GetFriendMailList";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		return length;
	}
	public override void Save(BinaryWriter stream)
	{
		if(bSubMessageFlag == false )
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	public override void Load(BinaryReader stream)
	{
		if(bSubMessageFlag == false )
		{
			Int32 nCurMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_REQ_GetFriendMailList.Load() - Invalid message identifier"); 
			}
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
