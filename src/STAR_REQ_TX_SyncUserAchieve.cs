/*
 * Encodes a request that pairs a 64-bit syncDate with a list of STAR_ST_Achieve items. The wire
 * order is identifier (skipped for a sub-message), syncDate, 32-bit big-endian count, then the
 * items. GetLength, Save and Load each follow that order, and a reader that swapped syncDate and
 * the count would misread every later byte.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_TX_SyncUserAchieve :  IMessage {
	public const int nMsgID = 34510298;
	private bool bSubMessageFlag;
	/// <summary>
	/// Written and read through Serializer.SaveLong and Serializer.LoadLong, so its byte layout is
	/// whatever those helpers use.
	/// </summary>
	public Int64 syncDate;
	public List<STAR_ST_Achieve > dirtyAchieveList = new System.Collections.Generic.List<STAR_ST_Achieve >();
	public STAR_REQ_TX_SyncUserAchieve()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_TX_SyncUserAchieve";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		// The length of syncDate is asked of the serializer rather than assumed, mirroring how
		// Save hands the value to SaveLong.
		length += Serializer.GetLongLength(syncDate);
		length += sizeof(Int32);
		foreach(IMessage temp in dirtyAchieveList)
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
		Serializer.SaveLong( stream, syncDate );
		stream.Write(IPAddress.HostToNetworkOrder(dirtyAchieveList.Count));
		foreach( IMessage temp in dirtyAchieveList )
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
				throw new XDRException("STAR_REQ_TX_SyncUserAchieve.Load() - Invalid message identifier"); 
			}
		}
		// syncDate is read before the list, matching Save. With an empty list, only a count of
		// zero follows it.
		syncDate = Serializer.LoadLong(stream);
		dirtyAchieveList.Clear();
		int nDirtyAchieveListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nDirtyAchieveListLength; i++)
		{
			STAR_ST_Achieve temp = new STAR_ST_Achieve();
			Serializer.LoadMessage(stream, temp);
			dirtyAchieveList.Add(temp);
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
