/*
 * Encodes and decodes a request that carries nothing but its message identifier. Save writes the
 * identifier as a big-endian 32-bit int, and Load reads it back and rejects any other value.
 * GetLength counts it. All three skip the identifier while the sub-message flag is set, so writer
 * and reader must agree on that flag.
 */
using XDR;
using Translator = XDR.Translator;

public sealed class STAR_REQ_EnterCoinShop : IMessage
{
	public const int nMsgID = 262638362;

	/// <summary>
	/// When true, GetLength, Save and Load all leave out the identifier.
	/// </summary>
	private bool bSubMessageFlag;

	public STAR_REQ_EnterCoinShop()
	{
		this.bSubMessageFlag = false;
	}

	override public int GetID()
	{
		return STAR_REQ_EnterCoinShop.nMsgID;
	}

	override public string GetName()
	{
		return "STAR_REQ_EnterCoinShop";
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
			nID = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			// Throwing here stops Load before it treats bytes from another message type as this
			// one.
			if (nID != nMsgID)
			{
				throw new XDRException("STAR_REQ_EnterCoinShop.Load() - Invalid message identifier");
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
