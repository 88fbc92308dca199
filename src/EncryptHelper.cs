/*
 * Provides DES encryption and decryption, MD5 and HMAC-MD5 hashing, and conversions between
 * strings and bytes. DesEncrypt and DesDecrypt form one pair. Each reads the key as ASCII bytes
 * and uses those bytes as both key and IV. Plaintext is UTF-16 encoded and the ciphertext travels
 * as Base64, so text from DesEncrypt round-trips through DesDecrypt when the same key is used.
 * EncryptStringToBytes and DecryptStringFromBytes form a second pair. They take an explicit key
 * and IV, use CBC with PKCS7, and let StreamWriter and StreamReader encode the text (UTF-8 by
 * default), so their output cannot be read by the first pair. The Convert helpers are the shared
 * encoding step for both pairs.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class EncryptHelper
{
    public EncryptHelper()
    {

    }

    /// <summary>
    /// 加密
    /// </summary>
    public static string DesEncrypt(string str, string key)
    {
        //将密钥字符串转换为字节数组
        var keyByte = ConvertStringToByteArrayA(key);
        //将要编码的字符串转换为字节数组
        var strByte = ConvertStringToByteArray(str);
        //使用DES算法
        var dsp = new DESCryptoServiceProvider();
        // DES needs an 8-byte key and IV, so the key string must be 8 ASCII characters; any other
        // length makes these setters throw.
        dsp.Key = keyByte;
        dsp.IV = keyByte;
        var desencrypt = dsp.CreateEncryptor();
        var outputStream = new System.IO.MemoryStream();
        var encryStream = new CryptoStream(outputStream, desencrypt, CryptoStreamMode.Write);
        encryStream.Write(strByte, 0, strByte.Length);
        // FlushFinalBlock pads and writes the last block; without it the output would lack that
        // block. For example, "ab" is 4 UTF-16 bytes, padded to one 8-byte block, which becomes 12
        // Base64 characters.
        encryStream.FlushFinalBlock();
        //将加密后的数据转换成字符串输出
        var outByte = outputStream.ToArray();
        // The result is Base64, which DesDecrypt decodes through ConvertStringToByteArrayB.
        return ConvertByteArrayToStringB(outByte,outByte.Length);
    }

    /// <summary>
    /// 解密
    /// </summary>
    public string DesDecrypt(string str ,string key)
    {
        //将密钥字符串转换为字节数组
        var keyByte = ConvertStringToByteArrayA(key);
        //将要解码的字符串转换为字节数组
        var strByte = ConvertStringToByteArrayB(str);
        //使用DES算法
        var dsp = new DESCryptoServiceProvider();
        // DesDecrypt is an instance method, unlike the static DesEncrypt, so callers need an
        // EncryptHelper object. Invalid Base64 input has already thrown a FormatException before
        // this point.
        dsp.Key = keyByte;
        dsp.IV = keyByte;
        var desencrypt = dsp.CreateDecryptor();
        var outputStream = new System.IO.MemoryStream();
        var encryStream = new CryptoStream(outputStream, desencrypt, CryptoStreamMode.Write);
        encryStream.Write(strByte, 0, strByte.Length);
        // A wrong key or damaged ciphertext usually fails the padding check here, and any such
        // exception turns into the fixed message below.
        try
        { encryStream.FlushFinalBlock(); }
        catch 
        {
            return "Decrytion Failed";
        }
        //将解密后的数据转换成字符串输出
        var outByte = outputStream.ToArray();
        // The bytes are decoded as UTF-16, mirroring ConvertStringToByteArray in DesEncrypt.
        return ConvertByteArrayToString(outByte);
    }


    /// <summary>
    /// 计算MD5
    /// </summary>
    public static string GetHashStringFromHmacMD5(byte[] bufferToEncrypt, byte[] keyByteToEncrypt)
    {
        // The 16-byte HMAC is read as UTF-16 text rather than hex, which gives an 8-character
        // string.
        var hmacMD5 = new System.Security.Cryptography.HMACMD5(keyByteToEncrypt);
        return ConvertByteArrayToString(hmacMD5.ComputeHash(bufferToEncrypt));
    }







    /// <summary>
    /// An empty plaintext, key or IV is rejected in the same way as null, with
    /// ArgumentNullException.
    /// </summary>
    public static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
    {
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException("plainText");
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("IV");
        byte[] outputbytes;
        using (var encryptProvider = new System.Security.Cryptography.DESCryptoServiceProvider())
        {
            encryptProvider.Mode = System.Security.Cryptography.CipherMode.CBC;
            encryptProvider.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            encryptProvider.Key = Key;
            encryptProvider.IV = IV;
            var encryptTransform = encryptProvider.CreateEncryptor(encryptProvider.Key, encryptProvider.IV);
            using (var msEncrypt = new System.IO.MemoryStream())
            {
                using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptTransform, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    // Disposing the writer flushes it and closes the CryptoStream, which writes
                    // the final padded block. That is why the bytes are read only after this
                    // block, and MemoryStream.ToArray still works on the closed stream.
                    using (var srEncrypt = new System.IO.StreamWriter(csEncrypt))
                    {
                        srEncrypt.Write(plainText);
                    }
                    outputbytes = msEncrypt.ToArray();

                }

            }
        }
        return outputbytes;


    }

    public static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        if (cipherText == null || cipherText.Length <= 0)
            throw new ArgumentNullException("cipherText");
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("IV");
        string plaintext = null;
        using (var decryptProvider = new System.Security.Cryptography.DESCryptoServiceProvider())
        {
            decryptProvider.Mode = System.Security.Cryptography.CipherMode.CBC;
            decryptProvider.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            decryptProvider.Key = Key;
            decryptProvider.IV = IV;
            var decryTransform = decryptProvider.CreateDecryptor(decryptProvider.Key, decryptProvider.IV);
            // A wrong key or bad padding throws CryptographicException out of ReadToEnd; unlike
            // DesDecrypt, nothing here catches it.
            using (var msDecrypt = new System.IO.MemoryStream(cipherText))
            {
                using (var csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryTransform, System.Security.Cryptography.CryptoStreamMode.Read))
                {
                    using (var srDecrypy = new System.IO.StreamReader(csDecrypt))
                    {
                        plaintext = srDecrypy.ReadToEnd();
                    }
                }
            }
        }
        return plaintext;
    }



    public static string GetMD5HashFromFile(string filePath)
    {
        var file = new System.IO.FileInfo(filePath);
        // A missing file returns null instead of throwing.
        if (!file.Exists)
        {
            return null;
        }
        var fileString = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
        System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
        var hash = md5.ComputeHash(fileString);
        fileString.Close();
        var stb = new System.Text.StringBuilder();
        // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32 characters; for
        // example, byte 10 becomes "0a".
        for (int i = 0; i < hash.Length; i++)
        {
            stb.Append(hash[i].ToString("x2"));
        }
        return stb.ToString();
    }

    /// <summary>
    /// Callers may pass a StringBuilder to reuse across calls. Its old contents are cleared before
    /// the hash is written, and the same text is returned as a new string.
    /// </summary>
    public static string GetMD5HashFromByteArray(byte[] byteArray, StringBuilder buffer = null)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        
        var hash = md5.ComputeHash(byteArray, 0, byteArray.Length);

        if (buffer == null)
            buffer = new System.Text.StringBuilder(64);

        buffer.Length = 0;
        for (var i = 0; i < hash.Length; i++)
        {
            buffer.Append(hash[i].ToString("x2"));
        }
        return buffer.ToString();

    }

    /// <summary>
    /// Only the first length bytes are hashed, and the raw 16-byte hash is returned; a length
    /// larger than the array throws.
    /// </summary>
    public static byte[] GetMD5HashFromByteArrayA(byte[] byteArray, int length)
    {
        MD5 md5 = new MD5CryptoServiceProvider();

        return md5.ComputeHash(byteArray, 0, length); 
    }
    /// <summary>
    /// UTF-16 little-endian without a byte order mark, so each character of ordinary text becomes 2
    /// bytes.
    /// </summary>
    public static byte[] ConvertStringToByteArray(string s)
    {
        UnicodeEncoding encoding = new UnicodeEncoding();
        return encoding.GetBytes(s);
    }

    public static string ConvertByteArrayToString(byte[] b)
    {
        UnicodeEncoding encoding = new UnicodeEncoding();
        return encoding.GetString(b, 0, b.Length);
    }

    /// <summary>
    /// ASCII encoding turns each character outside ASCII into '?'.
    /// </summary>
    public static byte[] ConvertStringToByteArrayA(string s)
    {
        var ascll = new System.Text.ASCIIEncoding();
        return ascll.GetBytes(s);
    }

    public static string ConvertByteArrayToStringA(byte[] b)
    {
        var ascll = new System.Text.ASCIIEncoding();
        return ascll.GetString(b, 0, b.Length);
    }


    public static byte[] ConvertStringToByteArrayB(string s)
    {
        return Convert.FromBase64String(s);
    }
    public static string ConvertByteArrayToStringB(byte[] b, int length)
    {
        return Convert.ToBase64String(b, 0, length);
    }

    /// <summary>
    /// Gives Base64 of the UTF-16 bytes, so "A" (bytes 0x41, 0x00) becomes "QQA=".
    /// </summary>
    public static string ConvertStringToBase64String(string targetString)
    {
        var bytes = ConvertStringToByteArray(targetString);
        return Convert.ToBase64String(bytes);
    }
}
