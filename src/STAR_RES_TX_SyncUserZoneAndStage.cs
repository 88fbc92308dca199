/*
 * Serializes a response that carries a 64-bit syncDate and two lists: STAR_ST_Zone entries, then
 * STAR_ST_Stage entries. Each list is written as its own big-endian count followed by its
 * elements, so the stream is identifier (unless a sub-message), syncDate, zone count, zones, stage
 * count, stages. GetLength, Save and Load keep this order, and swapping the two lists in any one
 * of them would make the others misread the stream.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_RES_TX_SyncUserZoneAndStage :  IMessage {
	public const int nMsgID = 200017706;
	private bool bSubMessageFlag;
	public Int64 syncDate;
	public List<STAR_ST_Zone > changeZoneList = new System.Collections.Generic.List<STAR_ST_Zone >();
	public List<STAR_ST_Stage > changeStageList = new System.Collections.Generic.List<STAR_ST_Stage >();
	public STAR_RES_TX_SyncUserZoneAndStage()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_TX_SyncUserZoneAndStage";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += Serializer.GetLongLength(syncDate);
		length += sizeof(Int32);
		foreach(IMessage temp in changeZoneList)
		{
			length += Serializer.GetMessageLength(temp);
		}
		// A second four-byte count for the stage list. With one zone of length Z and no stages,
		// the body is the syncDate length plus 4 plus Z plus 4.
		length += sizeof(Int32);
		foreach(IMessage temp in changeStageList)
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
		stream.Write(IPAddress.HostToNetworkOrder(changeZoneList.Count));
		foreach( IMessage temp in changeZoneList )
		{
			Serializer.SaveMessage(stream,temp);
		}
		// The stage count is written even when the list is empty, so Load always finds it after
		// the last zone.
		stream.Write(IPAddress.HostToNetworkOrder(changeStageList.Count));
		foreach( IMessage temp in changeStageList )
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
				throw new XDRException("STAR_RES_TX_SyncUserZoneAndStage.Load() - Invalid message identifier"); 
			}
		}
		syncDate = Serializer.LoadLong(stream);
		changeZoneList.Clear();
		int nChangeZoneListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nChangeZoneListLength; i++)
		{
			STAR_ST_Zone temp = new STAR_ST_Zone();
			Serializer.LoadMessage(stream, temp);
			changeZoneList.Add(temp);
		}
		// The stage list is read only after every zone, because its count sits right after the
		// last zone in the stream.
		changeStageList.Clear();
		int nChangeStageListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nChangeStageListLength; i++)
		{
			STAR_ST_Stage temp = new STAR_ST_Stage();
			Serializer.LoadMessage(stream, temp);
			changeStageList.Add(temp);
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
