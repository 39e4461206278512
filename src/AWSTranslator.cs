/*
 * Translates text through Amazon Translate using one client that is created lazily and shared by
 * all calls. Both Translate overloads build a TranslateTextRequest and send it through the Client
 * property. That property creates the client on its first read unless one was already assigned
 * through its setter.
 */
using System.Threading.Tasks;
using Amazon;
using Amazon.Translate;
using Amazon.Translate.Model;
using UnityEngine;

public class AWSTranslator
{
    private const string AccessKeyId = "AWS_ACCESS_KEY_ID_PLACEHOLDER";
    private const string SecretKey ="AWS_SECRET_KEY_PLACEHOLDER";
    
    private static AmazonTranslateClient _client;
    public static async Task<string> Translate(string text, string targetLanguage)
    {
        // Passes "auto" as the source code so the service detects the source language itself.
        return await Translate(text, "auto", targetLanguage);
    }
    
    public static async Task<string> Translate(string text, string sourceLanguage, string targetLanguage)
    {
        var request = new TranslateTextRequest {
            Text = text,
            SourceLanguageCode = sourceLanguage,
            TargetLanguageCode = ISOOverride(targetLanguage)
        };
        
        var response = await Client.TranslateTextAsync(request);
        return response.TranslatedText;
    }
    
    public static AmazonTranslateClient Client {
        get
        {
            if(_client == null)
            {
                // Built for the US East 1 region from the two key constants, and every later read
                // returns this same instance.
                _client = new AmazonTranslateClient(AccessKeyId, SecretKey, RegionEndpoint.USEast1);
            }
            return _client;
        }
        set => _client = value;
    }
    
    private static string ISOOverride (string iso)
    {
        // Maps "zh-Hans" to "zh" and passes every other code through unchanged, so "fr" stays
        // "fr".
        return iso == "zh-Hans" ? "zh" : iso;
    }
}
