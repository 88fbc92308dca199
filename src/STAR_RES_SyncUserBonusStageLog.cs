/*
 * Encodes a response with no payload: Save writes only the big-endian identifier, and skips even
 * that for a sub-message.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
public sealed class STAR_RES_SyncUserBonusStageLog :  IMessage {
	public const int nMsgID = 123688138;
	private bool bSubMessageFlag;
	public STAR_RES_SyncUserBonusStageLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_SyncUserBonusStageLog";
	}
	/// <summary>
	/// Zero when the sub-message flag is set; otherwise just the identifier's length, because there
	/// are no other fields.
	/// </summary>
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
			// ReadInt32 takes four bytes. After conversion to host order, any value other than
			// nMsgID raises XDRException.
			Int32 nCurMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_RES_SyncUserBonusStageLog.Load() - Invalid message identifier"); 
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
