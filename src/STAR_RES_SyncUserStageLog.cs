/*
 * Represents a response with no fields, encoded as its identifier alone, or as zero bytes when
 * marked as a sub-message.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
public sealed class STAR_RES_SyncUserStageLog :  IMessage {
	public const int nMsgID = 174631034;
	/// <summary>
	/// Starts false. It must hold the same value at Save and at Load; otherwise the reader either
	/// takes a missing identifier from the bytes that follow or leaves one unread.
	/// </summary>
	private bool bSubMessageFlag;
	public STAR_RES_SyncUserStageLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_SyncUserStageLog";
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
				throw new XDRException("STAR_RES_SyncUserStageLog.Load() - Invalid message identifier"); 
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
