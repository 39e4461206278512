// Stand-in for GameAnalytics' GAProgressionStatus.
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }
}
