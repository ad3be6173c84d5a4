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
        public const string POSITION_BOTTOM = "bottom";

        public string Position = POSITION_BOTTOM;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;

        static bool showing;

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

        static readonly FullscreenAd ad = new FullscreenAd("interstitial", null);

        public static void SetDisplayListener(AdDisplayListener displayListener) { ad.listener = (state, tag) => displayListener(state, tag); }
        internal static void Reset() { ad.Reset(); }
        // interstitials are fetched again by themselves once hidden
        public static void Fetch() { if (HeyzapAds.started && !ad.available) ad.Fetch(); }
        public static bool IsAvailable() { return ad.IsAvailable(); }
        public static void Show() { ad.Show(Fetch); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly FullscreenAd ad = new FullscreenAd("incentivized", "incentivized_result_complete");

        public static void SetDisplayListener(AdDisplayListener displayListener) { ad.listener = (state, tag) => displayListener(state, tag); }
        internal static void Reset() { ad.Reset(); }
        public static void Fetch()
        {
            if (HeyzapAds.started) ad.Fetch();
            else ad.Report("fetch_failed");
        }
        public static bool IsAvailable() { return ad.IsAvailable(); }
        public static void Show() { ad.Show(null); }
    }

    // One kind of fullscreen ad: available once fetched; shown for AdSeconds of unscaled time, then hidden.
    class FullscreenAd
    {
        readonly string name;
        readonly string result;
        internal System.Action<string, string> listener;
        internal bool available;
        bool showing;

        internal FullscreenAd(string name, string result)
        {
            this.name = name;
            this.result = result;
        }

        internal void Report(string state) { if (listener != null) listener(state, "default"); }
        internal void Reset() { listener = null; available = showing = false; }
        internal bool IsAvailable() { return available && !showing; }

        internal void Fetch()
        {
            available = true;
            Report("available");
        }

        internal void Show(System.Action afterHide)
        {
            if (!IsAvailable())
            {
                Report("failed");
                return;
            }
            available = false;
            showing = true;
            EngineHost.Print("[ads] show " + name);
            Report("show");
            HeyzapAds.Run(Finish(afterHide));
        }

        IEnumerator Finish(System.Action afterHide)
        {
            yield return new WaitForSecondsRealtime(HeyzapAds.AdSeconds);
            showing = false;
            if (result != null)
            {
                EngineHost.Print("[ads] " + name + " complete");
                Report(result);
            }
            EngineHost.Print("[ads] hide " + name);
            Report("hide");
            if (afterHide != null) afterHide();
        }
    }
}
