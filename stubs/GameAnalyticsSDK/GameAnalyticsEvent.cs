// Stand-in for an event sent to GameAnalytics: what the GameAnalytics stand-in records.
namespace GameAnalyticsSDK.Events
{
    public sealed class GameAnalyticsEvent
    {
        public GameAnalyticsEvent(string category, string eventId, float? value)
        {
            Category = category;
            EventId = eventId;
            Value = value;
        }

        /// <summary>"design", "progression" or "resource".</summary>
        public string Category { get; }

        /// <summary>The design event's name, or the progression's or resource's parts joined by ':'.</summary>
        public string EventId { get; }

        /// <summary>The design value, progression score or resource amount, when one was sent.</summary>
        public float? Value { get; }
    }
}
