/*
 * Encodes and decodes a request that carries one int, stageNo, after the message identifier. The
 * identifier is written big-endian and checked on Load unless the sub-message flag is set.
 * GetLength, Save and Load handle the fields in the same order. Any field added later must go into
 * all three at the same position, or the reader will be misaligned.
 */
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_EnterSpecialOfferShop : IMessage
{
	public const int nMsgID = 45002746;

	public int stageNo;

	private bool bSubMessageFlag;

	public STAR_REQ_EnterSpecialOfferShop()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_EnterSpecialOfferShop.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_EnterSpecialOfferShop";
	}

	override public int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Translator.Serializer.GetIntLength(nMsgID);
		}
		// This is counted whatever the flag's value, because stageNo is always written.
		nLength += Translator.Serializer.GetIntLength(this.stageNo);
		return nLength;
	}

	override public void Save(System.IO.BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		Translator.Serializer.SaveInt(stream, this.stageNo);
	}

	override public void Load(System.IO.BinaryReader stream)
	{
		int nID;
		if (!this.bSubMessageFlag)
		{
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_EnterSpecialOfferShop.Load() - Invalid message identifier");
			}
		}
		// This is read only after the identifier check, so a mismatched message fails before any
		// of its payload is consumed.
		this.stageNo = Translator.Serializer.LoadInt(stream);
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
