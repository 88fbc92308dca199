/*
 * Encodes and decodes a response that carries one nested mail structure, acceptedMail, after the
 * optional big-endian message identifier. GetLength, Save and Load pass that structure to the
 * serializer's message routines. GetLength therefore includes the nested structure's length, and
 * Load fills the existing instance.
 */
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_RES_TX_AcceptFriendMail : IMessage
{
	public const int nMsgID = 201576282;

	/// <summary>
	/// This is created up front, so GetLength and Save have an object to encode. Load fills this
	/// existing instance in place instead of replacing it.
	/// </summary>
	public STAR_ST_FriendMail acceptedMail = new STAR_ST_FriendMail();

	private bool bSubMessageFlag;

	public STAR_RES_TX_AcceptFriendMail()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_RES_TX_AcceptFriendMail.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_RES_TX_AcceptFriendMail";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// The nested structure's size comes from the serializer, so it grows with whatever
		// acceptedMail contains.
		nLength += Translator.Serializer.GetMessageLength(this.acceptedMail);
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		Translator.Serializer.SaveMessage(stream, this.acceptedMail);
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_RES_TX_AcceptFriendMail.Load() - Invalid message identifier");
			}
		}
		// This loads into the existing acceptedMail rather than a new object, so a reference taken
		// before Load sees the loaded values.
		Translator.Serializer.LoadMessage(stream, this.acceptedMail);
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
