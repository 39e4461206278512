// Stand-in for the web3 SDK's Web3Wallet: a wallet with one account that signs messages with an HMAC under its own key.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public static class Web3Wallet
{
    // A fresh key each run; the account's address is taken from the key's hash.
    private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

    internal static readonly string Account = "0x" + Convert.ToHexString(SHA256.HashData(Key), 0, 20).ToLowerInvariant();

    /// <summary>The signature is "0x", the message's HMAC-SHA256 and the signer's address (40 hex digits).</summary>
    public static Task<string> Sign(string message)
    {
        return Task.FromResult("0x" + Mac(message) + Account.Substring(2));
    }

    internal static string Mac(string message)
    {
        return Convert.ToHexString(HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(message))).ToLowerInvariant();
    }
}
