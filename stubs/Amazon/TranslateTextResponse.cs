// Stand-in for the AWS SDK's Amazon.Translate.Model.TranslateTextResponse.
namespace Amazon.Translate.Model
{
    public class TranslateTextResponse
    {
        public string TranslatedText { get; set; }
    }
}
