/*
 * Drives the title screen panel. It hands three or four slider bars to the PanelScript base and
 * shows or hides buttons every frame, depending on the skillzSupport mode and the sign-in state.
 * It also sends button presses on to the sound, social, shop and game controllers. Awake pulls the
 * logo and button art from ConfigCommonScript, Start fills the base lists before calling
 * base.Start(), and Update refreshes the buttons before base.Update(). Each press handler does
 * nothing unless the panel state is Open.
 */
using UnityEngine;
using System;


public class TitlescreenPanelScript : PanelScript
{
    public UIBarSliderScript titleBar;
    public UIBarSliderScript optionsBar;
    public UIBarSliderScript startIconBar;
    public UIBarSliderScript christmasBar;
    public GameObject startGameButton;
    public UI2DSprite titleLogo;
    public UIButton soundButton;
    public UIButton googlePlayButton;
    public UIButton rateButton;
    public UIButton leaderboardButton;
    public UIButton facebookInviteButton;
    public UI2DSprite shopButton;
    public GameObject shopButtonAlert;
    public GameObject timeTillChristmasDisplay;

    /// <summary>
    /// Found once in Awake among the display's children; without a display it stays null and the
    /// countdown update does nothing.
    /// </summary>
    private UILabel timeTillChristmasLabel;


    void Awake()
    {
        // The config singleton may be absent; then the logo, shop image and start icon keep what
        // the scene assigned.
        if (ConfigCommonScript.instance != null)
        {
            this.SetGameLogo(ConfigCommonScript.instance.gameLogo);

            shopButton.sprite2D = ConfigCommonScript.instance.shopButtonImage;

            // The start icon is replaced only when the config supplies an image and the bar has a
            // UI2DSprite to show it.
            if(ConfigCommonScript.instance.startButtonImage != null && startIconBar.GetComponent<UI2DSprite>() != null)
            {
                startIconBar.GetComponent<UI2DSprite>().sprite2D = ConfigCommonScript.instance.startButtonImage;
            }
        }

        if(timeTillChristmasDisplay != null)
        {
            timeTillChristmasLabel = timeTillChristmasDisplay.GetComponentInChildren<UILabel>();
        }
    }

    public override void Start()
    {
        // Bars are added before base.Start() runs; christmasBar is optional, so it goes into both
        // lists only when assigned.
        this.allBars.Add(this.titleBar);
        this.allBars.Add(this.optionsBar);
        this.allBars.Add(this.startIconBar);
        if(christmasBar != null)
        {
            this.allBars.Add(this.christmasBar);
        }
        

        this.openOrder.Add(this.titleBar);
        this.openOrder.Add(this.optionsBar);
        this.openOrder.Add(this.startIconBar);
        if (christmasBar != null)
        {
            this.openOrder.Add(this.christmasBar);
        }

        // Shown by default; in Exclusive mode UpdateButtons hides it again every frame.
        this.googlePlayButton.gameObject.SetActive(true);

        shopButtonAlert.SetActive(ShopPanelScript.instance.CanIAffordToBuySomething());

        this.UpdateChristmasDisplay();

        base.Start();
    }

    public override void Update()
    {
        this.UpdateButtons();

        base.Update();
    }



    /// <summary>
    /// Runs every frame. In Exclusive mode the start, rate and sound controls show only while
    /// skillzActive is false, the Google Play, leaderboard and shop buttons stay hidden, and the
    /// invite button also needs Facebook initialised. Otherwise the Google Play sprite follows
    /// sign-in, the leaderboard follows platform support and the invite button is hidden. Buttons
    /// not set in a branch keep their previous state.
    /// </summary>
    void UpdateButtons()
    {
        if(ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive)
        {
            this.startIconBar.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            this.startGameButton.SetActive(!SkillzWrapperScript.instance.skillzActive);

            rateButton.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            
            soundButton.gameObject.SetActive(!SkillzWrapperScript.instance.skillzActive);
            googlePlayButton.gameObject.SetActive(false);
            leaderboardButton.gameObject.SetActive(false);

            shopButton.gameObject.SetActive(false);

            facebookInviteButton.gameObject.SetActive(FacebookControllerScript.instance.IsInitialised() && !SkillzWrapperScript.instance.skillzActive);

        }
        else
        {
            googlePlayButton.normalSprite = SocialControllerScript.instance.authenticated ? "UI_button_googleplay_out" : "UI_button_googleplay_in";
            this.leaderboardButton.gameObject.SetActive(SocialControllerScript.instance.IsLeaderboardSupported());

            shopButtonAlert.SetActive(ShopPanelScript.instance.CanIAffordToBuySomething());

            facebookInviteButton.gameObject.SetActive(false);
        }

        // Chosen from the saved music flag, which OnSoundButton also copies into the SFX flag.
        this.soundButton.normalSprite = SaveDataScript.instance.MusicEnabled() ? "UI_button_sound_off" : "UI_button_sound";


        this.UpdateChristmasDisplay();
    }

    void UpdateChristmasDisplay()
    {
        // Example: 5 days, 3 h, 7 min and 9 s left gives "5 days", then a new line with "3:07:09";
        // hours are not zero-padded, minutes and seconds are. The display shows only when the
        // config controller exists, allows the countdown and fewer than 24 whole days remain.
        if(timeTillChristmasDisplay != null && timeTillChristmasLabel != null)
        {
            TimeSpan timeToXmas = GetTimeTillChristmas();

            timeTillChristmasDisplay.SetActive(DramemexConfigControllerScript.instance != null && (DramemexConfigControllerScript.instance.ChristmasCountdownSupport() && timeToXmas.Days < 24));
            timeTillChristmasLabel.text = timeToXmas.Days + " days\n" +
                                            timeToXmas.Hours + (timeToXmas.Minutes < 10 ? ":0" : ":") + timeToXmas.Minutes + (timeToXmas.Seconds < 10 ? ":0" : ":") + timeToXmas.Seconds;
        }
    }


    /// <summary>
    /// Counts from local time to midnight on 25 December, so 1 December at 12:00 gives 23 days 12
    /// hours. Once that midnight has passed, next year's date is used, so on Christmas Day the
    /// result is close to a full year.
    /// </summary>
    TimeSpan GetTimeTillChristmas()
    {
        DateTime now = DateTime.Now;
        DateTime xmasDay = new DateTime(now.Year, 12, 25);
        if (now.CompareTo(xmasDay) > 0) xmasDay = xmasDay.AddYears(1);

        return xmasDay - now;
    }


    public void SetGameLogo(Sprite newGameLogo)
    {
        this.titleLogo.sprite2D = newGameLogo;
    }

    public void OnSoundButton()
    {
        // Presses are ignored in any panel state other than Open.
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }

        SaveDataScript.instance.SetMusicEnabled(!SaveDataScript.instance.MusicEnabled());

        if (SaveDataScript.instance.MusicEnabled() == true)
        {
            MusicControllerScript.instance.PlayMusic(EMusic.IngameMusic);
        }
        else
        {
            MusicControllerScript.instance.StopMusic();
        }


        // Sound effects are set to match the new music flag, so one button switches both.
        SaveDataScript.instance.SetSFXEnabled(SaveDataScript.instance.MusicEnabled());

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
    }

    public void OnRatePress()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        SocialControllerScript.instance.OpenRateApp();
    }

    public void OnLeaderboardPress()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        SocialControllerScript.instance.OpenLeaderboards();
    }

    public void OnOpenShopPress()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
        GameControllerScript.instance.PushState(EGameState.Shop);
    }

    public void OnGooglePlayButton()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        // When signed in, it asks for confirmation first, with OnSignOutConfirm and
        // OnSignOutCancel as the alert's callbacks; when signed out, it starts sign-in directly.
        if (SocialControllerScript.instance.authenticated == true)
        {
            AlertPanelScript.instance.Alert("Google Play", "Are you sure you want to sign out of Google Play, your progress, scores and achievements will not be saved", OnSignOutConfirm, OnSignOutCancel);
        }
        else if (SocialControllerScript.instance.authenticated == false)
        {
            SocialControllerScript.instance.GooglePlaySignIn();
        }
    }
    
    public void OnFacebookInvite()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        FacebookControllerScript.instance.FacebookAppInvite();
    }

    private void OnSignOutConfirm()
    {
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        SocialControllerScript.instance.GooglePlaySignOut();

        
    }

    private void OnSignOutCancel()
    {
        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
    }

    public void StartGame()
    {
        if (this.GetPanelState() != PanelScript.EState.Open)
        {
            return;
		}

        // In Exclusive mode the launch call replaces the local game start and plays no click here;
        // otherwise play begins through GameControllerScript with argument 0.
        if (ConfigCommonScript.instance.skillzSupport == ConfigCommonScript.ESkillzSupport.Exclusive)
        {
            SkillzWrapperScript.instance.Launch(true);
        }
        else
        {
            SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

            GameControllerScript.instance.StartGame(0);
        }
    }
}
