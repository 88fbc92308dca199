/*
 * Serializes a request that carries a 64-bit syncDate and a list of
 * STAR_ST_ConstellationCollection entries. The fields follow the optional identifier in
 * declaration order: syncDate, then the entry count as a four-byte big-endian integer, then each
 * entry via Serializer.SaveMessage. Load verifies the identifier, restores syncDate and replaces
 * the list contents.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_TX_SyncUserConstellationCollection :  IMessage {
	public const int nMsgID = 170971002;
	private bool bSubMessageFlag;
	public Int64 syncDate;
	public List<STAR_ST_ConstellationCollection > dirtyCollectionList = new System.Collections.Generic.List<STAR_ST_ConstellationCollection >();
	public STAR_REQ_TX_SyncUserConstellationCollection()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_TX_SyncUserConstellationCollection";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += Serializer.GetLongLength(syncDate);
		// Four bytes for the count. With one entry of length L, the body after the identifier is
		// the syncDate length plus 4 plus L.
		length += sizeof(Int32);
		foreach(IMessage temp in dirtyCollectionList)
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
		// The count is taken from the list at write time, so GetLength and Save agree only if the
		// list is unchanged between the two calls.
		stream.Write(IPAddress.HostToNetworkOrder(dirtyCollectionList.Count));
		foreach( IMessage temp in dirtyCollectionList )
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
				throw new XDRException("STAR_REQ_TX_SyncUserConstellationCollection.Load() - Invalid message identifier"); 
			}
		}
		syncDate = Serializer.LoadLong(stream);
		// Old entries are dropped before reading, so Load on a reused instance yields exactly the
		// entries in the stream.
		dirtyCollectionList.Clear();
		int nDirtyCollectionListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nDirtyCollectionListLength; i++)
		{
			STAR_ST_ConstellationCollection temp = new STAR_ST_ConstellationCollection();
			Serializer.LoadMessage(stream, temp);
			dirtyCollectionList.Add(temp);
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
