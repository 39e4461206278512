// Stand-in for the AWS SDK's Amazon.Translate.AmazonTranslateClient: "translates" by returning the text unchanged; no service is called.
using System.Threading.Tasks;
using Amazon.Translate.Model;

namespace Amazon.Translate
{
    public class AmazonTranslateClient
    {
        public AmazonTranslateClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
        }

        public Task<TranslateTextResponse> TranslateTextAsync(TranslateTextRequest request)
        {
            return Task.FromResult(new TranslateTextResponse { TranslatedText = request.Text });
        }
    }
}
