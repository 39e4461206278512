// Stand-in for the GameAnalytics SDK's GameAnalytics class: records the events it is sent; nothing leaves the process.
using System.Collections.Generic;
using GameAnalyticsSDK.Events;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Grows by one entry per event call and is never emptied here.
        /// </summary>
        public static readonly List<GameAnalyticsEvent> SentEvents = new List<GameAnalyticsEvent>();

        public static string CustomId { get; private set; }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            SentEvents.Add(new GameAnalyticsEvent("design", eventName, eventValue));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            SentEvents.Add(new GameAnalyticsEvent("progression", $"{progressionStatus}:{progression01}:{progression02}", null));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            SentEvents.Add(new GameAnalyticsEvent("progression", $"{progressionStatus}:{progression01}:{progression02}", score));
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            SentEvents.Add(new GameAnalyticsEvent("resource", $"{flowType}:{currency}:{itemType}:{itemId}", amount));
        }

        public static void SetCustomId(string customId)
        {
            CustomId = customId;
        }
    }
}
