// Builds Unity's scene "ConfigScene" (build index 0) in code: the ConfigCommonScript object with the game's whole
// configuration (its Awake adds the service components); and the store console's product catalogue.
using UnityEngine;

public static class ConfigScene
{
    /// <summary>
    /// The order fixes the indices of the parallel product arrays in Build. RegisterStoreProducts
    /// registers the same three IDs.
    /// </summary>
    public static readonly string[] ProductIDs = { "noads", "tokens500", "outfitpack" };

    // The store console: the products on sale, as Google Play holds them (not part of the scene).
    public static void RegisterStoreProducts()
    {
        // Each ID matches ProductIDs. The third product's display name matches the ninth shop
        // outfit, "Gold Kit".
        Prime31.GoogleIAB.RegisterProduct("noads", "Remove Ads", "$1.99");
        Prime31.GoogleIAB.RegisterProduct("tokens500", "500 Tokens", "$0.99");
        Prime31.GoogleIAB.RegisterProduct("outfitpack", "Gold Kit", "$2.99");
    }

    public static void Build(bool skillzExclusive)
    {
        GameObject go = new GameObject("ConfigCommon");
        // AddComponent runs ConfigCommonScript's Awake at once, before any field below is set. The
        // values assigned here are in place by the time any Start runs.
        ConfigCommonScript config = go.AddComponent<ConfigCommonScript>();

        // General
        config.iosAppID = "1098765432";
        config.androidBundleID = "com.gamestudio.runner";
        config.facebookAppID = string.Empty;

        // Social
        config.iosLeaderboardName = "com.gamestudio.runner.best";
        config.androidLeaderboardName = "CgkIrunner0001EAIQAQ";
        config.androidAchievementIds = new string[] { "CgkIrunner0001EAIQAg", "CgkIrunner0001EAIQAw", "CgkIrunner0001EAIQBA", "CgkIrunner0001EAIQBQ", "CgkIrunner0001EAIQBg" };
        config.preScoreShareText = "I just ran ";
        config.postScoreShareText = "m in Runner! Can you beat me?";
        config.iosShareTitle = "Runner";
        config.facebookInviteLink = "https://fb.me/gamestudiorunner";

        // Skillz
        config.skillzGameID = 4321;
        // With skillzExclusive true, support is Exclusive. Otherwise it is None, while the game
        // ID, environment and delegate prefab are set either way.
        config.skillzSupport = skillzExclusive ? ConfigCommonScript.ESkillzSupport.Exclusive : ConfigCommonScript.ESkillzSupport.None;
        config.skillzEnvironment = SkillzSDK.Environment.Sandbox;
        config.skillzDelegatePrefab = EngineHost.CreatePrefab("SkillzDelegate", prefab =>
        {
            prefab.AddComponent<SkillzSDK.SkillzDelegateInit>();
            prefab.AddComponent<SkillzDelegateBaseScript>();
            prefab.AddComponent<SkillzDelegateStandardScript>();
            // Left inactive, so the components' Awake does not run on the template itself.
            prefab.SetActive(false);
        });
        config.defaultBannerOnFirstPlay = false;

        config.dramemexButtonOverride = null;
        config.backgroundTextures = Scenes.BlankSprites("Background", 2);
        config.useGameSceneAmbient = false;

        // IAP: the first product removes the ads
        config.iapNoAdsImage = Scenes.BlankSprite("NoAds");
        config.androidIABPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAgamestudiorunnerpublickeyIDAQAB";
        // Cloned, so writes to config.productIDs leave the static ProductIDs untouched.
        config.productIDs = (string[])ProductIDs.Clone();
        // These arrays are read by the same index as productIDs. For example, index 1,
        // "tokens500", is consumable, removes no ads and awards 500 tokens. Index 0, "noads", is
        // not consumable and removes ads.
        config.productConsumable = new bool[] { false, true, false };
        config.productRemoveAds = new bool[] { true, false, false };
        config.productAwardTokens = new int[] { 0, 500, 0 };

        // Shop: nine outfits, the first free (the default), the last sold in the store
        config.shopButtonImage = Scenes.BlankSprite("ShopButton");
        // names, prices, images, ids and linkedToIAP are parallel arrays of nine. Index 0,
        // "Classic", costs 0.
        config.names = new string[] { "Classic", "Blue Vest", "Red Vest", "Green Vest", "Stripes", "Stars", "Tiger", "Neon", "Gold Kit" };
        config.prices = new int[] { 0, 50, 100, 150, 200, 250, 300, 350, 400 };
        config.images = Scenes.BlankSprites("Outfit", 9);
        config.ids = new string[9];
        config.linkedToIAP = new string[9];
        for (int i = 0; i < 9; i++)
        {
            // Uses i + 1, so the ids run from "shopitem1" to "shopitem9". An empty string means
            // the item has no store link.
            config.ids[i] = "shopitem" + (i + 1);
            config.linkedToIAP[i] = string.Empty;
        }
        // Index 8, "Gold Kit", links to the "outfitpack" store product, while still carrying a
        // token price of 400.
        config.linkedToIAP[8] = "outfitpack";
        // This equals ids[0], the free "Classic" item.
        config.defaultItem = "shopitem1";
        config.tickAllUnlockedItems = false;
        config.unlockAllItemsWithNoAds = false;

        // Rewards
        config.rewardForVideoAd = 20;
        config.defaultTokensForContinue = 20;

        // Menus: fonts stay the game's own (the code checks for null)
        config.gameLogo = Scenes.BlankSprite("GameLogo");
        config.startButtonImage = Scenes.BlankSprite("StartButton");
        config.customFont = null;
        config.ingameFont = null;
        config.continueFont = null;
        config.scorePositionOverride = Vector3.zero;
        config.bestPositionOverride = Vector3.zero;

        // Music
        config.startupMusic = Scenes.BlankClip("StartupJingle", 2.0f);
        config.titleMusic = Scenes.BlankClip("TitleMusic", 8.0f);
        config.ingameMusic = Scenes.BlankClip("IngameMusic", 10.0f);
        config.musicVolume = 0.8f;

        // Seasonal
        config.supportChristmasCountdown = true;

        // Dramemex config
        config.iosDramemexID = "runnerios";
        config.androidDramemexID = "runnerandroid";
        config.desktopDramemexID = "runner";
        config.defaultVideoEnabled = true;
        config.defaultAdInterval = 3;
        config.enableDramemexButton = true;

        config.enableDefaultBackgrounds = true;

        // Flurry
        config.iosApplicationKey = "IOSRUNNERFLURRYKEY00001";
        config.iosApplicationKeyDebug = "IOSRUNNERFLURRYKEYDBG01";
        config.androidApplicationKey = "ANDROIDRUNNERFLURRYKEY1";
        config.androidApplicationKeyDebug = "ANDROIDRUNNERFLURRYDBG1";
    }
}
