/*
 * Holds the game's inspector-set configuration and sets up the persistent services object. On the
 * first Awake it becomes the static instance, survives scene loads, sets the frame rate and
 * logging, and builds the store and social link strings from the app IDs. It then adds the save,
 * Facebook, IAP, ad, Flurry, remote-config, download and background-loading components to its own
 * GameObject, and those components read this instance during their own Awake. When Skillz support
 * is on, it spawns a configured copy of the delegate prefab. Start loads the common scene if no
 * game controller exists yet.
 */
using UnityEngine;

public class ConfigCommonScript : MonoBehaviour
{
    /// <summary>
    /// Any value other than None makes Awake create the Skillz delegate.
    /// </summary>
    public enum ESkillzSupport { None, Exclusive };

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject instead.
    /// </summary>
    public static ConfigCommonScript instance { get; private set; }

    [Header("General")]
    public string iosAppID = string.Empty;
    public string androidBundleID = string.Empty;

    public string facebookAppID = string.Empty;

    [Header("Social")]
    public string iosLeaderboardName = string.Empty;
    public string androidLeaderboardName = string.Empty;
    /// <summary>
    /// Defaults to five entries.
    /// </summary>
    public string[] androidAchievementIds = new string[]{"0", "0", "0", "0", "0"};

    public string preScoreShareText = string.Empty;
    public string postScoreShareText = string.Empty;
    public string iosShareTitle = string.Empty;

    public string facebookInviteLink = string.Empty;

    [Header("Skillz")]
    public int skillzGameID;

    public ESkillzSupport skillzSupport;
    public SkillzSDK.Environment skillzEnvironment;
    public GameObject skillzDelegatePrefab;

    public bool defaultBannerOnFirstPlay = false;

    public Sprite dramemexButtonOverride;

    public Sprite[] backgroundTextures;

    [Header("Lighting")]
    public bool useGameSceneAmbient = false;

    [Header("IAP")]
    [Tooltip("First product should be no ads")]

    public Sprite iapNoAdsImage;
    public string androidIABPublicKey;

    public string[] productIDs;
    public bool[] productConsumable;
    public bool[] productRemoveAds;
    public int[] productAwardTokens;

    [Header("Shop")]

    public Sprite shopButtonImage;

    public string[] names;
    public int[] prices;
    public Sprite[] images;
    public string[] ids;
    public string[] linkedToIAP;
    public string defaultItem;
    public bool tickAllUnlockedItems;
    public bool unlockAllItemsWithNoAds;

    [Header("Rewards")]
    public int rewardForVideoAd = 20;
    public int defaultTokensForContinue = 20;

    [Header("Menus")]

    public Sprite gameLogo;
    public Sprite startButtonImage;

    public Font customFont;
    public Font ingameFont;

    public Font continueFont;

    public Vector3 scorePositionOverride = Vector3.zero;
    public Vector3 bestPositionOverride = Vector3.zero;

    [Header("Music")]
    public AudioClip titleMusic;

    public AudioClip ingameMusic;
    public AudioClip startupMusic;

    public float musicVolume = 1.0f;

    [Header("Seasonal")]
    public bool supportChristmasCountdown;

    [Header("Dramemex Config")]
    public string iosDramemexID = "noads";
    public string androidDramemexID = "noads";
    public string desktopDramemexID = "noads";
    public bool defaultVideoEnabled = true;
    public int defaultAdInterval = 3;
    public bool enableDramemexButton = true;

    [Header("Backgrounds")]
    public bool enableDefaultBackgrounds = true;

    [Header("Flurry")]
    public string iosApplicationKey = string.Empty;
    public string iosApplicationKeyDebug = string.Empty;
    public string androidApplicationKey = string.Empty;
    public string androidApplicationKeyDebug = string.Empty;

    /// <summary>
    /// These link properties stay null until CustomiseStrings runs in the singleton's Awake.
    /// </summary>
    public string iosDramemexGamesLink { get; private set; }
    public string androidDramemexGamesLink { get; private set; }

    public string iosShareLink { get; private set; }
    public string iosRateLink { get; private set; }

    public string androidShareLink { get; private set; }
    public string androidRateLink { get; private set; }

    public string facebookLink { get; private set; }
    public string twitterLink { get; private set; }
    public string twitterAppLink { get; private set; }

    void Awake()
    {
        // A second config object destroys itself and everything on it, so the added service
        // components are never duplicated.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Must be assigned before the AddComponent calls below, because Unity runs each added
        // component's Awake immediately and the Facebook and Flurry controllers read
        // ConfigCommonScript.instance there.
        instance = this;
        // Keeps this object and every component added to it alive across scene changes.
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        // Logging is enabled only in debug builds.
        Debug.logger.logEnabled = Debug.isDebugBuild;

        // Runs before the components are added, so the link properties are already filled when any
        // of their Awake methods runs.
        CustomiseStrings();

        gameObject.AddComponent<SaveDataScript>();
        gameObject.AddComponent<FacebookControllerScript>();
        gameObject.AddComponent<IAPControllerScript>();
        gameObject.AddComponent<AdControllerScript>();
        gameObject.AddComponent<FlurryControllerScript>();
        gameObject.AddComponent<DramemexConfigControllerScript>();
        gameObject.AddComponent<DownloadManagerScript>();
        gameObject.AddComponent<BackgroundLoadManagerScript>();

        if (skillzSupport != ESkillzSupport.None)
        {
            // The prefab is forced inactive so that the copy is created inactive and its
            // components do not initialise before GameID and SkillzEnvironment are set;
            // SetActive(true) at the end then starts them with those values.
            if (skillzDelegatePrefab.activeSelf)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Error skillzDelegatePrefab is enabled");

                skillzDelegatePrefab.SetActive(false);
            }

            GameObject go = Instantiate(skillzDelegatePrefab);
            go.name = "SkillzDelegate";
            SkillzSDK.SkillzDelegateInit skillzDelegate = go.GetComponent<SkillzSDK.SkillzDelegateInit>();
            skillzDelegate.GameID = skillzGameID;
            skillzDelegate.SkillzEnvironment = skillzEnvironment;
            go.SetActive(true);
        }
    }

    void CustomiseStrings()
    {
        // Each store link appends the configured ID to a fixed prefix, so an empty ID leaves just
        // the prefix.
        iosShareLink = "https://itunes.apple.com/app/id" + iosAppID;
        iosRateLink = "itms-apps://itunes.apple.com/app/id" + iosAppID;
        iosDramemexGamesLink = "itms-apps://itunes.com/apps/gamestudio";

        androidDramemexGamesLink = "market://search?q=pub:Game Studio Ltd";
        androidShareLink = "https://play.google.com/store/apps/details?id=" + androidBundleID;
        androidRateLink = "market://details?id=" + androidBundleID;

        facebookLink = "https://www.facebook.com/gamestudio";

        twitterLink = "https://www.twitter.com/gamestudio";
        twitterAppLink = "twitter:///user?screen_name=gamestudio";
    }

    void Start()
    {
        if (GameControllerScript.instance == null)
        {
            // Uses the default single-scene load mode, which replaces the loaded scenes; this
            // object survives because of DontDestroyOnLoad.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("CommonScene");
        }
    }

    void Update()
    {
    }
}
