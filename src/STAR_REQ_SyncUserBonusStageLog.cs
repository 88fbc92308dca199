/*
 * Packs a request that lists STAR_ST_StageLog records, the same element type the plain stage-log
 * sync request uses. The bytes are the identifier when the sub-message flag is false, then a
 * four-byte big-endian count, then the records in list order. GetLength sums exactly the parts
 * that Save writes.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_SyncUserBonusStageLog :  IMessage {
	public const int nMsgID = 248323386;
	private bool bSubMessageFlag;
	public List<STAR_ST_StageLog > bonusStageLogList = new System.Collections.Generic.List<STAR_ST_StageLog >();
	public STAR_REQ_SyncUserBonusStageLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_SyncUserBonusStageLog";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += sizeof(Int32);
		// Element lengths come from Serializer.GetMessageLength, so the total follows whatever
		// each record's own encoding needs.
		foreach(IMessage temp in bonusStageLogList)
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
		stream.Write(IPAddress.HostToNetworkOrder(bonusStageLogList.Count));
		foreach( IMessage temp in bonusStageLogList )
		{
			Serializer.SaveMessage(stream,temp);
		}
	}
	public override void Load(BinaryReader stream)
	{
		if(bSubMessageFlag == false )
		{
			// The identifier is read big-endian and converted back before it is compared with
			// nMsgID. Any mismatch aborts with XDRException before the list is touched.
			Int32 nCurMsgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMsgID != nCurMsgID)
			{
				throw new XDRException("STAR_REQ_SyncUserBonusStageLog.Load() - Invalid message identifier"); 
			}
		}
		bonusStageLogList.Clear();
		int nBonusStageLogListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nBonusStageLogListLength; i++)
		{
			STAR_ST_StageLog temp = new STAR_ST_StageLog();
			Serializer.LoadMessage(stream, temp);
			bonusStageLogList.Add(temp);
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
