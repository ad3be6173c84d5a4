// Stand-in for the Heyzap ads SDK (an ad service): plain; fetched ads become available, a shown ad reports
// "show" and, after a couple of seconds of unscaled game time, "hide". No ad is fetched or shown for real.
using System.Collections;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const float AdSeconds = 2.0f;

        internal static bool started;

        public static void Start(string publisherId, int options)
        {
            started = true;
            EngineHost.Print("[ads] start");
            HZInterstitialAd.Fetch();
        }

        public static void HideDebugLogs() { }

        public static void HideThirdPartyDebugLogs() { }

        // For tests: nothing started, fetched or showing, no listeners.
        public static void Reset()
        {
            started = false;
            HZInterstitialAd.Reset();
            HZIncentivizedAd.Reset();
            HZBannerAd.SetDisplayListener(null);
        }

        // Runs the timing of shown ads on a hidden object that survives scene loads.
        internal static void Run(IEnumerator routine)
        {
            if (HeyzapRunner.instance == null)
            {
                GameObject go = new GameObject("HeyzapAds");
                Object.DontDestroyOnLoad(go);
                HeyzapRunner.instance = go.AddComponent<HeyzapRunner>();
            }
            HeyzapRunner.instance.StartCoroutine(routine);
        }
    }

    public class HeyzapRunner : MonoBehaviour
    {
        internal static HeyzapRunner instance;
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_TOP = "top";
        public const string POSITION_BOTTOM = "bottom";

        public string Position = POSITION_BOTTOM;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;

        public static bool showing { get; private set; }

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            showing = true;
            EngineHost.Print("[ads] show banner (" + options.Position + ")");
            listener?.Invoke("loaded", "default");
        }

        public static void Hide()
        {
            if (showing)
            {
                showing = false;
                EngineHost.Print("[ads] hide banner");
            }
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool available;
        static bool showing;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        internal static void Reset()
        {
            listener = null;
            available = showing = false;
        }

        public static void Fetch()
        {
            if (HeyzapAds.started && !available)
            {
                available = true;
                listener?.Invoke("available", "default");
            }
        }

        public static bool IsAvailable()
        {
            return available && !showing;
        }

        public static void Show()
        {
            if (!IsAvailable())
            {
                listener?.Invoke("failed", "default");
                return;
            }
            available = false;
            showing = true;
            EngineHost.Print("[ads] show interstitial");
            listener?.Invoke("show", "default");
            HeyzapAds.Run(Finish());
        }

        static IEnumerator Finish()
        {
            yield return new WaitForSecondsRealtime(HeyzapAds.AdSeconds);
            showing = false;
            EngineHost.Print("[ads] hide interstitial");
            listener?.Invoke("hide", "default");
            Fetch();
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool available;
        static bool showing;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        internal static void Reset()
        {
            listener = null;
            available = showing = false;
        }

        public static void Fetch()
        {
            if (!HeyzapAds.started)
            {
                listener?.Invoke("fetch_failed", "default");
                return;
            }
            available = true;
            listener?.Invoke("available", "default");
        }

        public static bool IsAvailable()
        {
            return available && !showing;
        }

        public static void Show()
        {
            if (!IsAvailable())
            {
                listener?.Invoke("failed", "default");
                return;
            }
            available = false;
            showing = true;
            EngineHost.Print("[ads] show incentivized");
            listener?.Invoke("show", "default");
            HeyzapAds.Run(Finish());
        }

        static IEnumerator Finish()
        {
            yield return new WaitForSecondsRealtime(HeyzapAds.AdSeconds);
            showing = false;
            EngineHost.Print("[ads] incentivized complete");
            listener?.Invoke("incentivized_result_complete", "default");
            EngineHost.Print("[ads] hide incentivized");
            listener?.Invoke("hide", "default");
        }
    }
}
