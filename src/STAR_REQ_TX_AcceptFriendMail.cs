/*
 * Encodes and decodes a request that carries one 64-bit value, mailSeq, after the optional message
 * identifier. The identifier is present only while the sub-message flag is clear. GetLength, Save
 * and Load all test the flag the same way, so the counted length matches the bytes written.
 */
using System;
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_TX_AcceptFriendMail : IMessage
{
	public const int nMsgID = 75809146;

	/// <summary>
	/// This is written with SaveLong and read with LoadLong in the same position, so its full
	/// 64-bit range survives the trip.
	/// </summary>
	public Int64 mailSeq;

	private bool bSubMessageFlag;

	public STAR_REQ_TX_AcceptFriendMail()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_TX_AcceptFriendMail.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_TX_AcceptFriendMail";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This uses the long length helper, not the int one, to match SaveLong in Save.
		nLength += Translator.Serializer.GetLongLength(this.mailSeq);
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		Translator.Serializer.SaveLong(stream, this.mailSeq);
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_TX_AcceptFriendMail.Load() - Invalid message identifier");
			}
		}
		// The value is read only after the identifier check passes, or straight away when the flag
		// is set.
		this.mailSeq = Translator.Serializer.LoadLong(stream);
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
