/*
 * Encrypts text to Base64 and decrypts it back with one shared static Rijndael instance. The key
 * and IV are rebuilt from fixed text before every call, so output from Encrypt can be read by
 * Decrypt.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES 加密类
/// </summary>
public class Aes256
{
    private static SymmetricAlgorithm service = new RijndaelManaged();
    private static string keyText = "AES_KEY_PLACEHOLDER";
    /// <summary>
    /// Calls GenerateKey only to learn the current key length (32 bytes at the default 256-bit
    /// size). It then cuts or space-pads the fixed text to that many characters and ASCII-encodes
    /// it.
    /// </summary>
    private static byte[] GetKey()
    {
        string aTempA = keyText;
        service.GenerateKey();
        var keyArr = service.Key;
        var maxNum = keyArr.Length;
        if (aTempA.Length > maxNum)
        {
            aTempA = aTempA.Substring(0, maxNum);
        }
        else if (aTempA.Length < maxNum)
        {
            aTempA = aTempA.PadRight(maxNum, ' ');
        }
        return Encoding.ASCII.GetBytes(aTempA);
    }
    /// <summary>
    /// Same sizing as GetKey, but against the IV length, which is 16 bytes for the default 128-bit
    /// block.
    /// </summary>
    private static byte[] GetIV()
    { 
        string aTempB = "AES_IV_PLACEHOLDER";
        service.GenerateIV();
        var keyIv = service.IV;
        var maxNum = keyIv.Length;
        if (aTempB.Length > maxNum)
        {
            aTempB = aTempB.Substring(0, maxNum);
        }
        else if (aTempB.Length < maxNum)
        {
            aTempB = aTempB.PadRight(maxNum, ' ');
        }
        return Encoding.ASCII.GetBytes(aTempB);
    }

    public static string Encrypt(string Source)
    {
        var source = Encoding.UTF8.GetBytes(Source);
        var ms = new MemoryStream();
        service.Key = GetKey();
        service.IV = GetIV();
        var transform = service.CreateEncryptor();
        var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
        cs.Write(source, 0, source.Length);
        // FlushFinalBlock writes the padded last block before the bytes are read.
        // MemoryStream.ToArray still works after Close.
        cs.FlushFinalBlock();
        ms.Close();
        var bb = ms.ToArray();
        return System.Convert.ToBase64String(bb);
    }

    public static string Decrypt(string Source)
    {
        var bytes = System.Convert.FromBase64String(Source);
        var ms = new MemoryStream(bytes, 0, bytes.Length);
        service.Key = GetKey();
        service.IV = GetIV();
        var transform = service.CreateDecryptor();
        var cs = new CryptoStream(ms, transform, CryptoStreamMode.Read);
        // StreamReader decodes UTF-8 by default, which matches the encoding used in Encrypt.
        var sr = new StreamReader(cs);
        return sr.ReadToEnd();
    }
}
