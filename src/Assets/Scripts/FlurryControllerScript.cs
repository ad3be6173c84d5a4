/*
 * Singleton wrapper over the Prime31 Flurry plugin that starts an analytics session in Awake and
 * forwards events to it. Keys are copied from the config singleton when it exists; otherwise the
 * inspector values are kept.
 */
using UnityEngine;

using System.Collections.Generic;

using Prime31;

public class FlurryControllerScript : MonoBehaviour
{
    public static FlurryControllerScript instance { get; private set; }

    public string iosApplicationKey = string.Empty;
    public string iosApplicationKeyDebug = string.Empty;
    public string androidApplicationKey = string.Empty;
    public string androidApplicationKeyDebug = string.Empty;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);

        if (ConfigCommonScript.instance != null)
        {
            iosApplicationKey = ConfigCommonScript.instance.iosApplicationKey;
            iosApplicationKeyDebug = ConfigCommonScript.instance.iosApplicationKeyDebug;
            androidApplicationKey = ConfigCommonScript.instance.androidApplicationKey;
            androidApplicationKeyDebug = ConfigCommonScript.instance.androidApplicationKeyDebug;
        }

        // Debug builds start the session with the debug Android key, release builds with the
        // release Android key.
        if (Debug.isDebugBuild)
        {
            FlurryAnalytics.startSession(androidApplicationKeyDebug);
        }
        else
        {
            FlurryAnalytics.startSession(androidApplicationKey);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void LogEvent(string eventName)
    {
        FlurryAnalytics.logEvent(eventName);
    }

    public void LogEventWithParameters(string eventName, string key, string value)
    {
        // Builds a one-entry dictionary; Dictionary.Add throws if key is null.
        Dictionary<string, string> logDict = new Dictionary<string, string>();
        logDict.Add(key, value);

        FlurryAnalytics.logEvent(eventName, logDict);
    }
}
