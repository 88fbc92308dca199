/*
 * Encodes a response made of a 64-bit syncDate and a list of STAR_ST_ConstellationCollection
 * entries. After the optional identifier come syncDate through Serializer.SaveLong, then a
 * four-byte big-endian count, then the entries via Serializer.SaveMessage. Load mirrors this,
 * throwing XDRException on a wrong identifier and replacing the list with what the stream holds.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_RES_TX_SyncUserConstellationCollection :  IMessage {
	public const int nMsgID = 46336538;
	private bool bSubMessageFlag;
	public Int64 syncDate;
	public List<STAR_ST_ConstellationCollection > changeCollectionList = new System.Collections.Generic.List<STAR_ST_ConstellationCollection >();
	public STAR_RES_TX_SyncUserConstellationCollection()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_TX_SyncUserConstellationCollection";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			// The identifier is counted only when it will be written, which keeps GetLength equal
			// to what Save emits.
			length += Serializer.GetIntLength(nMsgID);
		}
		length += Serializer.GetLongLength(syncDate);
		length += sizeof(Int32);
		foreach(IMessage temp in changeCollectionList)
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
		// For two entries this writes 00 00 00 02, then both entries back to back with no
		// separator.
		stream.Write(IPAddress.HostToNetworkOrder(changeCollectionList.Count));
		foreach( IMessage temp in changeCollectionList )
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
				throw new XDRException("STAR_RES_TX_SyncUserConstellationCollection.Load() - Invalid message identifier"); 
			}
		}
		syncDate = Serializer.LoadLong(stream);
		changeCollectionList.Clear();
		// The count is read after syncDate, and the loop appends that many entries in stream
		// order.
		int nChangeCollectionListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nChangeCollectionListLength; i++)
		{
			STAR_ST_ConstellationCollection temp = new STAR_ST_ConstellationCollection();
			Serializer.LoadMessage(stream, temp);
			changeCollectionList.Add(temp);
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
