/*
 * Encodes and decodes a request with no fields, which consists only of its message identifier
 * written as a big-endian 32-bit int. While the sub-message flag is set, GetLength returns zero,
 * Save writes nothing and Load reads nothing.
 */
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_GetAlreadyHeartGiftList : IMessage
{
	public const int nMsgID = 200641690;

	private bool bSubMessageFlag;

	public STAR_REQ_GetAlreadyHeartGiftList()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_GetAlreadyHeartGiftList.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_GetAlreadyHeartGiftList";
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
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			// NetworkToHostOrder undoes the swap Save applied, so the comparison gives the same
			// result on little-endian and big-endian hosts.
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_GetAlreadyHeartGiftList.Load() - Invalid message identifier");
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
