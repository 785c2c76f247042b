/*
 * Static AES helpers that build the key from the UTF-8 bytes of a string, which must come to 16,
 * 24 or 32 bytes or setting Key throws. AesDecrypt and AesEncrypt use ECB with PKCS7 padding. The
 * AESEncrypt and AESDecrypt methods use the default CBC mode with the shared zero IV in _zeroIV.
 * The string overload of AESEncrypt pads by its own scheme, so only code that undoes that scheme
 * can read its output; AESDecrypt expects the PKCS7 padding of the byte overload.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System;
using UnityEngine;

public class AESEncryption : MonoBehaviour
{
    public const string EncryKey = "YOUR_AES_KEY_16B";
    /// <summary>  
    /// AES解密  
    /// </summary>  
    /// <param name="str">要解密的字符串</param>  
    /// <param name="key">密钥</param>  
    public static string AesDecrypt(string str, string key)
    {
        // Input must be Base64 of whole 16-byte blocks; bad Base64 throws FormatException and bad
        // padding throws CryptographicException.
        byte[] byte_data = Convert.FromBase64String(str);
        RijndaelManaged rm = new RijndaelManaged
        {
            Key = Encoding.UTF8.GetBytes(key),
            Mode = CipherMode.ECB,
            Padding = PaddingMode.PKCS7
        };
        byte[] result = rm.CreateDecryptor().TransformFinalBlock(byte_data, 0, byte_data.Length);
        return Encoding.UTF8.GetString(result);
    }

    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="toEncryptArray">要转换的byte数组</param>
    /// <param name="key">密钥</param>
    /// <param name="position">开始位置</param>
    /// <param name="size">长度</param>
    public static byte[] AesEncrypt(byte[] toEncryptArray, string key, int position, int size)
    {
        // Null or empty input returns null instead of throwing. Otherwise position and size pick
        // the slice to encrypt, and PKCS7 always adds 1 to 16 bytes, so a size of 20 gives 32
        // bytes.
        if (toEncryptArray == null || toEncryptArray.Length == 0)
        {
            return null;
        }
        RijndaelManaged rm = new RijndaelManaged
        {
            Key = Encoding.UTF8.GetBytes(key),
            Mode = CipherMode.ECB,
            Padding = PaddingMode.PKCS7
        };

        ICryptoTransform cTransform = rm.CreateEncryptor();
        return cTransform.TransformFinalBlock(toEncryptArray, position, size);
    }

    private static byte[] _zeroIV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    public static byte[] AESEncrypt(string plainText, string strKey)
    {
        SymmetricAlgorithm rijndaelCipher = Rijndael.Create();
        rijndaelCipher.Padding = PaddingMode.None;

        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        // Reserves one trailer byte and rounds the total up to a multiple of 16. For 10 bytes,
        // removeByte is 11 and advanceByte is 5, giving 16; for 15 bytes, removeByte is 0 and
        // advanceByte is 0, also giving 16.
        int removeByte = (plainTextBytes.Length + 1) % 16;
        int advanceByte = 0;
        if (removeByte != 0)
        {
            advanceByte = 16 - removeByte;
        }

        byte[] newPlainTextBytes = new byte[plainTextBytes.Length + 1 + advanceByte];
        Buffer.BlockCopy(plainTextBytes, 0, newPlainTextBytes, 0, plainTextBytes.Length);
        // The last byte records how many zero bytes were added, because PaddingMode.None adds no
        // padding of its own.
        newPlainTextBytes[newPlainTextBytes.Length - 1] = Convert.ToByte(advanceByte);

        rijndaelCipher.Key = Encoding.UTF8.GetBytes(strKey);
        rijndaelCipher.IV = _zeroIV;
        MemoryStream ms = new MemoryStream();

        CryptoStream cs = new CryptoStream(ms, rijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(newPlainTextBytes, 0, newPlainTextBytes.Length);
        cs.FlushFinalBlock();

        byte[] cipherBytes = ms.ToArray();
        cs.Close();
        ms.Close();

        return cipherBytes;
    }

    public static byte[] AESEncrypt(byte[] inputByteArray, string strKey)
    {
        SymmetricAlgorithm rijndaelCipher = Rijndael.Create();

        rijndaelCipher.Key = Encoding.UTF8.GetBytes(strKey);
        rijndaelCipher.IV = _zeroIV;
        var ms = new MemoryStream();
        var cs = new CryptoStream(ms, rijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();

        var cipherBytes = ms.ToArray();
        cs.Close();
        ms.Close();
        return cipherBytes;
    }

    public static byte[] AESDecrypt(byte[] cipherText, string strKey)
    {
        SymmetricAlgorithm rijndaelCipher = Rijndael.Create();
        rijndaelCipher.Key = Encoding.UTF8.GetBytes(strKey);
        rijndaelCipher.IV = _zeroIV;
        // The buffer is as long as the ciphertext and is returned whole, so bytes past the
        // plaintext, which is shorter once the padding is removed, stay zero.
        var original = new byte[cipherText.Length];
        Stream memoryStream = new MemoryStream(cipherText);
        Stream cryptoStream = new CryptoStream(memoryStream, rijndaelCipher.CreateDecryptor(), CryptoStreamMode.Read);
        cryptoStream.ReadAtLeast(original, original.Length, false);
        cryptoStream.Close();
        memoryStream.Close();
        return original;
    }
}
