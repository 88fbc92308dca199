/*
 * Defines serializable message records, each a sealed XDR.IMessage with public fields and a fixed
 * message id. Every type measures, writes and reads its fields in one fixed order, so GetLength,
 * Save and Load must change together. A top-level message begins with its id as a big-endian
 * 32-bit int, which Load checks, throwing XDRException on a mismatch. With the sub-message flag
 * set, the id is left out of all three. List fields are written as a big-endian int32 count
 * followed by each element through the serializer's message routines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR.Translator;

[Serializable]
public sealed class STAR_ST_AchieveLog:  XDR.IMessage
{
	/// <summary>
	/// Written first on the wire for a top-level message and matched by Load. ProtocolExporter does
	/// not register this type, because its name carries none of the prefixes it looks for.
	/// </summary>
	public const int nMsgID = 151151306;
	/// <summary>
	/// When true, the leading id is skipped alike by GetLength, Save and Load. The constructor
	/// starts it false, so a fresh instance is treated as top-level.
	/// </summary>
	private bool bSubMessageFlag;
	public int achieveId = new int();
	public long achieveCount = new long();
	public long logRegDate = new long();
	public STAR_ST_AchieveLog()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_AchieveLog.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_AchieveLog";
	}
	/// <summary>
	/// Sums the serializer's size for each field in Save's order. The id adds one int only for a
	/// top-level message, so the nested length is smaller by exactly that int.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_AchieveLog.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetIntLength(this.achieveId);
		nLength += XDR.Translator.Serializer.GetLongLength(this.achieveCount);
		nLength += XDR.Translator.Serializer.GetLongLength(this.logRegDate);
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			// HostToNetworkOrder swaps the bytes on a little-endian host. That way BinaryWriter's
			// little-endian Write still puts the id on the wire big-endian.
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_AchieveLog.nMsgID));
		}
		XDR.Translator.Serializer.SaveInt(stream, this.achieveId);		
		XDR.Translator.Serializer.SaveLong(stream, this.achieveCount);		
		XDR.Translator.Serializer.SaveLong(stream, this.logRegDate);		
	}
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			// Undoes the same swap on the four bytes read. A mismatch throws before any field is
			// assigned, so the object keeps its previous values.
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_AchieveLog.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_AchieveLog.Load() - Invalid message identifier");
			}
		}
		// Field reads follow Save's order exactly. Swapping any two on one side would shift every
		// later field.
		this.achieveId = XDR.Translator.Serializer.LoadInt(stream);
		this.achieveCount = XDR.Translator.Serializer.LoadLong(stream);
		this.logRegDate = XDR.Translator.Serializer.LoadLong(stream);
		
	}
	/// <summary>
	/// The reading side must use the same value as the writing side. Otherwise Load either takes
	/// the first field's bytes as an id or leaves the id unread in front of the fields.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_ConstellationCollection:  XDR.IMessage
{
	/// <summary>
	/// Differs from the other types' ids, so Load can tell this record apart from any other.
	/// </summary>
	public const int nMsgID = 142463610;
	private bool bSubMessageFlag;
	public int collectionId = new int();
	public long rewardDate = new long();
	public STAR_ST_ConstellationCollection()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_ConstellationCollection.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_ConstellationCollection";
	}
	/// <summary>
	/// Layout: the optional id int, collectionId as an int, then rewardDate as a long.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_ConstellationCollection.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetIntLength(this.collectionId);
		nLength += XDR.Translator.Serializer.GetLongLength(this.rewardDate);
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			// Same big-endian id prefix as every other type here, skipped when nested.
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_ConstellationCollection.nMsgID));
		}
		XDR.Translator.Serializer.SaveInt(stream, this.collectionId);		
		XDR.Translator.Serializer.SaveLong(stream, this.rewardDate);		
	}
	/// <summary>
	/// A stream that starts with another type's id throws XDRException instead of decoding into the
	/// wrong fields.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_ConstellationCollection.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_ConstellationCollection.Load() - Invalid message identifier");
			}
		}
		this.collectionId = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardDate = XDR.Translator.Serializer.LoadLong(stream);
		
	}
	/// <summary>
	/// Controls only whether the id prefix is present; the two fields are always written.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_MailMast:  XDR.IMessage
{
	public const int nMsgID = 160262106;
	private bool bSubMessageFlag;
	public int mailType = new int();
	public int logType = new int();
	/// <summary>
	/// Sized, written and read through the SByte routines as a signed byte, not as an int.
	/// </summary>
	public sbyte keepInfinite = new sbyte();
	public int addSeconds = new int();
	public STAR_ST_MailMast()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_MailMast.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_MailMast";
	}
	/// <summary>
	/// Counts four fields after the optional id: two ints, one sbyte and a final int.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_MailMast.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetIntLength(this.mailType);
		nLength += XDR.Translator.Serializer.GetIntLength(this.logType);
		nLength += XDR.Translator.Serializer.GetSByteLength(this.keepInfinite);
		nLength += XDR.Translator.Serializer.GetIntLength(this.addSeconds);
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_MailMast.nMsgID));
		}
		XDR.Translator.Serializer.SaveInt(stream, this.mailType);		
		XDR.Translator.Serializer.SaveInt(stream, this.logType);		
		// keepInfinite sits between logType and addSeconds, and Load reads it in that same slot.
		XDR.Translator.Serializer.SaveSByte(stream, this.keepInfinite);		
		XDR.Translator.Serializer.SaveInt(stream, this.addSeconds);		
	}
	/// <summary>
	/// Checks the id, then restores the four fields in Save's order.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_MailMast.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_MailMast.Load() - Invalid message identifier");
			}
		}
		this.mailType = XDR.Translator.Serializer.LoadInt(stream);
		this.logType = XDR.Translator.Serializer.LoadInt(stream);
		this.keepInfinite = XDR.Translator.Serializer.LoadSByte(stream);
		this.addSeconds = XDR.Translator.Serializer.LoadInt(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_Mail:  XDR.IMessage
{
	public const int nMsgID = 110509786;
	private bool bSubMessageFlag;
	public long mailSeq = new long();
	public int mailType = new int();
	public long mailEndDate = new long();
	public long mailRecvDate = new long();
	/// <summary>
	/// Strings start null until assigned or loaded. Both string fields here are measured, written
	/// and read as UTF-8 through the serializer.
	/// </summary>
	public string mailDesc;
	public int rewardItemId = new int();
	public int rewardItemChargeCount = new int();
	public int rewardItemFreeCount = new int();
	public string sendUserNo;
	public long sendDate = new long();
	public sbyte keepInfinite = new sbyte();
	public STAR_ST_Mail()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_Mail.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_Mail";
	}
	/// <summary>
	/// Eleven fields contribute. Only the two strings vary with content, through GetStringLength's
	/// UTF-8 size; every other field uses a fixed-type routine.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_Mail.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailSeq);
		nLength += XDR.Translator.Serializer.GetIntLength(this.mailType);
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailEndDate);
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailRecvDate);
		nLength += XDR.Translator.Serializer.GetStringLength(this.mailDesc, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemId);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemChargeCount);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemFreeCount);
		nLength += XDR.Translator.Serializer.GetStringLength(this.sendUserNo, "utf-8");
		nLength += XDR.Translator.Serializer.GetLongLength(this.sendDate);
		nLength += XDR.Translator.Serializer.GetSByteLength(this.keepInfinite);
		return nLength;

	}
	/// <summary>
	/// Writes mailSeq through keepInfinite in declaration order. Adding a field means adding it at
	/// the same position here, in GetLength and in Load.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_Mail.nMsgID));
		}
		XDR.Translator.Serializer.SaveLong(stream, this.mailSeq);		
		XDR.Translator.Serializer.SaveInt(stream, this.mailType);		
		XDR.Translator.Serializer.SaveLong(stream, this.mailEndDate);		
		XDR.Translator.Serializer.SaveLong(stream, this.mailRecvDate);		
		// mailDesc goes after mailRecvDate and before rewardItemId.
		XDR.Translator.Serializer.SaveString(stream, this.mailDesc, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemId);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemChargeCount);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemFreeCount);		
		// sendUserNo is the second string, placed between rewardItemFreeCount and sendDate.
		XDR.Translator.Serializer.SaveString(stream, this.sendUserNo, "utf-8");
		XDR.Translator.Serializer.SaveLong(stream, this.sendDate);		
		XDR.Translator.Serializer.SaveSByte(stream, this.keepInfinite);		
	}
	/// <summary>
	/// Restores all eleven fields in Save's order after the optional id check.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_Mail.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_Mail.Load() - Invalid message identifier");
			}
		}
		this.mailSeq = XDR.Translator.Serializer.LoadLong(stream);
		this.mailType = XDR.Translator.Serializer.LoadInt(stream);
		this.mailEndDate = XDR.Translator.Serializer.LoadLong(stream);
		this.mailRecvDate = XDR.Translator.Serializer.LoadLong(stream);
		this.mailDesc = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.rewardItemId = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemChargeCount = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemFreeCount = XDR.Translator.Serializer.LoadInt(stream);
		this.sendUserNo = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.sendDate = XDR.Translator.Serializer.LoadLong(stream);
		this.keepInfinite = XDR.Translator.Serializer.LoadSByte(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_GiftMail:  XDR.IMessage
{
	public const int nMsgID = 92203722;
	private bool bSubMessageFlag;
	public long mailSeq = new long();
	public int mailType = new int();
	public string mailDesc;
	public long mailEndDate = new long();
	/// <summary>
	/// Carried as a long like the date fields and placed right after mailEndDate on the wire.
	/// </summary>
	public long mailRemainMSec = new long();
	public int rewardItemId = new int();
	public int rewardItemChargeCount = new int();
	public int rewardItemFreeCount = new int();
	public STAR_ST_GiftMail()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_GiftMail.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_GiftMail";
	}
	/// <summary>
	/// mailDesc comes directly after mailType here, unlike in STAR_ST_Mail, so the two layouts
	/// differ even where the field names match.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_GiftMail.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailSeq);
		nLength += XDR.Translator.Serializer.GetIntLength(this.mailType);
		nLength += XDR.Translator.Serializer.GetStringLength(this.mailDesc, "utf-8");
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailEndDate);
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailRemainMSec);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemId);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemChargeCount);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemFreeCount);
		return nLength;

	}
	/// <summary>
	/// Order: mailSeq, mailType, mailDesc, mailEndDate, mailRemainMSec, then the three reward ints.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_GiftMail.nMsgID));
		}
		XDR.Translator.Serializer.SaveLong(stream, this.mailSeq);		
		XDR.Translator.Serializer.SaveInt(stream, this.mailType);		
		XDR.Translator.Serializer.SaveString(stream, this.mailDesc, "utf-8");
		XDR.Translator.Serializer.SaveLong(stream, this.mailEndDate);		
		XDR.Translator.Serializer.SaveLong(stream, this.mailRemainMSec);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemId);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemChargeCount);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemFreeCount);		
	}
	/// <summary>
	/// Throws XDRException when the leading id differs, which also rejects a STAR_ST_Mail stream
	/// given to this type.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_GiftMail.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_GiftMail.Load() - Invalid message identifier");
			}
		}
		this.mailSeq = XDR.Translator.Serializer.LoadLong(stream);
		this.mailType = XDR.Translator.Serializer.LoadInt(stream);
		this.mailDesc = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.mailEndDate = XDR.Translator.Serializer.LoadLong(stream);
		this.mailRemainMSec = XDR.Translator.Serializer.LoadLong(stream);
		this.rewardItemId = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemChargeCount = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemFreeCount = XDR.Translator.Serializer.LoadInt(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_FriendMail:  XDR.IMessage
{
	public const int nMsgID = 100229882;
	private bool bSubMessageFlag;
	public long mailSeq = new long();
	public int mailType = new int();
	public long mailEndDate = new long();
	public long mailRemainMSec = new long();
	/// <summary>
	/// The only string in this type, written between mailRemainMSec and rewardItemId.
	/// </summary>
	public string sendUserNo;
	public int rewardItemId = new int();
	public int rewardItemChargeCount = new int();
	public int rewardItemFreeCount = new int();
	public STAR_ST_FriendMail()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_FriendMail.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_FriendMail";
	}
	/// <summary>
	/// Three longs, four ints and one UTF-8 string, plus the optional id. Only the string's encoded
	/// length varies.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_FriendMail.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailSeq);
		nLength += XDR.Translator.Serializer.GetIntLength(this.mailType);
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailEndDate);
		nLength += XDR.Translator.Serializer.GetLongLength(this.mailRemainMSec);
		nLength += XDR.Translator.Serializer.GetStringLength(this.sendUserNo, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemId);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemChargeCount);
		nLength += XDR.Translator.Serializer.GetIntLength(this.rewardItemFreeCount);
		return nLength;

	}
	/// <summary>
	/// mailType is the lone int among the leading longs, and the three reward ints close the
	/// record.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_FriendMail.nMsgID));
		}
		XDR.Translator.Serializer.SaveLong(stream, this.mailSeq);		
		XDR.Translator.Serializer.SaveInt(stream, this.mailType);		
		XDR.Translator.Serializer.SaveLong(stream, this.mailEndDate);		
		XDR.Translator.Serializer.SaveLong(stream, this.mailRemainMSec);		
		XDR.Translator.Serializer.SaveString(stream, this.sendUserNo, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemId);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemChargeCount);		
		XDR.Translator.Serializer.SaveInt(stream, this.rewardItemFreeCount);		
	}
	/// <summary>
	/// Same check-then-read sequence as the other types, with sendUserNo decoded as UTF-8 in fifth
	/// position.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_FriendMail.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_FriendMail.Load() - Invalid message identifier");
			}
		}
		this.mailSeq = XDR.Translator.Serializer.LoadLong(stream);
		this.mailType = XDR.Translator.Serializer.LoadInt(stream);
		this.mailEndDate = XDR.Translator.Serializer.LoadLong(stream);
		this.mailRemainMSec = XDR.Translator.Serializer.LoadLong(stream);
		this.sendUserNo = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.rewardItemId = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemChargeCount = XDR.Translator.Serializer.LoadInt(stream);
		this.rewardItemFreeCount = XDR.Translator.Serializer.LoadInt(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_BuyProduct:  XDR.IMessage
{
	public const int nMsgID = 136054826;
	private bool bSubMessageFlag;
	public string productId;
	/// <summary>
	/// Measured, written and read through the serializer's Boolean routines.
	/// </summary>
	public bool canBuyMore = new bool();
	public STAR_ST_BuyProduct()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_BuyProduct.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_BuyProduct";
	}
	/// <summary>
	/// The optional id, the UTF-8 productId, then the Boolean.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_BuyProduct.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(this.productId, "utf-8");
		nLength += XDR.Translator.Serializer.GetBooleanLength(this.canBuyMore);
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_BuyProduct.nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, this.productId, "utf-8");
		XDR.Translator.Serializer.SaveBoolean(stream, this.canBuyMore);		
	}
	/// <summary>
	/// Decodes productId before canBuyMore, matching Save.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_BuyProduct.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_BuyProduct.Load() - Invalid message identifier");
			}
		}
		this.productId = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.canBuyMore = XDR.Translator.Serializer.LoadBoolean(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_CoinProduct:  XDR.IMessage
{
	public const int nMsgID = 126708490;
	private bool bSubMessageFlag;
	public string productId;
	public int coinOriginalCount = new int();
	public int coinCount = new int();
	/// <summary>
	/// Held as a signed byte, unlike the two int counts before it.
	/// </summary>
	public sbyte coinBonusRate = new sbyte();
	public STAR_ST_CoinProduct()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_CoinProduct.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_CoinProduct";
	}
	/// <summary>
	/// The optional id, the UTF-8 productId, two ints and one sbyte.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_CoinProduct.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(this.productId, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(this.coinOriginalCount);
		nLength += XDR.Translator.Serializer.GetIntLength(this.coinCount);
		nLength += XDR.Translator.Serializer.GetSByteLength(this.coinBonusRate);
		return nLength;

	}
	/// <summary>
	/// Writes coinOriginalCount before coinCount, and Load assigns them in that same order.
	/// </summary>
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_CoinProduct.nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, this.productId, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, this.coinOriginalCount);		
		XDR.Translator.Serializer.SaveInt(stream, this.coinCount);		
		XDR.Translator.Serializer.SaveSByte(stream, this.coinBonusRate);		
	}
	/// <summary>
	/// Checks the id, then restores the four fields in Save's order.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_CoinProduct.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_CoinProduct.Load() - Invalid message identifier");
			}
		}
		this.productId = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.coinOriginalCount = XDR.Translator.Serializer.LoadInt(stream);
		this.coinCount = XDR.Translator.Serializer.LoadInt(stream);
		this.coinBonusRate = XDR.Translator.Serializer.LoadSByte(stream);
		
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
[Serializable]
public sealed class STAR_ST_CoinPackageProduct:  XDR.IMessage
{
	public const int nMsgID = 183744074;
	private bool bSubMessageFlag;
	public string productId;
	public int productSeq = new int();
	public bool productView = new bool();
	/// <summary>
	/// Starts empty, so a new instance writes a count of zero. Load clears and refills this same
	/// list instead of assigning a new one.
	/// </summary>
	public List<STAR_ST_Item> packageItemList = new List<STAR_ST_Item>();
	public STAR_ST_CoinPackageProduct()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_CoinPackageProduct.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_CoinPackageProduct";
	}
	/// <summary>
	/// The literal 4 counts the int32 element count that Save writes with BinaryWriter. Each
	/// element then adds whatever GetMessageLength reports for it. With two items the list part is
	/// 4 plus both item lengths; with none it is just 4.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_CoinPackageProduct.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(this.productId, "utf-8");
		nLength += XDR.Translator.Serializer.GetIntLength(this.productSeq);
		nLength += XDR.Translator.Serializer.GetBooleanLength(this.productView);
		nLength += 4;
		foreach(STAR_ST_Item message in this.packageItemList)
		{
			nLength += XDR.Translator.Serializer.GetMessageLength(message);
		}
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_CoinPackageProduct.nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, this.productId, "utf-8");
		XDR.Translator.Serializer.SaveInt(stream, this.productSeq);		
		XDR.Translator.Serializer.SaveBoolean(stream, this.productView);		
		// Written big-endian, like the id, directly through stream.Write rather than a serializer
		// routine, which is why GetLength adds a plain 4 for it.
		stream.Write(IPAddress.HostToNetworkOrder(this.packageItemList.Count));
		foreach(STAR_ST_Item message in this.packageItemList)
		{
			// Items are written in list order, and Load appends them back in that order.
			XDR.Translator.Serializer.SaveMessage(stream, message);
		}		
	}
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_CoinPackageProduct.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_CoinPackageProduct.Load() - Invalid message identifier");
			}
		}
		this.productId = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.productSeq = XDR.Translator.Serializer.LoadInt(stream);
		this.productView = XDR.Translator.Serializer.LoadBoolean(stream);
		// Clearing first keeps items from an earlier Load out of the result.
		this.packageItemList.Clear();
		// A zero or negative count leaves the list empty. A positive count creates that many new
		// items, each filled by LoadMessage in stream order.
		int nicount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nicount; i++)
		{
			STAR_ST_Item item = new STAR_ST_Item();
			XDR.Translator.Serializer.LoadMessage(stream, item);
			this.packageItemList.Add(item);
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
};
[Serializable]
public sealed class STAR_ST_SpecialOfferProduct:  XDR.IMessage
{
	public const int nMsgID = 229497370;
	private bool bSubMessageFlag;
	public string productId;
	/// <summary>
	/// Same handling as packageItemList in STAR_ST_CoinPackageProduct: empty by default, cleared
	/// and refilled on Load.
	/// </summary>
	public List<STAR_ST_Item> packageItemList = new List<STAR_ST_Item>();
	public STAR_ST_SpecialOfferProduct()
	{
		this.bSubMessageFlag = false;

	}
	public override int GetID()  
	{
		return STAR_ST_SpecialOfferProduct.nMsgID;
	}
	public override string GetName()	
	{
		return "STAR_ST_SpecialOfferProduct";
	}
	/// <summary>
	/// The optional id, the UTF-8 productId, 4 bytes for the count, then each item's message
	/// length.
	/// </summary>
	public override int GetLength()
	{
		int nLength = 0;
		if(!this.bSubMessageFlag)
		{
			nLength += XDR.Translator.Serializer.GetIntLength(STAR_ST_SpecialOfferProduct.nMsgID);
		}
		nLength += XDR.Translator.Serializer.GetStringLength(this.productId, "utf-8");
		nLength += 4;
		foreach(STAR_ST_Item message in this.packageItemList)
		{
			nLength += XDR.Translator.Serializer.GetMessageLength(message);
		}
		return nLength;

	}
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(STAR_ST_SpecialOfferProduct.nMsgID));
		}
		XDR.Translator.Serializer.SaveString(stream, this.productId, "utf-8");
		// The count goes before the items so Load knows how many to read before it starts.
		stream.Write(IPAddress.HostToNetworkOrder(this.packageItemList.Count));
		foreach(STAR_ST_Item message in this.packageItemList)
		{
			XDR.Translator.Serializer.SaveMessage(stream, message);
		}		
	}
	/// <summary>
	/// Checks the id, reads productId, then rebuilds the item list from the count that follows.
	/// </summary>
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!this.bSubMessageFlag)
		{
			int nMessageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(nMessageId != STAR_ST_SpecialOfferProduct.nMsgID)
			{
				throw new XDR.XDRException("STAR_ST_SpecialOfferProduct.Load() - Invalid message identifier");
			}
		}
		this.productId = XDR.Translator.Serializer.LoadString(stream, "utf-8");
		this.packageItemList.Clear();
		// A count of 3 reads three items back-to-back, and a count of 0 reads nothing more from
		// the stream.
		int nicount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < nicount; i++)
		{
			STAR_ST_Item item = new STAR_ST_Item();
			XDR.Translator.Serializer.LoadMessage(stream, item);
			this.packageItemList.Add(item);
		}
		
	}
	/// <summary>
	/// Like every type here, the flag affects only the id prefix; the list count and items are
	/// always present.
	/// </summary>
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()  
	{
		return bSubMessageFlag;
	}	
};
