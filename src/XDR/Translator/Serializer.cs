/*
 * Writes and reads primitive values, arrays, strings and nested IMessage objects through
 * BinaryWriter and BinaryReader in big-endian byte order. Each supported type has a length method
 * that predicts the bytes its Save method writes, and a Load method that reads them back in the
 * same order. Arrays carry no element count, so a reader must pass an array already sized to the
 * writer's length. Strings are a 32-bit big-endian byte count followed by the encoded bytes.
 * Message helpers delegate to IMessage, holding its sub-message flag true for the call.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace XDR.Translator
{
	 /// <summary>
	 /// The Class for XDR Translator.
	 /// </summary>
	 public sealed class Serializer
	 {
		  public Serializer()
		  {
		  }

		  /// <summary>
		  /// Get the length of a Boolean value.
		  /// </summary>
		  /// <param name="b">the value need to save</param>
		  /// <returns> the length</returns>
		  public static int GetBooleanLength(bool b)
		  {
				return 1;
		  }

		  /// <summary>
		  /// Counts one byte per element, matching BinaryWriter.Write(bool), which writes a single
		  /// byte; a null array throws NullReferenceException.
		  /// </summary>
		  public static int GetBooleanLength(bool[] b)
		  {
				return b.Length;
		  }

		  public static void SaveBoolean(BinaryWriter stream, bool b)
		  {
				stream.Write(b);
		  }

		  public static void SaveBoolean(BinaryWriter stream, bool[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 SaveBoolean(stream, b[nLoop]);
		  }

		  /// <summary>
		  /// BinaryReader.ReadBoolean treats any nonzero byte as true.
		  /// </summary>
		  public static bool LoadBoolean(BinaryReader stream)
		  {
				return stream.ReadBoolean();
		  }

		  /// <summary>
		  /// Fills the caller's array in place; its length decides how many values are read, since
		  /// the stream holds no count.
		  /// </summary>
		  public static void LoadBoolean(BinaryReader stream, bool[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 b[nLoop] = LoadBoolean(stream);
		  }

		  public static int GetCharLength(char c)
		  {
				return 2;
		  }

		  public static int GetCharLength(char[] c)
		  {
				return 2 * c.Length;
		  }

		  public static void SaveChar(BinaryWriter stream, char c)
		  {
				// The char's UTF-16 code unit is written as a 16-bit value; HostToNetworkOrder
				// swaps bytes on little-endian hosts, so 'A' (0x0041) goes out as 00 41.
				stream.Write(IPAddress.HostToNetworkOrder((short)c));
		  }

		  public static void SaveChar(BinaryWriter stream, char[] c)
		  {
				for (int nLoop = 0; nLoop < c.Length; nLoop++)
					 SaveChar(stream, c[nLoop]);
		  }

		  public static char LoadChar(BinaryReader stream)
		  {
				// Reverses SaveChar: reads two bytes, swaps them back to host order and
				// reinterprets the 16 bits as a char.
				return (char)IPAddress.NetworkToHostOrder(stream.ReadInt16());
		  }

		  public static void LoadChar(BinaryReader stream, char[] c)
		  {
				for (int nLoop = 0; nLoop < c.Length; nLoop++)
					 c[nLoop] = LoadChar(stream);
		  }

		  public static int GetByteLength(byte b)
		  {
				return 1;
		  }

		  public static int GetByteLength(byte[] b)
		  {
				return b.Length;
		  }

		  public static void SaveByte(BinaryWriter stream, byte b)
		  {
				// A single byte has no byte order, so it is written unchanged.
				stream.Write(b);
		  }

		  public static void SaveByte(BinaryWriter stream, byte[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 SaveByte(stream, b[nLoop]);
		  }

		  public static byte LoadByte(BinaryReader stream)
		  {
				return stream.ReadByte();
		  }

		  public static void LoadByte(BinaryReader stream, byte[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 b[nLoop] = LoadByte(stream);
		  }

		  public static int GetSByteLength(sbyte b)
		  {
				return 1;
		  }

		  public static int GetSByteLength(sbyte[] b)
		  {
				return b.Length;
		  }

		  public static void SaveSByte(BinaryWriter stream, sbyte b)
		  {
				stream.Write(b);
		  }

		  public static void SaveSByte(BinaryWriter stream, sbyte[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 SaveSByte(stream, b[nLoop]);
		  }

		  public static sbyte LoadSByte(BinaryReader stream)
		  {
				return stream.ReadSByte();
		  }

		  public static void LoadSByte(BinaryReader stream, sbyte[] b)
		  {
				for (int nLoop = 0; nLoop < b.Length; nLoop++)
					 b[nLoop] = LoadSByte(stream);
		  }

		  public static int GetUShortLength(ushort s)
		  {
				return 2;
		  }

		  public static int GetUShortLength(ushort[] s)
		  {
				return 2 * s.Length;
		  }

		  public static void SaveUShort(BinaryWriter stream, ushort s)
		  {
				// The cast to short keeps the bit pattern: 65535 becomes -1 and is written as FF
				// FF, and LoadUShort casts it back to 65535.
				stream.Write(IPAddress.HostToNetworkOrder((short)s));
		  }

		  public static void SaveUShort(BinaryWriter stream, ushort[] s)
		  {
				for (int nLoop = 0; nLoop < s.Length; nLoop++)
					 SaveUShort(stream, s[nLoop]);
		  }

		  public static ushort LoadUShort(BinaryReader stream)
		  {
				return (ushort)IPAddress.NetworkToHostOrder(stream.ReadInt16());
		  }

		  public static void LoadUShort(BinaryReader stream, ushort[] s)
		  {
				for (int nLoop = 0; nLoop < s.Length; nLoop++)
					 s[nLoop] = LoadUShort(stream);
		  }

		  public static int GetShortLength(short s)
		  {
				return 2;
		  }

		  public static int GetShortLength(short[] s)
		  {
				return 2 * s.Length;
		  }

		  public static void SaveShort(BinaryWriter stream, short s)
		  {
				stream.Write(IPAddress.HostToNetworkOrder(s));
		  }

		  public static void SaveShort(BinaryWriter stream, short[] s)
		  {
				for (int nLoop = 0; nLoop < s.Length; nLoop++)
					 SaveShort(stream, s[nLoop]);
		  }

		  public static short LoadShort(BinaryReader stream)
		  {
				return IPAddress.NetworkToHostOrder(stream.ReadInt16());
		  }

		  public static void LoadShort(BinaryReader stream, short[] s)
		  {
				for (int nLoop = 0; nLoop < s.Length; nLoop++)
					 s[nLoop] = LoadShort(stream);
		  }

		  public static int GetUIntLength(uint n)
		  {
				return 4;
		  }

		  public static int GetUIntLength(uint[] n)
		  {
				return 4 * n.Length;
		  }

		  public static void SaveUInt(BinaryWriter stream, uint n)
		  {
				// As with ushort, the int cast keeps all 32 bits, so 4294967295 is written as FF
				// FF FF FF and reloads as 4294967295.
				stream.Write(IPAddress.HostToNetworkOrder((int)n));
		  }

		  public static void SaveUInt(BinaryWriter stream, uint[] n)
		  {
				for (int nLoop = 0; nLoop < n.Length; nLoop++)
					 SaveUInt(stream, n[nLoop]);
		  }

		  public static uint LoadUInt(BinaryReader stream)
		  {
				return (uint)IPAddress.NetworkToHostOrder(stream.ReadInt32());
		  }

		  public static void LoadUInt(BinaryReader stream, uint[] n)
		  {
				for (int nLoop = 0; nLoop < n.Length; nLoop++)
					 n[nLoop] = LoadUInt(stream);
		  }

		  public static int GetIntLength(int n)
		  {
				return 4;
		  }

		  public static int GetIntLength(int[] n)
		  {
				return 4 * n.Length;
		  }

		  public static void SaveInt(BinaryWriter stream, int n)
		  {
				// HostToNetworkOrder puts the most significant byte first: 1 is written as 00 00
				// 00 01.
				stream.Write(IPAddress.HostToNetworkOrder(n));
		  }

		  public static void SaveInt(BinaryWriter stream, int[] n)
		  {
				for (int nLoop = 0; nLoop < n.Length; nLoop++)
					 SaveInt(stream, n[nLoop]);
		  }

		  public static int LoadInt(BinaryReader stream)
		  {
				return IPAddress.NetworkToHostOrder(stream.ReadInt32());
		  }

		  public static void LoadInt(BinaryReader stream, int[] n)
		  {
				for (int nLoop = 0; nLoop < n.Length; nLoop++)
					 n[nLoop] = LoadInt(stream);
		  }

		  public static int GetULongLength(ulong l)
		  {
				return 8;
		  }

		  public static int GetULongLength(ulong[] l)
		  {
				return 8 * l.Length;
		  }

		  public static void SaveULong(BinaryWriter stream, ulong l)
		  {
				// A ulong travels through the long overload; the cast keeps all 64 bits and
				// LoadULong casts them back.
				stream.Write(IPAddress.HostToNetworkOrder((long)l));
		  }

		  public static void SaveULong(BinaryWriter stream, ulong[] l)
		  {
				for (int nLoop = 0; nLoop < l.Length; nLoop++)
					 SaveULong(stream, l[nLoop]);
		  }

		  public static ulong LoadULong(BinaryReader stream)
		  {
				return (ulong)IPAddress.NetworkToHostOrder(stream.ReadInt64());
		  }

		  public static void LoadULong(BinaryReader stream, ulong[] l)
		  {
				for (int nLoop = 0; nLoop < l.Length; nLoop++)
					 l[nLoop] = LoadULong(stream);
		  }

		  public static int GetLongLength(long l)
		  {
				return 8;
		  }

		  public static int GetLongLength(long[] l)
		  {
				return 8 * l.Length;
		  }

		  public static void SaveLong(BinaryWriter stream, long l)
		  {
				stream.Write(IPAddress.HostToNetworkOrder(l));
		  }

		  public static void SaveLong(BinaryWriter stream, long[] l)
		  {
				for (int nLoop = 0; nLoop < l.Length; nLoop++)
					 SaveLong(stream, l[nLoop]);
		  }

		  public static long LoadLong(BinaryReader stream)
		  {
				return IPAddress.NetworkToHostOrder(stream.ReadInt64());
		  }

		  public static void LoadLong(BinaryReader stream, long[] l)
		  {
				for (int nLoop = 0; nLoop < l.Length; nLoop++)
					 l[nLoop] = LoadLong(stream);
		  }

		  public static int GetFloatLength(float f)
		  {
				return 4;
		  }

		  public static int GetFloatLength(float[] f)
		  {
				return 4 * f.Length;
		  }

		  public static void SaveFloat(BinaryWriter stream, float f)
		  {
				Byte[] arr = BitConverter.GetBytes(f);
				// BitConverter yields the float's IEEE 754 bytes in host order; reversing them
				// gives big-endian order on a little-endian host, the same order the integer
				// helpers produce.
				Array.Reverse(arr);
				stream.Write(arr);
		  }

		  public static void SaveFloat(BinaryWriter stream, float[] f)
		  {
				for (int nLoop = 0; nLoop < f.Length; nLoop++)
					 SaveFloat(stream, f[nLoop]);
		  }

		  public static float LoadFloat(BinaryReader stream)
		  {
				// ReadBytes returns fewer than 4 bytes at end of stream, and BitConverter.ToSingle
				// then throws ArgumentException rather than returning a value.
				Byte[] arr = stream.ReadBytes(4);
				Array.Reverse(arr);
				return BitConverter.ToSingle(arr, 0);
		  }

		  public static void LoadFloat(BinaryReader stream, float[] f)
		  {
				for (int nLoop = 0; nLoop < f.Length; nLoop++)
					 f[nLoop] = LoadFloat(stream);
		  }

		  public static int GetDoubleLength(double d)
		  {
				return 8;
		  }

		  public static int GetDoubleLength(double[] d)
		  {
				return 8 * d.Length;
		  }

		  public static void SaveDouble(BinaryWriter stream, double d)
		  {
				Byte[] arr = BitConverter.GetBytes(d);
				// Uses the same 8-byte reversal as SaveFloat, so LoadDouble must reverse before
				// converting.
				Array.Reverse(arr);
				stream.Write(arr);
		  }

		  public static void SaveDouble(BinaryWriter stream, double[] d)
		  {
				for (int nLoop = 0; nLoop < d.Length; nLoop++)
					 SaveDouble(stream, d[nLoop]);
		  }

		  public static double LoadDouble(BinaryReader stream)
		  {
				Byte[] arr = stream.ReadBytes(8);
				Array.Reverse(arr);
				return BitConverter.ToDouble(arr, 0);
		  }

		  public static void LoadDouble(BinaryReader stream, double[] d)
		  {
				for (int nLoop = 0; nLoop < d.Length; nLoop++)
					 d[nLoop] = LoadDouble(stream);
		  }

		  public static int GetStringLength(string strValue)
		  {
				// Passing string.Empty makes the two-argument overload use Encoding.Default.
				return GetStringLength(strValue, string.Empty);
		  }

		  public static int GetStringLength(string strValue, string encodingType)
		  {
				// Null and empty strings both cost only the 4-byte zero prefix, matching what
				// SaveString writes for them.
				if( (null==strValue) || (0==strValue.Length) ) {
					return 4;	/* a 32bit zero integer */
				}

				/* 32bit size + encoded content length */
				if (0 == encodingType.Length)
					return 4 + System.Text.Encoding.Default.GetBytes(strValue).Length;
				// Encoding.GetEncoding throws ArgumentException for an unknown name; the size must
				// be computed with the same encoding SaveString uses, or the predicted and written
				// sizes differ.
				return 4 + System.Text.Encoding.GetEncoding(encodingType).GetBytes(strValue).Length;
		  }

		  public static int GetStringLength(string[] strValue)
		  {
				return GetStringLength(strValue, string.Empty);
		  }

		  public static int GetStringLength(string[] strValue, string encodingType)
		  {
				int nLength = 0;

				for(int nLoop=0; nLoop < strValue.Length; nLoop++)
				{
					// Each element adds its own 4-byte prefix: with UTF-8, { "hé", null } totals
					// (4 + 3) + 4 = 11.
					int nLen = 4;														/* a 32bit definition for each string */

					if( (null==strValue[nLoop]) || (0==strValue[nLoop].Length) ) {
						nLength += nLen;												/* a 32bit zero integer */
						continue;
					}

					/* 32bit size + encoded content length */
					if (0 == encodingType.Length)
						nLength += System.Text.Encoding.Default.GetBytes(strValue[nLoop]).Length + nLen;
					else
						nLength += System.Text.Encoding.GetEncoding(encodingType).GetBytes(strValue[nLoop]).Length + nLen;
				}

				return nLength;
		  }

		  public static void SaveString(BinaryWriter stream, string strValue)
		  {
				SaveString(stream, strValue, string.Empty);
		  }

		  public static void SaveString(BinaryWriter stream, string strValue, string encodingType)
		  {
				if ((null == strValue) || (0 == strValue.Length))
				{
					 // Writes a 32-bit zero, 4 bytes; zero reads the same in either byte order,
					 // and LoadString returns string.Empty for it, so null does not come back as
					 // null.
					 stream.Write(0);
					 return;
				}

				// Encoding.Default differs between runtimes and platforms, so a writer and reader
				// that rely on it must resolve it to the same encoding.
				byte[] bytesToWrite = (0 == encodingType.Length)
					 ? System.Text.Encoding.Default.GetBytes(strValue)
					 : System.Text.Encoding.GetEncoding(encodingType).GetBytes(strValue);
				// The prefix counts encoded bytes, not characters, so multi-byte characters make
				// it larger than strValue.Length.
				stream.Write(IPAddress.HostToNetworkOrder(bytesToWrite.Length));		/* first write the size of the encoded string */
				stream.Write(bytesToWrite);														/* second write the encoded string */
		  }

		  public static void SaveString(BinaryWriter stream, string[] strValue)
		  {
				SaveString(stream, strValue, string.Empty);
		  }

		  public static void SaveString(BinaryWriter stream, string[] strValue, string encodingType)
		  {
				// Strings are written back to back with no element count, so the reading overload
				// needs an array of the same length.
				for (int nLoop = 0; nLoop < strValue.Length; nLoop++)
				{
					 if ((null == strValue[nLoop]) || (0 == strValue.Length))
					 {
						  stream.Write(0);
						  continue;
					 }

					 byte[] bytesToWrite = (0 == encodingType.Length)
						  ? System.Text.Encoding.Default.GetBytes(strValue[nLoop])
						  : System.Text.Encoding.GetEncoding(encodingType).GetBytes(strValue[nLoop]);
					 stream.Write(IPAddress.HostToNetworkOrder(bytesToWrite.Length));	/* first write the size of the encoded string */
					 stream.Write(bytesToWrite);													/* second write the encoded string */
				}
		  }

		  /// <summary>
		  /// Load the encoded string from stream, using the default encoding when none is given.
		  /// 
		  /// Steps:
		  /// 1. first read out the size of the string (32bit integer)
		  /// 2. read out the contents, use (1) as boundry to prevent extra read
		  /// </summary>
		  /// <param name="stream">the input/output stream to be load</param>
		  /// <returns>the string loaded and decoded</returns>
		  public static string LoadString(BinaryReader stream)
		  {
				return LoadString(stream, string.Empty);
		  }

		  public static string LoadString(BinaryReader stream, string encodingType)
		  {
				// The prefix is a byte count; a value of zero or less yields string.Empty without
				// reading further.
				int len = IPAddress.NetworkToHostOrder(stream.ReadInt32());
				if (len > 0)
				{
					 // ReadBytes stops at end of stream, so a truncated payload is decoded from
					 // whatever bytes were available instead of raising an error.
					 byte[] input = stream.ReadBytes(len);
					 if (0 == encodingType.Length)
						  return System.Text.Encoding.Default.GetString(input);
					 return System.Text.Encoding.GetEncoding(encodingType).GetString(input);
				}

				return string.Empty;
		  }

		  public static void LoadString(BinaryReader stream, string[] strValue)
		  {
				LoadString(stream, strValue, string.Empty);
		  }

		  public static void LoadString(BinaryReader stream, string[] strValue, string encodingType)
		  {
				for (int nLoop = 0; nLoop < strValue.Length; nLoop++)
				{
					 // Each element repeats the single-string read: a big-endian byte count, then
					 // that many bytes, and a non-positive count leaves string.Empty.
					 int len = IPAddress.NetworkToHostOrder(stream.ReadInt32());
					 if (len > 0)
					 {
						  byte[] input = stream.ReadBytes(len);
						  if (0 == encodingType.Length)
								strValue[nLoop] = System.Text.Encoding.Default.GetString(input);
						  else
								strValue[nLoop] =  System.Text.Encoding.GetEncoding(encodingType).GetString(input);
					 }
					 else
						  strValue[nLoop] = string.Empty;
				}
		  }

		  /// <summary>
		  /// Get the length of the message
		  /// </summary>
		  /// <param name="Message">the message should be saved or loaded</param>
		  /// <returns>the length of the message</returns>
		  public static int GetMessageLength( IMessage Message )
		  {
				// GetLength runs with the flag forced true and the caller's flag restored
				// afterwards, so the size is measured in the same flag state that SaveMessage and
				// LoadMessage use.
				Boolean bOriMode = Message.GetSubMessageFlag();
				Message.SetSubMessageFlag( true );
				int nLen = Message.GetLength();
				Message.SetSubMessageFlag( bOriMode );
				return nLen;
		  }

		  public static int GetMessageLength(IMessage[] Message)
		  {
				int nLength = 0;

				// Each element is measured with the flag set, so the total matches what
				// SaveMessage writes for the array.
				for( int nLoop=0; nLoop<Message.Length; nLoop++ )
					 nLength += GetMessageLength( Message[nLoop] );
				return nLength;
		  }

		  public static void SaveMessage(BinaryWriter stream, IMessage Message)
		  {
				// The original flag is captured before it is forced true, and the finally block
				// restores it even when Save throws.
				Boolean bOriMode = Message.GetSubMessageFlag();
				Message.SetSubMessageFlag( true );
				try
				{
					 Message.Save( stream );
				}
				finally
				{
					 Message.SetSubMessageFlag( bOriMode );
				}
		  }

		  public static void SaveMessage(BinaryWriter stream, IMessage[] Message)
		  {
				// Messages are written one after another with no count or separator, so the reader
				// must know how many follow.
				for( int nLoop=0; nLoop<Message.Length; nLoop++ )
					 SaveMessage( stream, Message[nLoop] );
		  }

		  public static void LoadMessage(BinaryReader stream, IMessage Message)
		  {
				Boolean bOriMode = Message.GetSubMessageFlag();
				// Mirrors SaveMessage: Load runs with the flag true, and the original flag is
				// restored even on failure.
				Message.SetSubMessageFlag( true );
				try
				{
					 Message.Load( stream );
				}
				finally
				{
					 Message.SetSubMessageFlag( bOriMode );
				}
		  }

		  public static void LoadMessage(BinaryReader stream, IMessage[] Message)
		  {
				// Each element must already be an instance, since Load fills existing objects; a
				// null element throws NullReferenceException at its GetSubMessageFlag call.
				for( int nLoop=0; nLoop<Message.Length; nLoop++ )
					 LoadMessage( stream, Message[nLoop] );
		  }
	 }
}
