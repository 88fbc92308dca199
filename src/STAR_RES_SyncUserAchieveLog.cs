/*
 * Frames an empty response whose whole encoding is its identifier in network byte order, or
 * nothing at all when the sub-message flag is set.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
public sealed class STAR_RES_SyncUserAchieveLog :  IMessage {
	public const int nMsgID = 40511034;
	private bool bSubMessageFlag;
	public STAR_RES_SyncUserAchieveLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_SyncUserAchieveLog";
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
	/// <summary>
	/// Consumes four bytes and checks them against nMsgID only when the flag is clear. With the
	/// flag set it reads nothing and cannot fail.
	/// </summary>
	public override void Load(BinaryReader stream)
	{
		if(bSubMessageFlag == false )
		{
			Int32 nCurMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_RES_SyncUserAchieveLog.Load() - Invalid message identifier"); 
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
