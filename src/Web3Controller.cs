/*
 * Handles wallet sign-in and NFT-based access. SignIn reuses a stored encrypted account, or else
 * has the wallet sign a short-lived timestamp and verifies it into an account, which is then
 * encrypted and stored. OnAccountSuccess raises signedIn and fetches the account's ERC-721 tokens,
 * and AccessAllowed becomes true only if one belongs to the configured contract. Events announce
 * each request, sign-in, the NFT result and errors, while IsAwaitingResponse tracks pending
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;
using System.Security.Cryptography;

public static class Web3Controller
{
    private const string AccountKey = "web3_account";

    public static event Action<string> invokedRequest;
    public static event Action<string> signedIn;
    public static event Action<bool> receivedNFTs;
    public static event Action signInErrorEncountered;

    /// <summary>
    /// Set when a request starts and cleared on its response or in HandleError.
    /// </summary>
    public static bool IsAwaitingResponse { get; private set; } = false;
    public static bool AccessAllowed { get; private set; } = false;

    public static async void SignIn()
    {
        if (PlayerPrefs.HasKey("web3_account"))
        {
            await OnAccountSuccess(Account);
            return;
        }

        AccessAllowed = false;
        IsAwaitingResponse = true;
        invokedRequest?.Invoke("sign_in");

        // Unix seconds; the signed message is this time plus 60, so verification must finish
        // within a minute.
        int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        int expirationTime = timestamp + 60;
        string message = expirationTime.ToString();
        string signature = string.Empty;

        try
        {
            signature = await Web3Wallet.Sign(message);
            string account = await EVM.Verify(message, signature);

            try
            {
                IsAwaitingResponse = false;
                timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;

                // Needs a 42-character address (0x plus 40 hex) checked before expiry; e.g.
                // expiration 1060 and a check at 1050 passes, a check at 1061 does not.
                if (account.Length == 42 && expirationTime >= timestamp)
                {
                    // Stored encrypted, so later SignIn calls take the early path through Account
                    // without the wallet.
                    PlayerPrefs.SetString("web3_account", Cryptography.Encrypt(account));
                    await OnAccountSuccess(account);
                }
            }
            catch
            {
                HandleError("Account error: " + account);
            }
        }
        catch
        {
            // Catches failures in signing or verification; the signature is still empty if signing
            // itself failed.
            HandleError("Signature error: " + signature);
        }
    }

    public static void SignOut()
    {
        if (!PlayerPrefs.HasKey("web3_account"))
        {
            return;
        }

        PlayerPrefs.DeleteKey("web3_account");
        // Save writes the removal to disk right away.
        PlayerPrefs.Save();

        AccessAllowed = false;
    }

    public static async Task OnAccountSuccess(string account)
    {
        signedIn?.Invoke(account);
        // Control returns to the caller before the NFT request starts.
        await Task.Yield();
        await GetNFTs(account);
    }

    public static async Task GetNFTs(string account)
    {
        IsAwaitingResponse = true;
        invokedRequest?.Invoke("get_nfts");

        string network = "";
        // Only the first 500 tokens, from offset 0, are fetched and checked.
        int limit = 500;
        int offset = 0;
        string response = await EVM.AllErc721(Chain, Network, account, network, limit, offset);

        try
        {
            IsAwaitingResponse = false;
            OnReceivedNFTs(response);
        }
        catch
        {
            HandleError("NFTs error: " + response);
        }
    }

    private static void OnReceivedNFTs(string response)
    {
        try
        {
            List<NFT> nfts = JsonConvert.DeserializeObject<List<NFT>>(response);
            // Contracts are compared case-insensitively, because addresses can appear in
            // mixed-case checksum form.
            bool found = nfts.Find(i => i.contract.Equals(NFTContract, StringComparison.OrdinalIgnoreCase)) != null;
            // The event fires before AccessAllowed changes, so handlers reading AccessAllowed
            // still see the old value.
            receivedNFTs?.Invoke(found);
            AccessAllowed = found;
        }
        catch
        {
            // A null deserialized list or unparsable JSON lands here.
            HandleError("Error: " + response);
        }
    }

    private static void HandleError(string error)
    {
        Debug.LogError(error);
        IsAwaitingResponse = false;
        signInErrorEncountered?.Invoke();
    }

    private class NFT
    {
        public string contract;
        public string tokenId;
        public string uri;
        public string balance;
    }

    /// <summary>
    /// Decrypts the stored account; SignIn checks that the key exists before reading it.
    /// </summary>
    public static string Account
    {
        get
        {
            return Cryptography.Decrypt(PlayerPrefs.GetString("web3_account"));
        }
    }

    /// <summary>
    /// Contract, chain and network each switch between production and test values.
    /// </summary>
    private static string NFTContract
    {
        get
        {
            return GameManager.IsProductionEnvironment ? "0xd2df37a48162eeb6520e0be975d7693fd72d5316" : "0xCE5936cd45E2d95984a5fB85C066D1449b5d6684";
        }
    }

    private static string Chain
    {
        get
        {
            return GameManager.IsProductionEnvironment ? "ethereum" : "binance";
        }
    }

    private static string Network
    {
        get
        {
            return GameManager.IsProductionEnvironment ? "mainnet" : "testnet";
        }
    }
}
