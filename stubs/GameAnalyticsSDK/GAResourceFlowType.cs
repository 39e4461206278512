// Stand-in for GameAnalytics' GAResourceFlowType: whether a resource event gains (Source) or spends (Sink).
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source,
        Sink
    }
}
