/*
 * Encodes a request with a list of STAR_ST_StageLog records as identifier, count and records. Save
 * and Load are mirror images. Load checks the identifier only when the sub-message flag is clear,
 * because in that mode Save wrote nothing for it.
 */
using System;
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
using System.Collections.Generic;
public sealed class STAR_REQ_SyncUserStageLog :  IMessage {
	public const int nMsgID = 90589418;
	private bool bSubMessageFlag;
	/// <summary>
	/// The list is initialised here, so Save on a fresh instance writes a count of zero and no
	/// records.
	/// </summary>
	public List<STAR_ST_StageLog > stageLogList = new System.Collections.Generic.List<STAR_ST_StageLog >();
	public STAR_REQ_SyncUserStageLog()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override String GetName()
	{
		return "STAR_REQ_SyncUserStageLog";
	}
	public override int GetLength()
	{
		int length = 0;
		if(bSubMessageFlag == false )
		{
			length += Serializer.GetIntLength(nMsgID);
		}
		length += sizeof(Int32);
		foreach(IMessage temp in stageLogList)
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
		stream.Write(IPAddress.HostToNetworkOrder(stageLogList.Count));
		foreach( IMessage temp in stageLogList )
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
				throw new XDRException("STAR_REQ_SyncUserStageLog.Load() - Invalid message identifier"); 
			}
		}
		// Clear runs after the identifier check, so a stream with the wrong identifier leaves the
		// earlier contents intact.
		stageLogList.Clear();
		int nStageLogListLength = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// Records are appended in stream order, which matches the order Save walked the list.
		for(int i = 0; i < nStageLogListLength; i++)
		{
			STAR_ST_StageLog temp = new STAR_ST_StageLog();
			Serializer.LoadMessage(stream, temp);
			stageLogList.Add(temp);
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
