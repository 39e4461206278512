// Stand-in for the web3 SDK's EVM calls: verifies the wallet stand-in's signatures and lists ERC-721 tokens,
// of which an account owns none unless a test gives it one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

public static class EVM
{
    private static readonly Dictionary<string, List<Token>> Owned = new Dictionary<string, List<Token>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Returns the address that signed the message; a signature that does not check out throws.</summary>
    public static Task<string> Verify(string message, string signature)
    {
        if (signature == null || signature.Length != 2 + 64 + 40 || !signature.StartsWith("0x"))
            throw new ArgumentException("Malformed signature.");
        string account = "0x" + signature.Substring(66);
        if (!string.Equals(account, Web3Wallet.Account, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(signature.Substring(2, 64), Web3Wallet.Mac(message), StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("The signature does not match the message.");
        return Task.FromResult(account);
    }

    /// <summary>The account's ERC-721 tokens as a JSON array, of the given contract if one is named, paged by first and skip.</summary>
    public static Task<string> AllErc721(string chain, string network, string account, string contract, int first, int skip)
    {
        IEnumerable<Token> tokens = Owned.TryGetValue(account ?? "", out List<Token> list) ? list : Enumerable.Empty<Token>();
        if (!string.IsNullOrEmpty(contract))
            tokens = tokens.Where(t => string.Equals(t.contract, contract, StringComparison.OrdinalIgnoreCase));
        return Task.FromResult(JsonConvert.SerializeObject(tokens.Skip(skip).Take(first).ToList()));
    }

    /// <summary>For tests only (internal, visible to the test project): gives the account a token of the contract.</summary>
    internal static void GiveTestToken(string account, string contract, string tokenId)
    {
        if (!Owned.TryGetValue(account, out List<Token> list))
            Owned[account] = list = new List<Token>();
        list.Add(new Token { contract = contract, tokenId = tokenId, uri = "", balance = "1" });
    }

    private class Token
    {
        public string contract;
        public string tokenId;
        public string uri;
        public string balance;
    }
}
