//========================= XDR Message STAR_REQ_Header ==============================
public sealed class STAR_REQ_Header : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// The wire identifier for this message. Save writes it ahead of the body and Load compares
	/// against it. The peer must use the same value, or every Load of this message throws.
	/// </summary>
	public const int nMsgID = 199138426;
	/// <summary>
	/// When true, GetLength, Save and Load all skip the identifier and handle only the fields. Both
	/// ends must agree on this setting. Otherwise the reader takes the first four body bytes as the
	/// identifier, or reads the identifier as the first field.
	/// </summary>
	private bool bSubMessageFlag;
	public string userNo;
	public int txId;
	public long sessionId;


	/// <summary>
	/// Starts as a top-level message, so the identifier is counted, written and checked until
	/// SetSubMessageFlag(true) is called.
	/// </summary>
	public STAR_REQ_Header()
	{
		bSubMessageFlag = false;
	}
	/// <summary>
	/// Returns nMsgID, so code holding only the base type can still find the identifier.
	/// </summary>
	public override int GetID()
	{
		return nMsgID;
	}
	/// <summary>
	/// Returns a fixed literal that matches the class name and appears in this class's exception
	/// text. Renaming the class does not change it.
	/// </summary>
	public override string GetName()
	{
		return "STAR_REQ_Header";
	}

	/// <summary>
	/// Adds up the size of each part in the same order Save writes them. The result has to follow
	/// Save whenever a field is added, removed or reordered. userNo's share is measured with the
	/// same "utf-8" encoding that Save uses.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(userNo, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(txId);
		nLength += XDR.Translator.Serializer.GetLongLength(sessionId);

		return nLength;
	}

	/// <summary>
	/// The identifier goes out big-endian through HostToNetworkOrder, then userNo, txId and
	/// sessionId. Load reads in exactly this order, so the two methods must change together.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, userNo, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, txId);
		XDR.Translator.Serializer.SaveLong(stream, sessionId);
	}
	/// <summary>
	/// Reads and checks the identifier before assigning any field. On a mismatch it throws
	/// XDRException, leaving the earlier field values in place but with the stream already four
	/// bytes further on.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_Header.Load() - Invalid message identifier");
			}
		}
		// Fields are assigned one at a time as they are read, so a failure partway leaves the
		// earlier fields overwritten and the later ones unchanged.
		userNo = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		txId = XDR.Translator.Serializer.LoadInt(stream);
		sessionId = XDR.Translator.Serializer.LoadLong(stream);
	}
	/// <summary>
	/// Set this before calling GetLength, Save or Load. Changing it between GetLength and Save
	/// makes the computed length disagree with the bytes actually written.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return bSubMessageFlag;
	}
}

//========================= XDR Message STAR_RES_Header ==============================
public sealed class STAR_RES_Header : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// This response header has its own identifier, so a request header's bytes given to this Load
	/// throw XDRException instead of being misread.
	/// </summary>
	public const int nMsgID = 132489642;
	private bool bSubMessageFlag;
	public int nextTxId;
	public int errCode;
	public string errMsg;


	public STAR_RES_Header()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_Header";
	}

	/// <summary>
	/// The fields come in the order nextTxId, errCode, errMsg. This layout is separate from the
	/// request header's, and both ends must agree on it.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetIntLength(nextTxId);
		nLength += XDR.Translator.Serializer.GetIntLength(errCode);
		nLength += XDR.Translator.Serializer.GetStringLength(errMsg, "utf-8");

		return nLength;
	}

	/// <summary>
	/// Writes in the same order GetLength counts. errMsg is the only part whose size depends on its
	/// content.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveInt(stream, nextTxId);
		XDR.Translator.Serializer.SaveInt(stream, errCode);
		XDR.Translator.Serializer.SaveString(stream, errMsg, "utf-8");
	}
	/// <summary>
	/// Mirrors Save. A failure while reading errMsg leaves nextTxId and errCode already replaced
	/// with the new values.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_Header.Load() - Invalid message identifier");
			}
		}
		nextTxId = XDR.Translator.Serializer.LoadInt(stream);
		errCode = XDR.Translator.Serializer.LoadInt(stream);
		errMsg = XDR.Translator.Serializer.LoadString(stream, "utf-8");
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

//========================= XDR Message STAR_PUSH_MailCount ==============================
public sealed class STAR_PUSH_MailCount : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// The identifier for this pushed message. It is checked on Load the same way as for requests
	/// and responses.
	/// </summary>
	public const int nMsgID = 138158538;
	private bool bSubMessageFlag;
	public int giftMailCount;
	public int friendMailCount;


	public STAR_PUSH_MailCount()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_PUSH_MailCount";
	}

	/// <summary>
	/// The body holds two ints after the optional identifier, each measured with the same helper
	/// that Save and Load pair with.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetIntLength(giftMailCount);
		nLength += XDR.Translator.Serializer.GetIntLength(friendMailCount);

		return nLength;
	}

	/// <summary>
	/// giftMailCount is written before friendMailCount. Swapping them in Save alone would still
	/// load without error but would swap the two counts, because nothing on the wire marks which is
	/// which.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveInt(stream, giftMailCount);
		XDR.Translator.Serializer.SaveInt(stream, friendMailCount);
	}
	/// <summary>
	/// Nothing here checks the values, so any int, including a negative one, is accepted for either
	/// count.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_PUSH_MailCount.Load() - Invalid message identifier");
			}
		}
		giftMailCount = XDR.Translator.Serializer.LoadInt(stream);
		friendMailCount = XDR.Translator.Serializer.LoadInt(stream);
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

//========================= XDR Message STAR_REQ_Login ==============================
public sealed class STAR_REQ_Login : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// The login request identifier. Only a stream that starts with this value passes Load when the
	/// sub-message flag is off.
	/// </summary>
	public const int nMsgID = 42473066;
	private bool bSubMessageFlag;
	public string token;
	public bool isGuest;
	public short majorVer;
	public short minorVer;
	public short buildNo;
	public sbyte loginType;
	public sbyte langType;
	public sbyte osType;
	public string osName;
	public string userName;


	public STAR_REQ_Login()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_Login";
	}

	/// <summary>
	/// Covers ten fields. The three strings use the "utf-8" size measure, and every other field
	/// uses its type's own length helper.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(token, "utf-8");
		nLength += XDR.Translator.Serializer.GetBooleanLength(isGuest);
		nLength += XDR.Translator.Serializer.GetShortLength(majorVer);
		nLength += XDR.Translator.Serializer.GetShortLength(minorVer);
		nLength += XDR.Translator.Serializer.GetShortLength(buildNo);
		nLength += XDR.Translator.Serializer.GetSByteLength(loginType);
		nLength += XDR.Translator.Serializer.GetSByteLength(langType);
		nLength += XDR.Translator.Serializer.GetSByteLength(osType);
		nLength += XDR.Translator.Serializer.GetStringLength(osName, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength(userName, "utf-8");

		return nLength;
	}

	/// <summary>
	/// The order is token, isGuest, majorVer, minorVer, buildNo, loginType, langType, osType,
	/// osName, userName. Reordering the three shorts or the three sbytes would still load cleanly
	/// but put values in the wrong fields.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, token, "utf-8");
		XDR.Translator.Serializer.SaveBoolean(stream, isGuest);
		XDR.Translator.Serializer.SaveShort(stream, majorVer);
		XDR.Translator.Serializer.SaveShort(stream, minorVer);
		XDR.Translator.Serializer.SaveShort(stream, buildNo);
		XDR.Translator.Serializer.SaveSByte(stream, loginType);
		XDR.Translator.Serializer.SaveSByte(stream, langType);
		XDR.Translator.Serializer.SaveSByte(stream, osType);
		XDR.Translator.Serializer.SaveString(stream, osName, "utf-8");
		XDR.Translator.Serializer.SaveString(stream, userName, "utf-8");
	}
	/// <summary>
	/// Reads the fields back in exactly the order Save wrote them. A mismatch in the string
	/// encoding or the field order shows up only as wrong values or a later read failure, not as an
	/// identifier error.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_Login.Load() - Invalid message identifier");
			}
		}
		token = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		isGuest = XDR.Translator.Serializer.LoadBoolean(stream);
		majorVer = XDR.Translator.Serializer.LoadShort(stream);
		minorVer = XDR.Translator.Serializer.LoadShort(stream);
		buildNo = XDR.Translator.Serializer.LoadShort(stream);
		loginType = XDR.Translator.Serializer.LoadSByte(stream);
		langType = XDR.Translator.Serializer.LoadSByte(stream);
		osType = XDR.Translator.Serializer.LoadSByte(stream);
		osName = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		userName = XDR.Translator.Serializer.LoadString(stream, "utf-8");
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

//========================= XDR Message STAR_RES_Login ==============================
public sealed class STAR_RES_Login : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// The login response identifier, checked at the start of Load unless the sub-message flag is
	/// set.
	/// </summary>
	public const int nMsgID = 87953194;
	private bool bSubMessageFlag;
	public long sessionId;
	public string cdnUrl;
	public string reviewUrl;
	public string supportUrl;
	public string configVersion;
	public int configRevision;
	public bool isReviewServer;


	public STAR_RES_Login()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_Login";
	}

	/// <summary>
	/// sessionId is counted first, then the four strings, then configRevision and isReviewServer.
	/// Only the strings' sizes vary with content.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetLongLength(sessionId);
		nLength += XDR.Translator.Serializer.GetStringLength(cdnUrl, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength(reviewUrl, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength(supportUrl, "utf-8");
		nLength += XDR.Translator.Serializer.GetStringLength(configVersion, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(configRevision);
		nLength += XDR.Translator.Serializer.GetBooleanLength(isReviewServer);

		return nLength;
	}

	/// <summary>
	/// Must keep the same order as GetLength and Load. The boolean goes last, after configRevision.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		XDR.Translator.Serializer.SaveLong(stream, sessionId);
		XDR.Translator.Serializer.SaveString(stream, cdnUrl, "utf-8");
		XDR.Translator.Serializer.SaveString(stream, reviewUrl, "utf-8");
		XDR.Translator.Serializer.SaveString(stream, supportUrl, "utf-8");
		XDR.Translator.Serializer.SaveString(stream, configVersion, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, configRevision);
		XDR.Translator.Serializer.SaveBoolean(stream, isReviewServer);
	}
	/// <summary>
	/// Reading stops at isReviewServer. Any bytes the peer appends after it are left unread in the
	/// stream for the caller to handle.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_Login.Load() - Invalid message identifier");
			}
		}
		sessionId = XDR.Translator.Serializer.LoadLong(stream);
		cdnUrl = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		reviewUrl = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		supportUrl = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		configVersion = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		configRevision = XDR.Translator.Serializer.LoadInt(stream);
		isReviewServer = XDR.Translator.Serializer.LoadBoolean(stream);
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

//========================= XDR Message STAR_REQ_TX_Withdraw ==============================
public sealed class STAR_REQ_TX_Withdraw : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Has no fields, so on the wire this message is nothing but its identifier.
	/// </summary>
	public const int nMsgID = 150014090;
	private bool bSubMessageFlag;


	public STAR_REQ_TX_Withdraw()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_TX_Withdraw";
	}

	/// <summary>
	/// Only the identifier adds to the length. With the sub-message flag set, this returns 0.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	/// <summary>
	/// With the sub-message flag set, this writes nothing at all.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Consumes and checks only the identifier. With the flag set, it reads nothing and cannot
	/// fail.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_TX_Withdraw.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_RES_TX_Withdraw ==============================
public sealed class STAR_RES_TX_Withdraw : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Like the withdraw request, this has no fields. The differing identifier is the only thing
	/// that tells the two apart, so loading the request's bytes here throws XDRException.
	/// </summary>
	public const int nMsgID = 150014058;
	private bool bSubMessageFlag;


	public STAR_RES_TX_Withdraw()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_TX_Withdraw";
	}

	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	/// <summary>
	/// A top-level instance writes just its identifier, and a sub-message instance writes nothing.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Succeeds only when the identifier matches. No body follows it.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_TX_Withdraw.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_REQ_TX_LinkAccount ==============================
public sealed class STAR_REQ_TX_LinkAccount : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the link-account request, whose body is a single map.
	/// </summary>
	public const int nMsgID = 102140954;
	private bool bSubMessageFlag;
	/// <summary>
	/// Must stay non-null. GetLength and Save read its Count and enumerate it without a null check.
	/// </summary>
	public System.Collections.Generic.Dictionary<sbyte, string> idPInfoMap = new System.Collections.Generic.Dictionary<sbyte, string>();


	public STAR_REQ_TX_LinkAccount()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_TX_LinkAccount";
	}

	/// <summary>
	/// Adds 4 for the entry count that Save writes as a raw Int32, then each key's and value's
	/// size. For example, two entries give 4 plus two key sizes plus two "utf-8" string sizes, on
	/// top of the identifier when it is included.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		// This 4 matches the single stream.Write of the int count in Save. It is not routed
		// through a length helper.
		nLength += 4;
		foreach (System.Collections.Generic.KeyValuePair<sbyte, string> idPInfoMapItem in idPInfoMap)
		{
			nLength += XDR.Translator.Serializer.GetSByteLength(idPInfoMapItem.Key);
			nLength += XDR.Translator.Serializer.GetStringLength(idPInfoMapItem.Value, "utf-8");
		}

		return nLength;
	}

	/// <summary>
	/// The count is written big-endian, then each key is followed by its value. Entries go out in
	/// the dictionary's enumeration order, which Load does not depend on.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.idPInfoMap.Count));
		foreach (System.Collections.Generic.KeyValuePair<sbyte, string> idPInfoMapItem in idPInfoMap)
		{
			XDR.Translator.Serializer.SaveSByte(stream, idPInfoMapItem.Key);
			XDR.Translator.Serializer.SaveString(stream, idPInfoMapItem.Value, "utf-8");
		}
	}
	/// <summary>
	/// Rebuilds the map from the stream, replacing whatever it held before.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_TX_LinkAccount.Load() - Invalid message identifier");
			}
		}
		// Clearing first makes reloading the same instance replace the entries instead of merging
		// them.
		idPInfoMap.Clear();
		// A count of zero, or any negative count, skips the loop and leaves the map empty.
		int count_idPInfoMap = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nIndex = 0; nIndex < count_idPInfoMap; nIndex++)
		{
			sbyte Load_idPInfoMapItemKey = XDR.Translator.Serializer.LoadSByte(stream);
			string Load_idPInfoMapItemValue = XDR.Translator.Serializer.LoadString(stream, "utf-8");
			// A key that appears twice in the stream makes Dictionary.Add throw ArgumentException,
			// keeping the entries added before it.
			idPInfoMap.Add(Load_idPInfoMapItemKey, Load_idPInfoMapItemValue);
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

//========================= XDR Message STAR_RES_TX_LinkAccount ==============================
public sealed class STAR_RES_TX_LinkAccount : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the empty link-account response.
	/// </summary>
	public const int nMsgID = 145353626;
	private bool bSubMessageFlag;


	public STAR_RES_TX_LinkAccount()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_TX_LinkAccount";
	}

	/// <summary>
	/// The body is empty, so the length is the identifier's size, or 0 when the flag is set.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Only checks the identifier. No map or other data comes back in this message.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_TX_LinkAccount.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_REQ_TX_UnlinkAccount ==============================
public sealed class STAR_REQ_TX_UnlinkAccount : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Uses the same body layout as STAR_REQ_TX_LinkAccount. Only this identifier tells the two
	/// apart on the wire.
	/// </summary>
	public const int nMsgID = 109047018;
	private bool bSubMessageFlag;
	/// <summary>
	/// Must stay non-null, because Save and GetLength use it directly.
	/// </summary>
	public System.Collections.Generic.Dictionary<sbyte, string> idPInfoMap = new System.Collections.Generic.Dictionary<sbyte, string>();


	public STAR_REQ_TX_UnlinkAccount()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_TX_UnlinkAccount";
	}

	/// <summary>
	/// The count prefix costs 4 bytes even when the map is empty. An empty top-level message is
	/// therefore the identifier plus 4.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += 4;
		foreach (System.Collections.Generic.KeyValuePair<sbyte, string> idPInfoMapItem in idPInfoMap)
		{
			nLength += XDR.Translator.Serializer.GetSByteLength(idPInfoMapItem.Key);
			nLength += XDR.Translator.Serializer.GetStringLength(idPInfoMapItem.Value, "utf-8");
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The count is written before any entry. Load reads exactly that many key and value pairs,
		// so the count must match the number of pairs that follow.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.idPInfoMap.Count));
		foreach (System.Collections.Generic.KeyValuePair<sbyte, string> idPInfoMapItem in idPInfoMap)
		{
			XDR.Translator.Serializer.SaveSByte(stream, idPInfoMapItem.Key);
			XDR.Translator.Serializer.SaveString(stream, idPInfoMapItem.Value, "utf-8");
		}
	}
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_TX_UnlinkAccount.Load() - Invalid message identifier");
			}
		}
		// Reloading replaces the previous contents. A negative count yields an empty map, and a
		// repeated key throws ArgumentException from Add.
		idPInfoMap.Clear();
		int count_idPInfoMap = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nIndex = 0; nIndex < count_idPInfoMap; nIndex++)
		{
			sbyte Load_idPInfoMapItemKey = XDR.Translator.Serializer.LoadSByte(stream);
			string Load_idPInfoMapItemValue = XDR.Translator.Serializer.LoadString(stream, "utf-8");
			idPInfoMap.Add(Load_idPInfoMapItemKey, Load_idPInfoMapItemValue);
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

//========================= XDR Message STAR_RES_TX_UnlinkAccount ==============================
public sealed class STAR_RES_TX_UnlinkAccount : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the empty unlink-account response.
	/// </summary>
	public const int nMsgID = 262761882;
	private bool bSubMessageFlag;


	public STAR_RES_TX_UnlinkAccount()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_TX_UnlinkAccount";
	}

	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Only the identifier is read and checked. With the flag set, nothing is read.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_TX_UnlinkAccount.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_REQ_TX_EnterLobby ==============================
public sealed class STAR_REQ_TX_EnterLobby : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the lobby-entry request, whose body is a list of strings.
	/// </summary>
	public const int nMsgID = 228232762;
	private bool bSubMessageFlag;
	/// <summary>
	/// Must stay non-null. Duplicate and empty strings are kept as they are, and their order is
	/// preserved on the wire.
	/// </summary>
	public System.Collections.Generic.List<string> friendNoList = new System.Collections.Generic.List<string>();


	public STAR_REQ_TX_EnterLobby()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_TX_EnterLobby";
	}

	/// <summary>
	/// Adds 4 for the count, then each string's "utf-8" size. For example, an empty list adds just
	/// 4 beyond the identifier.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += 4;
		foreach (string friendNoListItem in friendNoList)
		{
			nLength += XDR.Translator.Serializer.GetStringLength(friendNoListItem, "utf-8");
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		// Writes the count big-endian, then the items in list order, which Load restores in the
		// same order.
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.friendNoList.Count));
		foreach (string friendNoListItem in friendNoList)
		{
			XDR.Translator.Serializer.SaveString(stream, friendNoListItem, "utf-8");
		}
	}
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_TX_EnterLobby.Load() - Invalid message identifier");
			}
		}
		// Clearing first means a reused instance ends up with only the items from this stream.
		friendNoList.Clear();
		int count_friendNoList = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		// Zero or a negative count produces an empty list. Otherwise exactly that many strings are
		// read, whether or not the stream holds them.
		for (int nIndex = 0; nIndex < count_friendNoList; nIndex++)
		{
			string Load_friendNoListItem = XDR.Translator.Serializer.LoadString(stream, "utf-8");
			friendNoList.Add(Load_friendNoListItem);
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

//========================= XDR Message STAR_RES_TX_EnterLobby ==============================
public sealed class STAR_RES_TX_EnterLobby : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the lobby-entry response, whose body is a list of longs.
	/// </summary>
	public const int nMsgID = 101823418;
	private bool bSubMessageFlag;
	/// <summary>
	/// Must stay non-null. The items keep their order, and duplicates are allowed.
	/// </summary>
	public System.Collections.Generic.List<long> noticeSeqList = new System.Collections.Generic.List<long>();


	public STAR_RES_TX_EnterLobby()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_TX_EnterLobby";
	}

	/// <summary>
	/// Adds 4 for the count, then each long's size from GetLongLength.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}
		nLength += 4;
		foreach (long noticeSeqListItem in noticeSeqList)
		{
			nLength += XDR.Translator.Serializer.GetLongLength(noticeSeqListItem);
		}

		return nLength;
	}

	/// <summary>
	/// The count is written first, then each long in list order.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
		stream.Write(System.Net.IPAddress.HostToNetworkOrder(this.noticeSeqList.Count));
		foreach (long noticeSeqListItem in noticeSeqList)
		{
			XDR.Translator.Serializer.SaveLong(stream, noticeSeqListItem);
		}
	}
	/// <summary>
	/// Replaces the list's contents. A negative count leaves the list empty, and a reader that runs
	/// out of bytes partway leaves only the items read so far.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_TX_EnterLobby.Load() - Invalid message identifier");
			}
		}
		noticeSeqList.Clear();
		int count_noticeSeqList = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int nIndex = 0; nIndex < count_noticeSeqList; nIndex++)
		{
			long Load_noticeSeqListItem = XDR.Translator.Serializer.LoadLong(stream);
			noticeSeqList.Add(Load_noticeSeqListItem);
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

//========================= XDR Message STAR_REQ_GetLobbyMainInfo ==============================
public sealed class STAR_REQ_GetLobbyMainInfo : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the lobby main-info request, which carries no fields.
	/// </summary>
	public const int nMsgID = 116663194;
	private bool bSubMessageFlag;


	public STAR_REQ_GetLobbyMainInfo()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_GetLobbyMainInfo";
	}

	/// <summary>
	/// With no fields, the length is the identifier's size, or 0 as a sub-message.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Only the identifier is read and checked, and only when the flag is off.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_GetLobbyMainInfo.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_RES_GetLobbyMainInfo ==============================
public sealed class STAR_RES_GetLobbyMainInfo : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the lobby main-info response. It carries no fields, so its identifier is all
	/// that separates it from the request.
	/// </summary>
	public const int nMsgID = 217326490;
	private bool bSubMessageFlag;


	public STAR_RES_GetLobbyMainInfo()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_RES_GetLobbyMainInfo";
	}

	/// <summary>
	/// Returns the identifier's size, or 0 when the flag is set.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// Succeeds on a matching identifier, and otherwise throws XDRException with this class's name
	/// in the message.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_RES_GetLobbyMainInfo.Load() - Invalid message identifier");
			}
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

//========================= XDR Message STAR_REQ_GetEventMainInfo ==============================
public sealed class STAR_REQ_GetEventMainInfo : XDR.IMessage	// This file is generated
{
	/// <summary>
	/// Identifier for the event main-info request, which carries no fields.
	/// </summary>
	public const int nMsgID = 232805482;
	private bool bSubMessageFlag;


	public STAR_REQ_GetEventMainInfo()
	{
		bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "STAR_REQ_GetEventMainInfo";
	}

	/// <summary>
	/// Returns the identifier's size, or 0 when the flag is set.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if (!bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(nMsgID);
		}

		return nLength;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if (!bSubMessageFlag)
		{
			stream.Write(System.Net.IPAddress.HostToNetworkOrder(nMsgID));
		}
	}
	/// <summary>
	/// With the sub-message flag set, this reads nothing and cannot fail. Otherwise it throws
	/// XDRException on any identifier other than nMsgID.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if (!bSubMessageFlag)
		{
			int nId = System.Net.IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (nId != nMsgID)
			{
                throw new XDR.XDRException("STAR_REQ_GetEventMainInfo.Load() - Invalid message identifier");
			}
		}
	}
	/// <summary>
	/// Set this before GetLength, Save or Load so that all three handle the identifier the same
	/// way.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return bSubMessageFlag;
	}
}
