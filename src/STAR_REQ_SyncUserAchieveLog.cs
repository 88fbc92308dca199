/*
 * Serializes a request that carries a list of STAR_ST_AchieveLog entries: the optional message
 * identifier, a big-endian entry count, then the entries one after another. Load rejects a stream
 * whose identifier differs from nMsgID by throwing XDRException, and then rebuilds the list from
 * scratch.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_SyncUserAchieveLog :  IMessage {
	public const int nMsgID = 37489962;
	private bool bSubMessageFlag;
	public List<STAR_ST_AchieveLog > achieveLogList = new System.Collections.Generic.List<STAR_ST_AchieveLog >();
	public STAR_REQ_SyncUserAchieveLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_SyncUserAchieveLog";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += sizeof(Int32);
		foreach(IMessage temp in achieveLogList)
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
		// The count goes out in network byte order, so three entries are written as the bytes 00
		// 00 00 03 before the first entry.
		stream.Write(IPAddress.HostToNetworkOrder(achieveLogList.Count));
		foreach( IMessage temp in achieveLogList )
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
				throw new XDRException("STAR_REQ_SyncUserAchieveLog.Load() - Invalid message identifier"); 
			}
		}
		achieveLogList.Clear();
		int nAchieveLogListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// Each entry is read into a new STAR_ST_AchieveLog, so the loaded list shares no instances
		// with any earlier contents. A zero or negative count reads no entries.
		for(int i = 0; i < nAchieveLogListLength; i++)
		{
			STAR_ST_AchieveLog temp = new STAR_ST_AchieveLog();
			Serializer.LoadMessage(stream, temp);
			achieveLogList.Add(temp);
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
