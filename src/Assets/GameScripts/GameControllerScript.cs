/*
 * Central singleton that runs the app's top-level state machine and keeps the UI panels, score and
 * token displays, music and ad pacing in step with it. SetState runs ExitState for the old state,
 * then the entry work for the new one. Update polls every frame: UpdateDesiredPanel first closes
 * every other panel before opening the one the current state wants, then per-state logic moves on
 * when conditions are met, such as Ingame to LevelEnd once GameSceneScript reports game over.
 * PushState and PopState keep a stack so overlay states like the games menu return to where they
 * came from. Ad pacing relies on two play counters that StartGame decrements and
 * ResetAdIntervalCounters refills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Shop and DramemexGames set Time.timeScale to 0 while active; leaving them restores
/// gameTimeScale.
/// </summary>
public enum EGameState { Loading, Title, Ingame, LevelEnd, Shop, DramemexGames };

public class GameControllerScript : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to Awake; any later copy destroys its own GameObject, so later
    /// copies never replace it.
    /// </summary>
    public static GameControllerScript instance { get; private set; }
    public bool isLevelRetriedAfterFail {get; private set;}

    [Header("Panels")]
    public TitlescreenPanelScript titlescreenPanelScript;
    public IngamePanelScript ingamePanelScript;
    public LevelEndPanelScript levelEndPanelScript;
    public ShopPanelScript shopPanelScript;
    public DramemexGamesPanelScript dramemexGamesPanelScript;
    public GlobalPanelScript globalPanelScript;
    public ContinuePanelScript continuePanelScript;

    [Header("UI")]
    public Camera nguiCamera;
    public ValueAndChangeDisplayScript tokenDisplay;
    public UIBarSliderScript scoreDisplay;
    public UILabel scoreLabel;
    public UILabel resultLabel;
    public UILabel titleBestLabel;
    public UI2DSprite backgroundSprite;
    /// <summary>
    /// Must hold at least one sprite, since Update and StartGame index it with RandomExt.Range(0,
    /// Length, false).
    /// </summary>
    public Sprite[] backgroundTextures;
    public Font mainFont;
    public bool enableDefaultBackgrounds = true;

    /// <summary>
    /// Filled in Start with each managed panel except globalPanelScript; a panel not added here is
    /// never opened or closed by state changes.
    /// </summary>
    List<PanelScript> allPanels = new List<PanelScript>();
    /// <summary>
    /// When true, LevelEnd shows the continue panel instead of the level-end panel if that panel
    /// has a valid option; AllowContinue ignores changes when skillzSupport is Exclusive.
    /// </summary>
    bool allowContinue;
    /// <summary>
    /// Label passed to the token display while in game, taken from the latest AwardTokens call.
    /// </summary>
    string tokenAwardText = string.Empty;
    Font customFont;
    int tokensBeforePlay; // how many tokens player had before playing current round to determine if any were earned in the round
    /// <summary>
    /// States saved by PushState; PopState returns to the most recent one.
    /// </summary>
    List<EGameState> stateStack = new List<EGameState>();
    EGameState state;
    /// <summary>
    /// The scale restored when leaving Shop or DramemexGames, which both set Time.timeScale to 0;
    /// SetTimeScale updates it.
    /// </summary>
    float gameTimeScale = 1.0f;
    int numberOfPlaysThisSession = 0; // used to set game state during transition from title to ingame
    /// <summary>
    /// Set only once the ad panel reports it showed an ad on the title screen, so the startup ad
    /// appears at most once.
    /// </summary>
    bool hasDisplayedStartupAd = false;
    int playsTillNextInterstitialAd = 0; // number of plays to wait until an interstitial ad can show
    int playsTillNextVideoAd = 0; // number of plays to wait until an video ad option can show
    bool panelTransitioning = false; // if a panel is still animating places
    bool displayingTutorial = false;
    bool isContinue;
    /// <summary>
    /// Last score seen in Ingame, so score updates are forwarded only when the value changes.
    /// </summary>
    int lastScoreDisplayed;
    int skillzScore;
    /// <summary>
    /// Score captured on entering LevelEnd from Ingame in Exclusive mode; LevelEnd's Update submits
    /// it once after any interstitial wait, then clears the flag.
    /// </summary>
    bool skillzScoreToSubmit;
    /// <summary>
    /// A maxGameTime of 0 means no time limit; gameTime counts unscaled seconds since StartGame.
    /// </summary>
    float maxGameTime, gameTime;
    /// <summary>
    /// Set on reaching LevelEnd in Exclusive mode so that LevelEnd can try an interstitial before
    /// the score is submitted.
    /// </summary>
    bool skillWaitForInterstitial;

    /// <summary>
    /// Keeps the first instance as the singleton and applies the optional ConfigCommonScript
    /// overrides before any Start runs: backgrounds, label positions, button texture and fonts. It
    /// then registers the font-rebuild callback that OnDestroy removes.
    /// </summary>
    void Awake () {

        if (instance != null) {
            Destroy(this.gameObject);
        } else {
            instance = this;
            isLevelRetriedAfterFail = false;
            if (ConfigCommonScript.instance != null) {
                enableDefaultBackgrounds = ConfigCommonScript.instance.enableDefaultBackgrounds;

                if (ConfigCommonScript.instance.backgroundTextures != null && ConfigCommonScript.instance.backgroundTextures.Length > 0) {
                    backgroundTextures = ConfigCommonScript.instance.backgroundTextures;
                }

                if (!enableDefaultBackgrounds) {
                    backgroundSprite.gameObject.SetActive(false);
                }

                // A zero vector means no override, because the test is on magnitude; the
                // best-label override below works the same way.
                if (ConfigCommonScript.instance.scorePositionOverride.magnitude != 0.0f) {
                    scoreLabel.transform.localPosition = ConfigCommonScript.instance.scorePositionOverride;
                }

                if (ConfigCommonScript.instance.bestPositionOverride.magnitude != 0.0f) {
                    resultLabel.transform.localPosition = ConfigCommonScript.instance.bestPositionOverride;
                }

                if (ConfigCommonScript.instance.dramemexButtonOverride != null && globalPanelScript.dramemexButton != null) {
                    globalPanelScript.SetDramemexButtonTexture(ConfigCommonScript.instance.dramemexButtonOverride.texture);
                }

                if (ConfigCommonScript.instance.customFont) {
                    customFont = ConfigCommonScript.instance.customFont;
                }

                if (ConfigCommonScript.instance.ingameFont) {
                    // Only labels active at this point are found, since GetComponentsInChildren is
                    // called without includeInactive.
                    UILabel[] allLabels = globalPanelScript.GetComponentsInChildren<UILabel>();
                    for (int i = 0; i < allLabels.Length; i++) {
                        allLabels[i].trueTypeFont = ConfigCommonScript.instance.ingameFont;
                    }
                    titleBestLabel.trueTypeFont = ConfigCommonScript.instance.ingameFont;
                }

                if (ConfigCommonScript.instance.continueFont) {
                    UILabel[] allLabels = continuePanelScript.GetComponentsInChildren<UILabel>();
                    for (int i = 0; i < allLabels.Length; i++) {
                        allLabels[i].trueTypeFont = ConfigCommonScript.instance.continueFont;
                    }
                }
            }

            // Glyphs are requested here and again on every Update.
            CacheFonts();
            Font.textureRebuilt += OnFontTextureRebuilt;
        }
    }

    void Start () {
        // Start() is guaranteed to run after all Awake() functions have all run meaning all references have been filled before this runs
        ResetAdIntervalCounters();
        tokenDisplay.SetValue(SaveDataScript.instance.GetTokens());
        scoreDisplay.SetState(UIBarSliderScript.EState.Offscreen);
        allPanels.Add(titlescreenPanelScript);
        allPanels.Add(ingamePanelScript);
        allPanels.Add(levelEndPanelScript);
        allPanels.Add(shopPanelScript);
        allPanels.Add(dramemexGamesPanelScript);
        allPanels.Add(continuePanelScript);

        lastScoreDisplayed = 0;
        scoreLabel.text = string.Empty;
        // The state field still holds its default, Loading, which ExitState has no case for, so no
        // exit work runs. Entering Loading turns the fade cover fully on.
        SetState(EGameState.Loading);
    }

    void OnDestroy() {
        Font.textureRebuilt -= OnFontTextureRebuilt;
    }

    /// <summary>
    /// panelTransitionComplete is true on the frame the desired panel is told to open, or on every
    /// frame while no panel is wanted and all are closed. It is false while that panel is Opening
    /// or Open, so code gated on it runs around the moment of opening.
    /// </summary>
    void Update () {
        bool panelTransitionComplete = UpdateDesiredPanel();
        CacheFonts();

        switch (state) {
            case EGameState.Loading:
            // Leaves Loading only once every panel is closed, the fade cover is fully on and a
            // GameSceneScript exists.
            if (panelTransitionComplete && FadePanelScript.instance.state == FadePanelScript.EState.On && GameSceneScript.instance != null) {
                SetState(EGameState.Title);
                MusicControllerScript.instance.PlayMusic(EMusic.StartupMusic);
                // Making GameScene the active scene makes its lighting settings the ones in use;
                // this is skipped if no loaded scene has that name.
                if (ConfigCommonScript.instance.useGameSceneAmbient) {
                    Scene gameScene = SceneManager.GetSceneByName("GameScene");
                    if (gameScene.IsValid()) {
                        SceneManager.SetActiveScene(gameScene);
                    }
                }
            }
            break;
            case EGameState.Title:
            // Runs when the title panel is being opened. It fades out the cover, picks a random
            // background and puts the game scene into its intro, using IntroOnStart only before
            // the first play of the session.
            if (panelTransitionComplete) {
                FadePanelScript.instance.SetState(FadePanelScript.EState.FadeOff);
                backgroundSprite.sprite2D = backgroundTextures[RandomExt.Range(0, backgroundTextures.Length, false)];
                if (numberOfPlaysThisSession == 0) {
                    if (GameSceneScript.instance.GetState() != GameSceneBaseScript.EState.IntroOnStart) {
                        GameSceneScript.instance.SetState(GameSceneBaseScript.EState.IntroOnStart);
                    }
                } else {
                    if (GameSceneScript.instance.GetState() != GameSceneBaseScript.EState.Intro) {
                        GameSceneScript.instance.SetState(GameSceneBaseScript.EState.Intro);
                    }
                }
            }

            // Switches to title music unless it is already current or has no clip. Startup music
            // is left to finish first: while StartupMusic is still playing, nothing changes until
            // IsMusicPlaying turns false.
            if (MusicControllerScript.instance.currentMusic != EMusic.TitleMusic && MusicControllerScript.instance.ClipForMusic(EMusic.TitleMusic) != null) {
                if (MusicControllerScript.instance.currentMusic != EMusic.StartupMusic || !MusicControllerScript.instance.IsMusicPlaying()) {
                    if (MusicControllerScript.instance.currentMusic != EMusic.TitleMusic) {
                        MusicControllerScript.instance.PlayMusic(EMusic.TitleMusic);
                    }
                }
            }

            // The startup ad is tried only while the title panel is fully open, no fullscreen ad
            // is showing and the fade has cleared. The flag is set only when ShowAd returns true,
            // so a failed attempt is retried on the next frame.
            if (titlescreenPanelScript.GetPanelState() == PanelScript.EState.Open && !AdControllerScript.instance.IsDisplayingFullscreenAd() && FadePanelScript.instance.state == FadePanelScript.EState.Off && !hasDisplayedStartupAd &&
                DramemexAdPanelScript.instance.ShowAd()) {

                hasDisplayedStartupAd = true;
            }

            // Escape, which is also the Android back button, quits only from a fully open title
            // screen.
            if (Input.GetKeyDown(KeyCode.Escape) && (titlescreenPanelScript.GetPanelState() == PanelScript.EState.Open)) {
                Application.Quit();
            }
            break;
            case EGameState.Ingame:
            if (panelTransitionComplete) {
                scoreDisplay.SetState(UIBarSliderScript.EState.MovingOnscreen);
            }

            tokenDisplay.UpdateValue(SaveDataScript.instance.GetTokens(), tokenAwardText, true);

            int score = GameSceneScript.instance.Score();
            // Forwarded only on change; for example, scores 10, 10, 12 on three frames send 10 and
            // then 12.
            if (score != lastScoreDisplayed) {
                lastScoreDisplayed = score;
                if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive) {
                    SkillzWrapperScript.instance.UpdatePlayerScore(score);
                }
            }

            // A score of 0 shows an empty label rather than "0".
            scoreLabel.text = score != 0 ? score.ToString() : string.Empty;

            // Unscaled time keeps the limit counting even if Time.timeScale is 0 or changed by
            // SetTimeScale.
            gameTime += Time.unscaledDeltaTime;
            // GamePrematureEnd is called on every frame past the limit until the scene reports
            // game over.
            if (maxGameTime != 0 && gameTime >= maxGameTime) {
                GameSceneScript.instance.GamePrematureEnd();
            }

            if (GameSceneScript.instance.IsGameOver()) {
                SetState(EGameState.LevelEnd);
            }

            break;
            case EGameState.LevelEnd:
            if (panelTransitionComplete) {
                scoreDisplay.SetState(UIBarSliderScript.EState.MovingOnscreen);
            }

            // Repeats the earned-token animation if tokens arrive during LevelEnd, then raises
            // tokensBeforePlay so each gain animates once. For example, with 50 before and 55 now,
            // the display jumps to 50, counts to 55 with "NEW", and tokensBeforePlay becomes 55.
            int tokensEarnt = SaveDataScript.instance.GetTokens() - tokensBeforePlay;
            if (tokensEarnt > 0) {
                tokenDisplay.SetValue(tokensBeforePlay);
                tokenDisplay.UpdateValue(tokensBeforePlay + tokensEarnt, "NEW", true);
                tokensBeforePlay += tokensEarnt;
            }

            // In Exclusive mode, once the scene has finished clearing up, an interstitial is tried
            // if the play counter allows, and then the wait flag is dropped. The score is
            // submitted on a later frame when no fullscreen ad is showing, and only once.
            if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive && !GameSceneScript.instance.IsClearingUp()) {
                if (skillWaitForInterstitial || AdControllerScript.instance.IsDisplayingFullscreenAd()) {
                    // wait for the ad to finish
                    if (skillWaitForInterstitial && playsTillNextInterstitialAd <= 0) {
                        if (AdControllerScript.instance.DisplayInterstitialAd()) {
                            ResetAdIntervalCounters();
                        }
                    }
                    skillWaitForInterstitial = false;

                } else {
                    if (skillzScoreToSubmit) {
                        SkillzWrapperScript.instance.FinishTournament(skillzScore);
                        skillzScoreToSubmit = false;
                    }
                }
            }

            break;
            case EGameState.Shop:
            // Keeps the token display in step with the saved total while in the shop.
            tokenDisplay.UpdateValue(SaveDataScript.instance.GetTokens(), string.Empty, true);
            break;
            case EGameState.DramemexGames:
            break;
        }
    }
   
    void OnFontTextureRebuilt (Font changedFont) {
        if (changedFont != mainFont) {
            return;
        }
    }

    /// <summary>
    /// Requests signs, digits and capitals at sizes 240, 105, 100 and 48, so the dynamic font
    /// textures hold those glyphs. Unity may discard glyphs when it rebuilds a dynamic font
    /// texture, so this runs every frame as well as in Awake.
    /// </summary>
    void CacheFonts () {
        mainFont.RequestCharactersInTexture("+-0123456789", 240);
        mainFont.RequestCharactersInTexture("+-0123456789", 105);
        mainFont.RequestCharactersInTexture(":+-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZdays", 100);
        mainFont.RequestCharactersInTexture("+-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", 48);

        if (customFont) {
            customFont.RequestCharactersInTexture("+-0123456789", 240);
            customFont.RequestCharactersInTexture("+-0123456789", 105);
            customFont.RequestCharactersInTexture(":+-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZdays", 100);
            customFont.RequestCharactersInTexture("+-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", 48);
        }
    }

    bool UpdateDesiredPanel () {
        // open desired panel after current panel ends their transition. Return true when complete
        PanelScript desiredPanel = null;
        // Loading and Ingame have no case, so they want no panel and all panels get closed.
        switch (state) {
            case EGameState.LevelEnd:
            // The continue panel is chosen only when continuing is allowed and it reports at least
            // one valid option.
            if (allowContinue && continuePanelScript.AnyValidOptions()) {
                desiredPanel = continuePanelScript;
            } else {
                desiredPanel = levelEndPanelScript;
            }
            break;
            case EGameState.DramemexGames:
            desiredPanel = dramemexGamesPanelScript;
            break;
            case EGameState.Shop:
            desiredPanel = shopPanelScript;
            break;
            case EGameState.Title:
            desiredPanel = titlescreenPanelScript;
            break;
        }

        // Reset every frame and set again while any close or open is pending; OnDramemexPress
        // refuses input while it is true.
        panelTransitioning = false;
        if (desiredPanel == null) {
            // go to blank state
            if (!AllPanelsClosed()) {
                panelTransitioning = true;
                foreach (PanelScript panel in allPanels) {
                    // Panels already Closed or Closing are skipped, so Close is not repeated for
                    // them.
                    if ((panel.GetPanelState() != PanelScript.EState.Closed) && (panel.GetPanelState() != PanelScript.EState.Closing)) {
                        panel.Close();
                    }
                }
                return false;
            } else {
                return true;
            }
        } else {
            // not blank state
            if (desiredPanel.GetPanelState() != PanelScript.EState.Open) {
                panelTransitioning = true;
                // The desired panel opens only after every panel, itself included, is Closed; that
                // frame is the only case in this branch that returns true.
                if (AllPanelsClosed()) {
                    if (desiredPanel.GetPanelState() != PanelScript.EState.Opening) {
                        desiredPanel.Open();
                    }
                    return true;
                } else {
                    foreach (PanelScript panel in allPanels) {
                        if ((panel != desiredPanel) && (panel.GetPanelState() != PanelScript.EState.Closed) && (panel.GetPanelState() != PanelScript.EState.Closing)) {
                            panel.Close();
                        }
                    }
                    return false;
                }
            }
        }

        // Reached when the desired panel is already Open.
        return false;
    }

    /// <summary>
    /// Runs ExitState while the old state is still stored, then the entry work for newState, and
    /// only then stores it, so entry code that reads state sees the previous one. Setting the
    /// current state again reruns both the exit and the entry work.
    /// </summary>
    public void SetState (EGameState newState) {
        ExitState(newState);

        if (Debug.isDebugBuild) {
            Debug.Log("GameControllerScript SetState: " + newState.ToString());
        }

        switch (newState) {
            case EGameState.Loading:
            FadePanelScript.instance.SetState(FadePanelScript.EState.On);
            SaveDataScript.instance.LoadLevelNumber(0, true);
            break;
            case EGameState.Title:
            // Token total at the title screen; LevelEnd subtracts it from the current total to
            // find the tokens earned in the round.
            tokensBeforePlay = SaveDataScript.instance.GetTokens();
            titleBestLabel.text = "BEST " + SaveDataScript.instance.GetScore().ToString();
            GameSceneScript.instance.ShopItemActive(SaveDataScript.instance.GetActiveItem());
            break;
            case EGameState.Ingame:
            if (MusicControllerScript.instance.ClipForMusic(EMusic.IngameMusic) != null) {
                MusicControllerScript.instance.PlayMusic(EMusic.IngameMusic);
            }
            resultLabel.gameObject.SetActive(false);
            skillzScoreToSubmit = false;
            // Banners are enabled on entering play only if the config allows them on the first
            // play; entering LevelEnd enables them in any case.
            if (DramemexConfigControllerScript.instance.BannersOnFirstPlay()) {
                AdControllerScript.instance.EnableBannerAds(true);
            }
            break;
            case EGameState.LevelEnd:
            int score = GameSceneScript.instance.Score();
            int bestScore = SaveDataScript.instance.GetScore();
            scoreLabel.text = score.ToString();
            lastScoreDisplayed = score;

            resultLabel.gameObject.SetActive(true);

            SocialControllerScript social = SocialControllerScript.instance;

            // Arriving at LevelEnd any other way, such as popping back from the games menu, does
            // not resubmit, although the record check and token animation run again.
            bool submit = (state == EGameState.Ingame); // only submit score if not skipping
            if (submit) {
                if (social) {
                    social.SubmitLatestScore(score);
                }
                if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive) {
                    skillzScore = score;
                    skillzScoreToSubmit = true;
                    skillWaitForInterstitial = true;
                }
            }

            // Compared with the saved best as read above; an equal score is not a record, so 40
            // against a best of 40 shows "BEST 40".
            if (score > bestScore) {
                resultLabel.text = "NEW RECORD";
                if (social) {
                    social.SubmitBestScore(score);
                }
            } else {
                resultLabel.text = "BEST " + bestScore.ToString();
            }

            // Animates the tokens earned since the Title snapshot; for example, 50 before and 53
            // now shows 50 counting up to 53 with "NEW".
            int tokensEarnt = SaveDataScript.instance.GetTokens() - tokensBeforePlay;
            if (tokensEarnt > 0) {
                tokenDisplay.SetValue(tokensBeforePlay);
                tokenDisplay.UpdateValue(tokensBeforePlay + tokensEarnt, "NEW", true);
            }

            AdControllerScript.instance.EnableBannerAds(true);
            break;
            case EGameState.Shop:
            // ExitState restores gameTimeScale when leaving this state.
            Time.timeScale = 0;
            break;
            case EGameState.DramemexGames:
            Time.timeScale = 0;
            globalPanelScript.OnOpenedGamesMenu();
            break;
        }

        state = newState;
    }

    /// <summary>
    /// Undoes the current state's side effects before SetState enters nextState.
    /// </summary>
    void ExitState (EGameState nextState) {
        switch (state) {
            case EGameState.Title:
            break;
            case EGameState.Ingame:
            // Going straight to LevelEnd keeps the score bar on screen so the final score stays
            // visible.
            if (nextState != EGameState.LevelEnd) {
                scoreDisplay.SetState(UIBarSliderScript.EState.MovingOffscreen);
            }
            if (displayingTutorial) {
                HideTutorial();
            }
            break;
            case EGameState.LevelEnd:
            scoreDisplay.SetState(UIBarSliderScript.EState.MovingOffscreen);
            // Outside skillz mode, an interstitial is tried only when going from results to the
            // title with the play counter used up. The counters are refilled only if an ad
            // actually displayed, so the next return tries again.
            if (nextState == EGameState.Title) {
                if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.None) {
                    if (playsTillNextInterstitialAd <= 0) {
                        if (AdControllerScript.instance.DisplayInterstitialAd()) {
                            ResetAdIntervalCounters();
                        }
                    }
                }
            }
            break;
            case EGameState.Shop:
            Time.timeScale = gameTimeScale;
            tokenDisplay.UpdateValue(SaveDataScript.instance.GetTokens(), string.Empty, true);
            break;
            case EGameState.DramemexGames:
            Time.timeScale = gameTimeScale;
            break;
        }
    }

    
    /// <summary>
    /// Saves the current state before switching so PopState can return to it; pushes can nest.
    /// </summary>
    public void PushState (EGameState newState) {
        stateStack.Add(state);
        SetState(newState);
    }

    /// <summary>
    /// Ignored outside Ingame. The sprite goes on the tutorial bar's button, inactive children
    /// included, and leaving Ingame hides it again through HideTutorial.
    /// </summary>
    public void DisplayTutorial (Sprite tutorial) {
        if (state != EGameState.Ingame) {
            return;
        }
        displayingTutorial = true;
        UIButton button = globalPanelScript.tutorialBar.GetComponentInChildren<UIButton>(true);
        button.normalSprite2D = tutorial;
        globalPanelScript.tutorialBar.SetState(UIBarSliderScript.EState.MovingOnscreen);
    }

    public void HideTutorial () {
        displayingTutorial = false;
        globalPanelScript.tutorialBar.SetState(UIBarSliderScript.EState.MovingOffscreen);
    }

    public bool IsTutorialDisplayed () {
        return displayingTutorial;
    }

    /// <summary>
    /// SetState runs before the entry is removed, which works because SetState does not touch
    /// stateStack; with an empty stack this only logs.
    /// </summary>
    public void PopState () {
        if (stateStack.Count <= 0) {
            Debug.Log("PopState: Error no state to pop");
            return;
        }
        SetState(stateStack[stateStack.Count - 1]);
        stateStack.RemoveAt(stateStack.Count - 1);
    }

    /// <summary>
    /// Closing counts as not closed; an empty panel list counts as all closed.
    /// </summary>
    public bool AllPanelsClosed () {
        foreach (PanelScript panel in allPanels) {
            if (panel.GetPanelState() != PanelScript.EState.Closed) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts a round only from Title: it stores the optional time limit (0 for none), counts the
    /// play, takes one play off each ad counter, enters Ingame and starts the game scene. In
    /// Exclusive mode a call from LevelEnd first sets up the intro, moves to Title and then
    /// continues into the round in the same call.
    /// </summary>
    public void StartGame (float maxTime = 0) {
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive) {
            if (state == EGameState.LevelEnd) {
                backgroundSprite.sprite2D = backgroundTextures[RandomExt.Range(0, backgroundTextures.Length, false)];
                if (numberOfPlaysThisSession == 0) {
                    if (GameSceneScript.instance.GetState() != GameSceneBaseScript.EState.IntroOnStart) {
                        GameSceneScript.instance.SetState(GameSceneBaseScript.EState.IntroOnStart);
                    }
                } else {
                    if (GameSceneScript.instance.GetState() != GameSceneBaseScript.EState.Intro) {
                        GameSceneScript.instance.SetState(GameSceneBaseScript.EState.Intro);
                    }
                }
                SetState(EGameState.Title);

            }
        }
        if (state == EGameState.Title) {
            maxGameTime = maxTime;
            gameTime = 0;

            numberOfPlaysThisSession++;
            playsTillNextInterstitialAd--;
            playsTillNextVideoAd--;
            SetState(EGameState.Ingame);
            GameSceneScript.instance.SetState(GameSceneBaseScript.EState.Start);
            if (SaveDataScript.instance.GetActiveItem() != null) {
                FlurryControllerScript.instance.LogEventWithParameters("StartGame", "ShopItem", SaveDataScript.instance.GetActiveItem());
            } else {
                FlurryControllerScript.instance.LogEventWithParameters("StartGame", "ShopItem", "NoItem");
            }
        }
    }

    /// <summary>
    /// Counts as paused while scaled time is stopped, the fade is in any state but Off, or an alert
    /// is showing.
    /// </summary>
    public bool IsPaused() {
        return Time.timeScale == 0 || FadePanelScript.instance.state != FadePanelScript.EState.Off || AlertPanelScript.instance.state != AlertPanelScript.EState.Off;
    }

    public EGameState GetState() {
        return state;
    }

    /// <summary>
    /// Ignored mid-transition so the state stack cannot change while panels animate; otherwise
    /// toggles between pushing the games menu and popping back.
    /// </summary>
    public void OnDramemexPress () {
        if (panelTransitioning) {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click);
        if (state == EGameState.DramemexGames) {
            PopState();
        } else {
            PushState(EGameState.DramemexGames);
        }
    }

    /// <summary>
    /// Returns true only when the video counter has run out and a video is ready. If it has run out
    /// with no video ready, the interstitial counter is zeroed so the next qualifying exit to the
    /// title tries an interstitial, and the video counter is refilled.
    /// </summary>
    public bool ShouldVideoAdOptionAppear () {
        bool videoReady = AdControllerScript.instance.VideoAdReady();

        if (playsTillNextVideoAd <= 0) {
            if (videoReady) {
                return true;
            } else {
                playsTillNextInterstitialAd = 0; // reset this timer as no ad is ready for the video ad to display so we should display an interstitial if waiting for it
                playsTillNextVideoAd = DramemexConfigControllerScript.instance.AdInterval();
            }
        }

        return false;
    }

    /// <summary>
    /// Always stores the scale, but applies it now only outside Shop and the games menu; leaving
    /// those states applies it.
    /// </summary>
    public void SetTimeScale(float timeScale) {
        gameTimeScale = timeScale;
        if (state != EGameState.Shop && state != EGameState.DramemexGames) {
            Time.timeScale = gameTimeScale;
        }
    }

    /// <summary>
    /// Refills only the video counter, leaving the interstitial counter running.
    /// </summary>
    public void OfferedVideoOption() {
        playsTillNextVideoAd = DramemexConfigControllerScript.instance.AdInterval();
    }

    /// <summary>
    /// With an AdInterval of 3, the video option may appear after 3 more plays and an interstitial
    /// after 4, since StartGame takes one from each counter per play.
    /// </summary>
    public void ResetAdIntervalCounters() {
        playsTillNextVideoAd = DramemexConfigControllerScript.instance.AdInterval();
        playsTillNextInterstitialAd = DramemexConfigControllerScript.instance.AdInterval() + 1;
    }

    /// <summary>
    /// Awards nothing in Exclusive mode. Otherwise the amount is multiplied by the config
    /// multiplier, so 5 tokens with a multiplier of 2 adds 10. With displayUpdate false the display
    /// jumps straight to the new total; otherwise the current state's Update animates toward it.
    /// </summary>
    public void AwardTokens(int number, string awardText, bool displayUpdate = true) {
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive) {
            return;
        }
        SaveDataScript.instance.SetTokens(SaveDataScript.instance.GetTokens() + (number * DramemexConfigControllerScript.instance.TokenMultiplier()));
        tokenAwardText = awardText;
        if (!displayUpdate) {
            tokenDisplay.SetValue(SaveDataScript.instance.GetTokens());
        }
        SFXControllerScript.instance.PlaySound(ESound.CollectToken);
    }

    public Sprite GetCurrentBackground () {
        return backgroundSprite.sprite2D;
    }

    public void AllowContinue (bool allow) {
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive) {
            return;
        }
        allowContinue = allow;
    }

    public bool IsContinueAllowed () {
        return allowContinue;
    }

    /// <summary>
    /// Goes through AllowContinue, so LevelEnd then shows the level-end panel rather than the
    /// continue panel.
    /// </summary>
    public void EndGame() {
        GameControllerScript.instance.AllowContinue(false);
    }

    /// <summary>
    /// Resumes play from LevelEnd without counting a new play or touching the ad counters, and
    /// without resetting gameTime, so a time limit keeps running. isContinue is true only during
    /// the two calls here, so code they reach can tell a continue from a fresh start.
    /// </summary>
    public void ContinueGame () {
        if (state == EGameState.LevelEnd) {
            allowContinue = false;
            isContinue = true;
            SetState(EGameState.Ingame);
            GameSceneScript.instance.SetState(GameSceneBaseScript.EState.Start);
            isContinue = false;
        }
    }

    public bool IsContinue () {
        return isContinue;
    }

    /// <summary>
    /// Seconds played since StartGame and the time limit, where 0 means no limit.
    /// </summary>
    public void GetGameTime(out float time, out float maxTime) {
        time = gameTime;
        maxTime = maxGameTime;
    }
}
