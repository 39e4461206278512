using System;
using System.Text;
using UnityEngine;
using Aes = System.Security.Cryptography.Aes;
using SHA256 = System.Security.Cryptography.SHA256;

/// <summary>
/// Encrypts short strings kept in PlayerPrefs (the wallet account) with a key bound to this
/// device, so a copied prefs file is of no use elsewhere.
/// </summary>
public static class Cryptography
{
    private static byte[] Key => SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

    /// <summary>
    /// Base64 of a fresh IV followed by the AES cipher text.
    /// </summary>
    public static string Encrypt(string s)
    {
        using Aes aes = Aes.Create();
        aes.Key = Key;
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(s), aes.IV);
        byte[] result = new byte[aes.IV.Length + cipher.Length];
        aes.IV.CopyTo(result, 0);
        cipher.CopyTo(result, aes.IV.Length);
        return Convert.ToBase64String(result);
    }

    /// <summary>
    /// Nothing stored decrypts to an empty string.
    /// </summary>
    public static string Decrypt(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }

        byte[] data = Convert.FromBase64String(s);
        using Aes aes = Aes.Create();
        aes.Key = Key;
        byte[] iv = data[..16];
        return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], iv));
    }
}
