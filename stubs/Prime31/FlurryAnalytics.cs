// Stand-in for Prime31's Flurry Analytics plugin (an analytics service): events are printed, nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey)
        {
            EngineHost.Print("[flurry] startSession");
        }

        public static void logEvent(string eventName, bool isTimed = false)
        {
            EngineHost.Print("[flurry] " + eventName);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
        {
            EngineHost.Print("[flurry] " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
