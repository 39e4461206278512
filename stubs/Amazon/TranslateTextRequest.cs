// Stand-in for the AWS SDK's Amazon.Translate.Model.TranslateTextRequest.
namespace Amazon.Translate.Model
{
    public class TranslateTextRequest
    {
        public string Text { get; set; }
        public string SourceLanguageCode { get; set; }
        public string TargetLanguageCode { get; set; }
    }
}
