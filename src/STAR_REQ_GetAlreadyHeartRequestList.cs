/*
 * Serializes a request that has no payload of its own. It writes only the message identifier in
 * network byte order, and Load verifies that identifier on the way back. Setting the sub-message
 * flag removes even the identifier, which leaves an empty encoding of zero length.
 */
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_GetAlreadyHeartRequestList : IMessage
{
	public const int nMsgID = 63825898;

	private bool bSubMessageFlag;

	public STAR_REQ_GetAlreadyHeartRequestList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_GetAlreadyHeartRequestList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_GetAlreadyHeartRequestList";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			// BinaryWriter writes ints little-endian. HostToNetworkOrder therefore swaps the bytes
			// first on little-endian hosts, so the identifier reaches the stream big-endian.
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			// A mismatch throws instead of returning, so the caller learns the stream held a
			// different message.
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_GetAlreadyHeartRequestList.Load() - Invalid message identifier");
			}
		}
	}

	override public void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}

	override public bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
