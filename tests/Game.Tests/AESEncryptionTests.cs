/*
 * Round-trips a multi-block UTF-8 string through AESEncryption's two encrypt/decrypt pairs with
 * the class's own key. The AesEncrypt/AesDecrypt pair goes through Base64 text and gives null for
 * zero bytes; the AESEncrypt/AESDecrypt pair works on bytes.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

public class AESEncryptionTests
{
    const string Key = AESEncryption.EncryKey;

    [Fact]
    public void EcbPairGivesTheInputBack()
    {
        var input = Encoding.UTF8.GetBytes("a reply of more than one block, 42");
        var cipher = AESEncryption.AesEncrypt(input, Key, 0, input.Length);
        Assert.Equal("a reply of more than one block, 42", AESEncryption.AesDecrypt(Convert.ToBase64String(cipher), Key));
        Assert.Null(AESEncryption.AesEncrypt(new byte[0], Key, 0, 0));
    }

    [Fact]
    public void CbcPairGivesTheInputBack()
    {
        var input = Encoding.UTF8.GetBytes("a reply of more than one block, 42");
        var plain = AESEncryption.AESDecrypt(AESEncryption.AESEncrypt(input, Key), Key);
        // Only the first input.Length bytes are compared, so the decrypted array may carry
        // trailing padding.
        Assert.Equal(input, plain.Take(input.Length));
    }
}
