/*
 * Runs banner, interstitial and rewarded video ads through the Heyzap SDK as a single instance
 * that survives scene loads. Start registers three listener delegates, and the ad-state strings
 * they receive keep shared flags up to date: fullscreenAdDisplaying, incentivisedAdDisplaying and
 * fetchingIncentivisedAd. The public display and banner methods read those flags before showing
 * anything. They also check the suspend flag, which follows the saved no-ads setting, and the
 * DramemexConfigControllerScript values for ad interval and per-type enables. When a rewarded
 * video completes, the listener pays out according to the rewardType stored by the last
 * DisplayVideoAd call and then fetches the next video.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdControllerScript : MonoBehaviour {

	public enum ERewardType {
		Tokens,
		Continue
	};

	/// <summary>
	/// Show and hide messages for the banner are only logged when this is set and the build is a
	/// debug build.
	/// </summary>
	public bool debugOutput;
	/// <summary>
	/// Awake overwrites this inspector value whenever a ConfigCommonScript instance exists.
	/// </summary>
	public int rewardForVideoAd = 20;

	public static AdControllerScript instance {
		get;
		private set;
	}
	public string advertisingId {
		get;
		private set;
	}
	public bool trackingEnabled {
		get;
		private set;
	}

	private bool bannerAdsEnabled;
	private bool suspendAllAdvertising;
	private bool fullscreenAdDisplaying;
	private bool incentivisedAdDisplaying;
	private bool fetchingIncentivisedAd;
	private ERewardType rewardType;
	private Heyzap.HZBannerShowOptions bannerShowOptions = new Heyzap.HZBannerShowOptions();

	void Awake() {
        // A second copy destroys its own game object and returns, so the first instance stays the
        // only one and DontDestroyOnLoad carries it across scenes.
        if (instance != null)
        {
            Destroy (gameObject);
			return;
		}
		instance = this;
		// Stays empty until Start sets it, and on a device until the asynchronous identifier
		// callback fires.
		advertisingId = string.Empty;
		trackingEnabled = false;

		if (ConfigCommonScript.instance != null) {
			rewardForVideoAd = ConfigCommonScript.instance.rewardForVideoAd;
		}

		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {

		if (Application.isEditor) {
			advertisingId = "UnityEditor";
			trackingEnabled = true;
		} else {
			// The callback arrives later, so advertisingId and trackingEnabled keep their Awake
			// values until then.
			Application.RequestAdvertisingIdentifierAsync((string advertisingIdIn, bool trackingEnabledIn, string error) => {
				advertisingId = advertisingIdIn;
				trackingEnabled = trackingEnabledIn;
			});
		}

		Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
		bannerShowOptions.Position = "bottom";
		// Applies the saved no-ads flag. bannerAdsEnabled is still false here, so no banner is
		// shown or hidden by this call.
		SuspendAllAdvertising(SaveDataScript.instance.GetNoAds());

		// Setup interstitial ads
		Heyzap.HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag) {
			if ( adState.Equals("show") )
			{
				fullscreenAdDisplaying = true;
			}
			if ( adState.Equals("hide") )
			{
				fullscreenAdDisplaying = false;
			}
			if ( adState.Equals("click") )
			{
				FlurryControllerScript.instance.LogEvent("ClickedInterstitialAd");
			}
			if ( adState.Equals("failed") )
			{
				fullscreenAdDisplaying = false;
			}
			if ( adState.Equals("available") )
			{

			}
			if ( adState.Equals("fetch_failed") )
			{

			}
			if ( adState.Equals("audio_starting") )
			{
				AudioListener.pause = true;
			}
			if ( adState.Equals("audio_finished") )
			{
				AudioListener.pause = false;
			}
		};
		Heyzap.HZInterstitialAd.SetDisplayListener( interstitialListener );

		// Setup video ads
		Heyzap.HZIncentivizedAd.AdDisplayListener incentivizedListener = delegate(string adState, string adTag) {
			if ( adState.Equals("show") )
			{
				fullscreenAdDisplaying = true;
				incentivisedAdDisplaying = true;
			}
			if ( adState.Equals("hide") )
			{
				fullscreenAdDisplaying = false;
				incentivisedAdDisplaying = false;
			}

			// A finished video pays out and then fetches again. An unfinished one only refetches,
			// so another video is ready either way.
			if ( adState.Equals("incentivized_result_complete")) {
				RewardVideoAd();
				FetchIncentivisedAd();
			}
			if ( adState.Equals("incentivized_result_incomplete") ) {
				FetchIncentivisedAd();
			}
			if ( adState.Equals("click") )
			{
				FlurryControllerScript.instance.LogEvent("ClickedVideoAd");
			}
			if ( adState.Equals("failed") )
			{
				fullscreenAdDisplaying = false;
				incentivisedAdDisplaying = false;
			}
			if ( adState.Equals("available") )
			{
				// Clearing the flag on available or fetch_failed is what lets FetchIncentivisedAd
				// issue a new request.
				fetchingIncentivisedAd = false;
			}
			if ( adState.Equals("fetch_failed") )
			{
				fetchingIncentivisedAd = false;
			}
			if ( adState.Equals("audio_starting") )
			{
				AudioListener.pause = true;
			}
			if ( adState.Equals("audio_finished") )
			{
				AudioListener.pause = false;
			}
		};
		Heyzap.HZIncentivizedAd.SetDisplayListener( incentivizedListener );

		// Setup banner ads
		Heyzap.HZBannerAd.AdDisplayListener bannerListener = delegate(string adState, string adTag) {
			// A banner that finishes loading is hidden again if advertising was suspended or the
			// config disables banners.
			if (adState == "loaded") {
				if (suspendAllAdvertising || !DramemexConfigControllerScript.instance.BannerAdsEnabled ()) {
					Heyzap.HZBannerAd.Hide();
				}
			} else if (adState == "error") {
				// Resetting bannerAdsEnabled after an error means the next EnableBannerAds(true)
				// is not skipped as a repeat.
				bannerAdsEnabled = false;
			} else if (adState == "click") {
				FlurryControllerScript.instance.LogEvent("ClickedBannerAd");
			}
		};
		Heyzap.HZBannerAd.SetDisplayListener( bannerListener );

		// Turn off debug logging
		if ( !Debug.isDebugBuild ) {
			Heyzap.HeyzapAds.HideDebugLogs();
			Heyzap.HeyzapAds.HideThirdPartyDebugLogs();
		}

		// Prefetches a video only under the same interval and video-enable checks that
		// DisplayVideoAd uses.
		if (DramemexConfigControllerScript.instance.AdInterval() != 0 && DramemexConfigControllerScript.instance.VideoAdsEnabled()) {
			FetchIncentivisedAd();
		}
	}

	// Update is called once per frame
	void Update () {

	}

	void RewardVideoAd() {
		// Tokens awards the config VideoReward amount, and Continue resumes the current game.
		FlurryControllerScript.instance.LogEventWithParameters("RewardVideoAd","Type", rewardType.ToString());
		switch (rewardType) {
		case ERewardType.Tokens:
			GameControllerScript.instance.AwardTokens(DramemexConfigControllerScript.instance.VideoReward(), string.Empty, true);
			break;
		case ERewardType.Continue:
			GameControllerScript.instance.ContinueGame();
			break;
		}
	}

	public void EnableBannerAds(bool enable) {
		// Calls that repeat the current value return early, so show or hide is only sent to the
		// SDK on a change.
		if (enable == bannerAdsEnabled) {
			return;
		}
		bannerAdsEnabled = enable;

		// The requested value is stored even when suspension or config blocks the banner, so a
		// later SuspendAllAdvertising(false) can show it.
		if (enable && !suspendAllAdvertising && DramemexConfigControllerScript.instance.BannerAdsEnabled ()) {
			Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
			if ( Debug.isDebugBuild && debugOutput ) {
				Debug.Log("HZBannerAd show");
			}
		} else {
			Heyzap.HZBannerAd.Hide();
			if ( Debug.isDebugBuild && debugOutput ) {
				Debug.Log("HZBannerAd hide");
			}
		}
    }

    public bool DisplayInterstitialAd() {
		// Returns false when ads are suspended, the interval is 0, interstitials are disabled, or
		// any fullscreen ad is up. Otherwise it returns true only if the SDK has an interstitial
		// ready.
		if ( suspendAllAdvertising || DramemexConfigControllerScript.instance.AdInterval() == 0 || !DramemexConfigControllerScript.instance.InterstitialAdsEnabled() || fullscreenAdDisplaying || incentivisedAdDisplaying ) {
			return false;
		}
		if ( Heyzap.HZInterstitialAd.IsAvailable() ) {
			FlurryControllerScript.instance.LogEvent("DisplayInterstitialAd");
			Heyzap.HZInterstitialAd.Show();
			// Setting the flag now, rather than waiting for the show state, makes a second call
			// before the listener fires return false.
			fullscreenAdDisplaying = true;
			return true;
		}
		return false;
    }

    public bool DisplayVideoAd(ERewardType reward) {
		// Unlike the interstitial path, this does not check suspendAllAdvertising.
		if ( DramemexConfigControllerScript.instance.AdInterval() == 0 || !DramemexConfigControllerScript.instance.VideoAdsEnabled() || fullscreenAdDisplaying || incentivisedAdDisplaying ) {
			return false;
		}
		rewardType = reward;
		// In the editor the reward is granted at once without an ad, and the method reports
		// success.
		if (Application.isEditor) {
			RewardVideoAd();
			return true;
		}
		if ( Heyzap.HZIncentivizedAd.IsAvailable() ) {
			FlurryControllerScript.instance.LogEventWithParameters("DisplayVideoAd","Type", rewardType.ToString());
			Heyzap.HZIncentivizedAd.Show();
			fullscreenAdDisplaying = true;
			incentivisedAdDisplaying = true;
			return true;
		}
		return false;
	}

	public bool VideoAdReady(){
		if (DramemexConfigControllerScript.instance.AdInterval () == 0 || !DramemexConfigControllerScript.instance.VideoAdsEnabled ()) {
			return false;
		}
		if (incentivisedAdDisplaying) {
			return false;
		}
		if (Application.isEditor) {
			return true;
		}
		// A miss starts a fetch, so polling this method also retries loading a video.
		bool ready = Heyzap.HZIncentivizedAd.IsAvailable ();
		if (!ready) {
			FetchIncentivisedAd ();
		}
		return ready;
	}

	void FetchIncentivisedAd() {
		// Guards against overlapping Fetch calls. Only the listener's available or fetch_failed
		// state clears the flag.
		if (fetchingIncentivisedAd) {
			return;
		}
		fetchingIncentivisedAd = true;
		Heyzap.HZIncentivizedAd.Fetch();
	}

    public void SuspendAllAdvertising(bool suspend) {
		// Unsuspending is refused while the saved no-ads flag is set; SuspendAllAdvertising(false)
		// then leaves every state unchanged.
		if (!suspend && SaveDataScript.instance.GetNoAds()) {
			return;
		}
		suspendAllAdvertising = suspend;
		if (suspendAllAdvertising) {
			// bannerAdsEnabled is kept while suspended, so resuming can show the same banner
			// again.
			if (bannerAdsEnabled) {
				Heyzap.HZBannerAd.Hide ();
				if (Debug.isDebugBuild && debugOutput) {
					Debug.Log ("HZBannerAd hide");
				}
			}
		} else {
			if (bannerAdsEnabled && DramemexConfigControllerScript.instance.BannerAdsEnabled()) {
				Heyzap.HZBannerAd.ShowWithOptions(bannerShowOptions);
				if (Debug.isDebugBuild && debugOutput) {
					Debug.Log ("HZBannerAd show");
				}
			}
		}
    }

    public bool IsDisplayingFullscreenAd() {
		return fullscreenAdDisplaying;
    }
}
