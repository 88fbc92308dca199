/*
 * Serializes a response with a 64-bit syncDate and a list of STAR_ST_Achieve entries, the same
 * element type as the request that lists dirty ones. The order on the wire is identifier (absent
 * for a sub-message), syncDate, big-endian count, then entries. GetLength, Save and Load all
 * follow that order.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_RES_TX_SyncUserAchieve :  IMessage {
	public const int nMsgID = 228789034;
	private bool bSubMessageFlag;
	public Int64 syncDate;
	public List<STAR_ST_Achieve > changeAchieveList = new System.Collections.Generic.List<STAR_ST_Achieve >();
	public STAR_RES_TX_SyncUserAchieve()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_RES_TX_SyncUserAchieve";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += Serializer.GetLongLength(syncDate);
		// Four bytes for the count even when the list is empty, so an empty response body is the
		// syncDate length plus 4.
		length += sizeof(Int32);
		foreach(IMessage temp in changeAchieveList)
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
		stream.Write(IPAddress.HostToNetworkOrder(changeAchieveList.Count));
		foreach( IMessage temp in changeAchieveList )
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
				throw new XDRException("STAR_RES_TX_SyncUserAchieve.Load() - Invalid message identifier"); 
			}
		}
		// syncDate comes straight after the identifier check and before the list, as Save wrote
		// it.
		syncDate = Serializer.LoadLong(stream);
		changeAchieveList.Clear();
		int nChangeAchieveListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nChangeAchieveListLength; i++)
		{
			// Each entry gets its own new STAR_ST_Achieve before Serializer.LoadMessage fills it.
			STAR_ST_Achieve temp = new STAR_ST_Achieve();
			Serializer.LoadMessage(stream, temp);
			changeAchieveList.Add(temp);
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
