// Stand-in for the Taptic plugin's TapticManager: records each haptic impact; no device is driven.
using System.Collections.Generic;

namespace TapticPlugin
{
    public static class TapticManager
    {
        public static readonly List<ImpactFeedback> Impacts = new List<ImpactFeedback>();

        public static void Impact(ImpactFeedback feedback)
        {
            Impacts.Add(feedback);
        }
    }
}
