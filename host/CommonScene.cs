// Builds Unity's scene "CommonScene" (build index 1) in code: the NGUI UI under its UIRoot (every panel, its bars,
// labels and buttons wired as NGUI's onClick would be), the sound and social controllers, and GameControllerScript.
// Start runs in creation order: the panels and the fade/alert/ad overlays come before the GameController object.
using UnityEngine;
using ESide = UIBarSliderScript.ESide;

public static class CommonScene
{
    /// <summary>
    /// The design resolution. The screen widget, every full-screen panel, the fade image and the
    /// full-width bars are sized from these. If widgets pivot on their centre, as NGUI's do by
    /// default, the 1920-high screen runs from y -960 to 960 and x -540 to 540.
    /// </summary>
    const int ScreenWidth = 1080, ScreenHeight = 1920;

    public static void Build()
    {
        UIRoot root = Scenes.Add<UIRoot>("UI Root", null, Vector3.zero);
        // These literals must stay equal to ScreenHeight and ScreenWidth. Otherwise the widgets
        // sized by those constants would no longer exactly fill the root's virtual screen.
        root.manualHeight = 1920;
        root.manualWidth = 1080;
        // NGUI draws a widget only through a UIPanel above it. This root panel draws every widget
        // that has no nearer panel, which is everything here except the overlays.
        root.gameObject.AddComponent<UIPanel>();
        root.gameObject.AddComponent<UIRootContentScalerScript>();

        Camera nguiCamera = Scenes.Add<Camera>("NGUICamera", root.transform, Vector3.zero);
        nguiCamera.orthographic = true;
        nguiCamera.orthographicSize = 1.0f;

        // the screen: the widget every bar measures itself by
        Transform screen = Scenes.Widget<UIWidget>("Screen", root.transform, Vector3.zero, ScreenWidth, ScreenHeight).transform;
        // The first child of the screen. The game controller receives it below as
        // backgroundSprite, with three blank sprites as its backgroundTextures.
        UI2DSprite background = Scenes.Sprite2D("Background", screen, Vector3.zero, ScreenWidth, ScreenHeight);

        // Each full-screen panel goes through Panel, so each gets the same openStaggerTime. The
        // options panel is the only one of these that is never handed to the game controller; only
        // buttons reference it.
        TitlescreenPanelScript title = Panel<TitlescreenPanelScript>("TitlePanel", screen);
        IngamePanelScript ingame = Panel<IngamePanelScript>("IngamePanel", screen);
        LevelEndPanelScript levelEnd = Panel<LevelEndPanelScript>("LevelEndPanel", screen);
        ShopPanelScript shop = Panel<ShopPanelScript>("ShopPanel", screen);
        DramemexGamesPanelScript games = Panel<DramemexGamesPanelScript>("GamesPanel", screen);
        ContinuePanelScript continuePanel = Panel<ContinuePanelScript>("ContinuePanel", screen);
        OptionsPanelScript options = Panel<OptionsPanelScript>("OptionsPanel", screen);
        // Built directly rather than through Panel, so openStaggerTime is not set on it here.
        GlobalPanelScript global = Scenes.Widget<UIWidget>("GlobalPanel", screen, Vector3.zero, ScreenWidth, ScreenHeight).gameObject.AddComponent<GlobalPanelScript>();
        // The overlays hang off their own UIPanel, not a screen-sized widget. While the alert or
        // ad overlay is active, Game.Click treats it as covering the screen and accepts only its
        // own buttons.
        AlertPanelScript alert = Overlay<AlertPanelScript>("AlertPanel", screen);
        FadePanelScript fade = Overlay<FadePanelScript>("FadePanel", screen);
        DramemexAdPanelScript ad = Overlay<DramemexAdPanelScript>("AdPanel", screen);

        // Both controller objects start as an AudioSource, and the script is added beside it. Only
        // the effects controller has clips assigned here.
        SFXControllerScript sfx = Scenes.Add<AudioSource>("SFXController", null, Vector3.zero).gameObject.AddComponent<SFXControllerScript>();
        sfx.click = Scenes.BlankClip("Click", 0.1f);
        sfx.collectToken = Scenes.BlankClip("CollectToken", 0.3f);
        Scenes.Add<AudioSource>("MusicController", null, Vector3.zero).gameObject.AddComponent<MusicControllerScript>();
        Scenes.Add<SocialControllerScript>("SocialController", null, Vector3.zero);
        Scenes.Add<SkillzWrapperScript>("SkillzWrapper", null, Vector3.zero);

        // last: its Start sets the fade on after FadePanelScript's Start has set it off
        GameControllerScript game = Scenes.Add<GameControllerScript>("GameController", null, Vector3.zero);
        // The controller gets every panel except options, alert, fade and ad.
        game.titlescreenPanelScript = title;
        game.ingamePanelScript = ingame;
        game.levelEndPanelScript = levelEnd;
        game.shopPanelScript = shop;
        game.dramemexGamesPanelScript = games;
        game.globalPanelScript = global;
        game.continuePanelScript = continuePanel;
        game.nguiCamera = nguiCamera;
        game.backgroundSprite = background;
        // Three blank sprites, paired with enableDefaultBackgrounds on the next lines.
        game.backgroundTextures = Scenes.BlankSprites("DefaultBackground", 3);
        game.mainFont = Scenes.BlankFont("MainFont");
        game.enableDefaultBackgrounds = true;

        // The Build helpers run only after every object exists, because they cross-reference one
        // another: the title needs the controller and the options panel, options needs the title,
        // and global needs the controller. Unity calls Start before an object's first frame, not
        // inside AddComponent, so every field set below is in place when any Start runs.
        BuildTitle(title, game, options);
        BuildLevelEnd(levelEnd);
        BuildShop(shop);
        BuildGames(games);
        BuildContinue(continuePanel);
        BuildOptions(options, title);
        BuildGlobal(global, game);
        BuildAlert(alert);
        BuildFade(fade);
        BuildAd(ad);
    }

    // A panel fills the screen; its bars slide in and out of it.
    static T Panel<T>(string name, Transform screen) where T : PanelScript
    {
        T panel = Scenes.Widget<UIWidget>(name, screen, Vector3.zero, ScreenWidth, ScreenHeight).gameObject.AddComponent<T>();
        // Every panel built here gets the same 0.1 openStaggerTime.
        panel.openStaggerTime = 0.1f;
        return panel;
    }

    static T Overlay<T>(string name, Transform screen) where T : MonoBehaviour
    {
        // A bare UIPanel has no width or height. Each overlay's children are sized on their own in
        // its Build helper.
        return Scenes.Add<UIPanel>(name, screen, Vector3.zero).gameObject.AddComponent<T>();
    }

    static void BuildTitle(TitlescreenPanelScript title, GameControllerScript game, OptionsPanelScript options)
    {
        Transform t = title.transform;
        // With centred pivots, this 600-high bar at y 600 spans 300 to 900, leaving 60 below the
        // 960 top edge.
        title.titleBar = Scenes.Bar("TitleBar", t, new Vector3(0, 600, 0), ESide.Top, ScreenWidth, 600);
        title.titleLogo = Scenes.Sprite2D("TitleLogo", title.titleBar.transform, new Vector3(0, 100, 0), 800, 400);
        // The best-score label sits inside the title bar, so it slides with it. The game
        // controller owns the label, not the title panel.
        game.titleBestLabel = Scenes.Label("BestLabel", title.titleBar.transform, new Vector3(0, -200, 0), string.Empty);

        title.optionsBar = Scenes.Bar("OptionsBar", t, new Vector3(0, -750, 0), ESide.Bottom, ScreenWidth, 300);
        Transform o = title.optionsBar.transform;
        // The six option buttons step 160 apart, from x -400 to 400, so they are symmetric about
        // the centre. The trailing string names the sprite the button starts with.
        title.soundButton = Scenes.Button("SoundButton", o, new Vector3(-400, 0, 0), title, "OnSoundButton", "UI_button_sound_off");
        title.rateButton = Scenes.Button("RateButton", o, new Vector3(-240, 0, 0), title, "OnRatePress");
        title.leaderboardButton = Scenes.Button("LeaderboardButton", o, new Vector3(-80, 0, 0), title, "OnLeaderboardPress");
        title.googlePlayButton = Scenes.Button("GooglePlayButton", o, new Vector3(80, 0, 0), title, "OnGooglePlayButton", "UI_button_googleplay_in");
        UIButton shopButton = Scenes.Button("ShopButton", o, new Vector3(240, 0, 0), title, "OnOpenShopPress");
        // The panel keeps the shop button's UI2DSprite rather than its UIButton. This needs
        // Scenes.Button to have put a UI2DSprite on the button; GetComponent returns null
        // otherwise.
        title.shopButton = shopButton.GetComponent<UI2DSprite>();
        // A child of the shop button, 70 up and right of its centre, so it moves with the button.
        title.shopButtonAlert = Scenes.Sprite2D("ShopButtonAlert", shopButton.transform, new Vector3(70, 70, 0), 60, 60).gameObject;
        title.facebookInviteButton = Scenes.Button("FacebookInviteButton", o, new Vector3(400, 0, 0), title, "OnFacebookInvite");
        // no script opens the options panel: the scene's own button does (NGUI can call any public method)
        Scenes.Button("OptionsButton", o, new Vector3(400, 200, 0), options, "Open");

        // The generic form makes the bar itself a 500-square UI2DSprite. The start button sits at
        // its centre, so it appears and fades with it.
        title.startIconBar = Scenes.Bar<UI2DSprite>("StartIconBar", t, new Vector3(0, -150, 0), ESide.Fade, 500, 500);
        title.startGameButton = Scenes.Button("StartButton", title.startIconBar.transform, Vector3.zero, title, "StartGame").gameObject;

        title.christmasBar = Scenes.Bar("ChristmasBar", t, new Vector3(380, 250, 0), ESide.Right, 300, 200);
        title.timeTillChristmasDisplay = Scenes.Sprite2D("TimeTillChristmas", title.christmasBar.transform, Vector3.zero, 300, 200).gameObject;
        // This label is stored in no field. It can be reached only as a child of
        // timeTillChristmasDisplay.
        Scenes.Label("ChristmasLabel", title.timeTillChristmasDisplay.transform, Vector3.zero, string.Empty);
    }

    static void BuildLevelEnd(LevelEndPanelScript levelEnd)
    {
        Transform t = levelEnd.transform;
        levelEnd.mainBar = Scenes.Bar("MainBar", t, new Vector3(0, 0, 0), ESide.Left, ScreenWidth, 600);
        Transform m = levelEnd.mainBar.transform;
        // The big central button is stored in no field. The panel keeps the video and leaderboard
        // buttons as GameObjects.
        Scenes.Button("LevelEndTitleButton", m, new Vector3(0, 0, 0), levelEnd, "OnContinuePress");
        levelEnd.videoButton = Scenes.Button("VideoButton", m, new Vector3(0, -250, 0), levelEnd, "OnVideoPress").gameObject;

        // With centred pivots, the 300-high bottom bars at y -750 span -900 to -600, 60 above the
        // bottom edge. The level-end, shop and games panels repeat this layout.
        levelEnd.optionsBar = Scenes.Bar("OptionsBar", t, new Vector3(0, -750, 0), ESide.Bottom, ScreenWidth, 300);
        Transform o = levelEnd.optionsBar.transform;
        Scenes.Button("ShareButton", o, new Vector3(-150, 0, 0), levelEnd, "OnSharePress");
        levelEnd.leaderboardButton = Scenes.Button("LevelEndLeaderboardButton", o, new Vector3(150, 0, 0), levelEnd, "OnLeaderboardPress").gameObject;
    }

    static void BuildShop(ShopPanelScript shop)
    {
        Transform t = shop.transform;
        // Items are 230 square, so neighbours 247 apart leave a 17 gap. The negative Y step places
        // each next row lower.
        shop.itemOffsetX = 247.0f;
        shop.itemOffsetY = -247.0f;
        // With centred pivots, it spans y -550 to 850, which leaves 50 above the options bar's top
        // at -600.
        shop.mainBar = Scenes.Bar("MainBar", t, new Vector3(0, 150, 0), ESide.Right, ScreenWidth, 1400);
        Scenes.Label("ShopTitleLabel", shop.mainBar.transform, new Vector3(0, 600, 0), "SHOP");
        shop.scrollView = Scenes.Add<UIScrollView>("ShopScrollView", shop.mainBar.transform, new Vector3(0, 400, 0));

        shop.optionsBar = Scenes.Bar("OptionsBar", t, new Vector3(0, -750, 0), ESide.Bottom, ScreenWidth, 300);
        Transform o = shop.optionsBar.transform;
        Scenes.Button("ShopBackButton", o, new Vector3(-400, 0, 0), shop, "OnExitShopPress");
        shop.restoreButton = Scenes.Button("RestoreButton", o, new Vector3(-200, 0, 0), shop, "OnRestoreIAPPress").gameObject;
        shop.noAdsButton = Scenes.Button("NoAdsButton", o, new Vector3(0, 0, 0), shop, "OnNoAds").gameObject;
        Scenes.Button("ShopFacebookButton", o, new Vector3(200, 0, 0), shop, "OnFacebookPress");
        Scenes.Button("ShopTwitterButton", o, new Vector3(400, 0, 0), shop, "OnTwitterPress");

        // CreatePrefab builds a template with ShopItem. The panel instantiates items from that
        // template's ShopItemScript.
        shop.shopItemPrefab = EngineHost.CreatePrefab("ShopItem", ShopItem).GetComponent<ShopItemScript>();
    }

    static void ShopItem(GameObject go)
    {
        // The widget gives the button its 230-square area. UIDragScrollView lets a drag that
        // starts on an item scroll the shop's scroll view. Game.Click tells the instances apart by
        // "#n" or by their label text.
        UIWidget widget = go.AddComponent<UIWidget>();
        widget.width = 230;
        widget.height = 230;
        ShopItemScript item = go.AddComponent<ShopItemScript>();
        UIButton button = go.AddComponent<UIButton>();
        go.AddComponent<UIDragScrollView>();
        Scenes.OnClick(button, item, "OnItemSelected");

        Transform t = go.transform;
        item.backingSprite = Scenes.Sprite2D("Backing", t, Vector3.zero, 230, 230);
        item.itemSprite = Scenes.Sprite2D("ItemSprite", t, new Vector3(0, 20, 0), 160, 160);
        item.itemNameLabel = Scenes.Label("ItemNameLabel", t, new Vector3(0, 90, 0), string.Empty);

        // Two parallel groups, one for token prices and one for store purchases. Each has a price
        // label, lock and darken at the same places. Each group hangs off its own node, so it
        // moves and shows as one.
        item.shopRoot = Scenes.Node("ShopRoot", t);
        item.itemPriceLabel = Scenes.Label("ItemPriceLabel", item.shopRoot.transform, new Vector3(0, -90, 0), string.Empty);
        item.shopLock = Scenes.Sprite2D("ShopLock", item.shopRoot.transform, Vector3.zero, 80, 80).gameObject;
        item.shopDarken = Scenes.Sprite2D("ShopDarken", item.shopRoot.transform, Vector3.zero, 230, 230).gameObject;

        item.iapRoot = Scenes.Node("IAPRoot", t);
        item.itemIAPPriceLabel = Scenes.Label("ItemIAPPriceLabel", item.iapRoot.transform, new Vector3(0, -90, 0), string.Empty);
        item.realPurchaseIcon = Scenes.Sprite2D("RealPurchaseIcon", item.iapRoot.transform, new Vector3(-80, -90, 0), 40, 40).gameObject;
        item.iapLock = Scenes.Sprite2D("IAPLock", item.iapRoot.transform, Vector3.zero, 80, 80).gameObject;
        item.iapDarken = Scenes.Sprite2D("IAPDarken", item.iapRoot.transform, Vector3.zero, 230, 230).gameObject;

        // Placed at (80, 80), inside the top-right corner of the 230-square item.
        item.selectedItem = Scenes.Sprite2D("SelectedTick", t, new Vector3(80, 80, 0), 60, 60).gameObject;
    }

    static void BuildGames(DramemexGamesPanelScript games)
    {
        Transform t = games.transform;
        // No X offset: each 900-wide banner fills its row. Rows 247 apart leave 17 between the
        // 230-high banners.
        games.itemOffsetY = -247.0f;
        games.mainBar = Scenes.Bar("MainBar", t, new Vector3(0, 150, 0), ESide.Right, ScreenWidth, 1400);
        Scenes.Label("GamesTitleLabel", games.mainBar.transform, new Vector3(0, 600, 0), "MORE GAMES");
        games.scrollView = Scenes.Add<UIScrollView>("GamesScrollView", games.mainBar.transform, new Vector3(0, 400, 0));

        games.optionsBar = Scenes.Bar("OptionsBar", t, new Vector3(0, -750, 0), ESide.Bottom, ScreenWidth, 300);
        Transform o = games.optionsBar.transform;
        Scenes.Button("GamesBackButton", o, new Vector3(-300, 0, 0), games, "OnExitShopPress");
        Scenes.Button("GamesFacebookButton", o, new Vector3(0, 0, 0), games, "OnFacebookPress");
        Scenes.Button("GamesTwitterButton", o, new Vector3(300, 0, 0), games, "OnTwitterPress");

        games.gameItemPrefab = EngineHost.CreatePrefab("GameItem", GameItem).GetComponent<GameItemScript>();
    }

    static void GameItem(GameObject go)
    {
        UIWidget widget = go.AddComponent<UIWidget>();
        widget.width = 900;
        widget.height = 230;
        GameItemScript item = go.AddComponent<GameItemScript>();
        UIButton button = go.AddComponent<UIButton>();
        go.AddComponent<UIDragScrollView>();
        Scenes.OnClick(button, item, "OnItemSelected");

        Transform t = go.transform;
        item.itemSprite = Scenes.Widget<UITexture>("GameBanner", t, Vector3.zero, 900, 230);
        item.itemNameLabel = Scenes.Label("GameNameLabel", t, Vector3.zero, string.Empty);
        item.tokenDisplay = Scenes.Sprite2D("TokenMultiplierDisplay", t, new Vector3(380, 80, 0), 80, 80).gameObject;
        // Shares (380, 80) with tokenDisplay, so the two draw at the same spot.
        item.notificationDisplay = Scenes.Sprite2D("NotificationDisplay", t, new Vector3(380, 80, 0), 80, 80).gameObject;
        item.infoTextLabel = Scenes.Label("GameInfoLabel", t, new Vector3(0, -90, 0), string.Empty);
        item.installedIcon = Scenes.Sprite2D("InstalledIcon", t, new Vector3(-380, 80, 0), 80, 80).gameObject;
    }

    static void BuildContinue(ContinuePanelScript continuePanel)
    {
        continuePanel.continueBar = Scenes.Bar("ContinueBar", continuePanel.transform, Vector3.zero, ESide.Left, ScreenWidth, 800);
        Transform c = continuePanel.continueBar.transform;
        Scenes.Label("ContinueLabel", c, new Vector3(0, 300, 0), "CONTINUE?");
        continuePanel.videoButton = Scenes.Button("ContinueVideoButton", c, new Vector3(-200, 0, 0), continuePanel, "OnVideoPress").gameObject;
        continuePanel.tokenButton = Scenes.Button("ContinueTokenButton", c, new Vector3(200, 0, 0), continuePanel, "OnTokenPress").gameObject;
        // A child of the token button, 80 below its centre, so the price moves and hides with the
        // button.
        continuePanel.tokenPriceLabel = Scenes.Label("TokenPriceLabel", continuePanel.tokenButton.transform, new Vector3(0, -80, 0), string.Empty);
        Scenes.Button("EndGameButton", c, new Vector3(0, -300, 0), continuePanel, "OnEndGame");
    }

    static void BuildOptions(OptionsPanelScript options, TitlescreenPanelScript title)
    {
        options.facebookLink = "https://www.facebook.com/gamestudio";
        // With a centred pivot, this 1200-high bar spans -600 to 600. The debug row at y -650
        // therefore lies 50 below its lower edge, but as its children those buttons still slide
        // with it.
        options.optionsBar = Scenes.Bar("OptionsBar", options.transform, Vector3.zero, ESide.Right, ScreenWidth, 1200);
        Transform o = options.optionsBar.transform;
        Scenes.Label("OptionsTitleLabel", o, new Vector3(0, 500, 0), "OPTIONS");
        // OptionsPanelScript has no handlers of its own for these: they show the state; the panel opens over the
        // title, so music and Google Play use the title's handlers (sound toggles music and effects together there)
        options.musicButton = Scenes.Button("MusicButton", o, new Vector3(-200, 300, 0), title, "OnSoundButton", "UI_button_music");
        options.sfxButton = Scenes.Button("SfxButton", o, new Vector3(200, 300, 0), null, null, "UI_button_sound");
        options.googlePlayButton = Scenes.Button("OptionsGooglePlayButton", o, new Vector3(0, 100, 0), title, "OnGooglePlayButton", "UI_button_signin");
        Scenes.Button("MoreGamesButton", o, new Vector3(-200, -300, 0), options, "OnMoreGames");
        Scenes.Button("DeleteButton", o, new Vector3(200, -300, 0), options, "OnDeletePress");
        Scenes.Button("OptionsFacebookButton", o, new Vector3(-200, -500, 0), options, "OnFacebookButton");
        Scenes.Button("OptionsTwitterButton", o, new Vector3(200, -500, 0), options, "OnTwitterButton");
        Scenes.Button("OptionsCloseButton", o, new Vector3(400, 500, 0), options, "Close");
        // the debug toggles
        Scenes.Button("WipeSaveButton", o, new Vector3(-300, -650, 0), options, "OnWipeSave");
        Scenes.Button("AllLevelsCompleteButton", o, new Vector3(0, -650, 0), options, "OnAllLevelsComplete");
        Scenes.Button("UnlockWorldsButton", o, new Vector3(300, -650, 0), options, "OnUnlockWorlds");
    }

    static void BuildGlobal(GlobalPanelScript global, GameControllerScript game)
    {
        Transform g = global.transform;
        // The controller handles the press. The global panel only keeps the button and its texture
        // and markers.
        global.dramemexButton = Scenes.Button("DramemexButton", g, new Vector3(-420, 820, 0), game, "OnDramemexPress");
        global.dramemexButtonTexture = Scenes.Widget<UITexture>("DramemexButtonTexture", global.dramemexButton.transform, Vector3.zero, 160, 160);
        global.dramemexButtonTexture.mainTexture = Scenes.BlankTexture("DramemexButton");
        global.tokenSpecialMarker = Scenes.Sprite2D("TokenSpecialMarker", global.dramemexButton.transform, new Vector3(60, 60, 0), 50, 50).gameObject;
        // Both markers share (60, 60) on the button.
        global.notificationMarker = Scenes.Sprite2D("NotificationMarker", global.dramemexButton.transform, new Vector3(60, 60, 0), 50, 50).gameObject;

        global.tutorialBar = Scenes.Bar("TutorialBar", g, new Vector3(0, -300, 0), ESide.Bottom, ScreenWidth, 800);
        Scenes.Button("TutorialButton", global.tutorialBar.transform, Vector3.zero, game, "HideTutorial");

        global.cursor = Scenes.Sprite2D("Cursor", g, Vector3.zero, 100, 100).gameObject;
        // The cursor starts hidden.
        global.cursor.SetActive(false);

        // tokens: the count, and the change that slides in beside it
        ValueAndChangeDisplayScript tokens = Scenes.Add<ValueAndChangeDisplayScript>("TokenDisplay", g, new Vector3(350, 820, 0));
        tokens.valueObject = Scenes.Sprite2D("TokenIcon", tokens.transform, Vector3.zero, 300, 100).gameObject;
        tokens.valueLabel = Scenes.Label("TokenLabel", tokens.valueObject.transform, new Vector3(40, 0, 0), "0");
        tokens.changeObject = Scenes.Bar("TokenChangeBar", tokens.transform, new Vector3(0, -110, 0), ESide.Right, 300, 100);
        tokens.changeLabel = Scenes.Label("TokenChangeLabel", tokens.changeObject.transform, new Vector3(-40, 0, 0), string.Empty);
        tokens.changeInfoLabel = Scenes.Label("TokenChangeInfoLabel", tokens.changeObject.transform, new Vector3(80, 0, 0), string.Empty);
        // The value is 1.0 in whatever unit ValueAndChangeDisplayScript uses.
        tokens.changeDisplayTime = 1.0f;
        game.tokenDisplay = tokens;

        // the score: a bar at the top during a run and at its end
        game.scoreDisplay = Scenes.Bar("ScoreBar", g, new Vector3(0, 600, 0), ESide.Top, ScreenWidth, 400);
        game.scoreLabel = Scenes.Label("ScoreLabel", game.scoreDisplay.transform, Vector3.zero, string.Empty);
        game.resultLabel = Scenes.Label("ResultLabel", game.scoreDisplay.transform, new Vector3(0, -150, 0), string.Empty);
        // Hidden at start, unlike the score label beside it.
        game.resultLabel.gameObject.SetActive(false);
    }

    static void BuildAlert(AlertPanelScript alert)
    {
        Transform a = alert.transform;
        // Fade speeds differ by overlay: alert 4, ad 2, screen fade 1.
        alert.fadeSpeed = 4.0f;
        Scenes.Sprite2D("AlertBacking", a, Vector3.zero, 900, 700);
        alert.title = Scenes.Label("AlertTitleLabel", a, new Vector3(0, 250, 0), string.Empty);
        alert.description = Scenes.Label("AlertDescriptionLabel", a, new Vector3(0, 50, 0), string.Empty);
        // Tick and cross sit ±200 about the centre, 220 below it, inside the 900 by 700 backing.
        alert.tickButton = Scenes.Button("TickButton", a, new Vector3(-200, -220, 0), alert, "OnTick").gameObject;
        alert.crossButton = Scenes.Button("CrossButton", a, new Vector3(200, -220, 0), alert, "OnCross").gameObject;
    }

    static void BuildFade(FadePanelScript fade)
    {
        fade.colour = Color.black;
        fade.fadeSpeed = 1.0f;
        // A full-screen image drawn in fade.colour, black here.
        fade.fadeImage = Scenes.Sprite2D("FadeImage", fade.transform, Vector3.zero, ScreenWidth, ScreenHeight);
    }

    static void BuildAd(DramemexAdPanelScript ad)
    {
        Transform a = ad.transform;
        ad.fadeSpeed = 2.0f;
        // The texture spans y -700 to 700. The startup text at 760 sits above it, and the cancel
        // button at (380, 640) falls just inside its top-right corner at (450, 700).
        ad.adTexture = Scenes.Widget<UITexture>("AdTexture", a, Vector3.zero, 900, 1400);
        ad.startupText = Scenes.Label("StartupText", a, new Vector3(0, 760, 0), string.Empty);
        Scenes.Button("ViewAdButton", a, new Vector3(0, -300, 0), ad, "PressedViewAd");
        Scenes.Button("CancelAdButton", a, new Vector3(380, 640, 0), ad, "PressedCancel");
    }
}
