/*
 * Drives the options panel on top of PanelScript. It registers its single bar with the base lists,
 * refreshes button sprites from the sign-in state and save settings, and sends button presses to
 * sound playback, game-state changes, a save reset or external links. Most handlers return early
 * unless the panel is Open, so presses while it is opening or closing are ignored. The Twitter
 * link tries the app first, waits a second, and uses the pause callback to decide whether to fall
 * back to the web page. The last three handlers flip PlayerPrefs flags between 0 and 1.
 */
using UnityEngine;
using System.Collections;

public class OptionsPanelScript : PanelScript
{
    // Public editor variables.
    public UIBarSliderScript optionsBar;
    public UIButton musicButton;
    public UIButton sfxButton;
    public UIButton googlePlayButton;
    public string facebookLink = string.Empty;

    private bool hasAppPaused;
    private bool launchingTwitter;

    public override void Start()
    {
        allBars.Add(optionsBar);

        openOrder.Add(optionsBar);
        googlePlayButton.gameObject.SetActive(true);
        base.Start();
    }

    public override void Update()
    {
        // Swap image once we know if somebody is signed in or not.
        googlePlayButton.normalSprite = SocialControllerScript.instance.authenticated == true ? "UI_button_signout" : "UI_button_signin";
        base.Update();
    }

    void UpdateMusicAndSFXButtons()
    {
        // Set button states, as these are not automatically refreshed.
        musicButton.normalSprite = SaveDataScript.instance.MusicEnabled() == true ? "UI_button_music" : "UI_button_music_off";
        sfxButton.normalSprite = SaveDataScript.instance.SFXEnabled() == true ? "UI_button_sound" : "UI_button_sound_off";
    }

    public override void Open ()
    {
        // Sprites are refreshed before base.Open, so the buttons show the current saved music and
        // sound settings each time the panel opens.
        UpdateMusicAndSFXButtons();
        base.Open();
    }

    // Menu button events.
    public void OnOptionsButton ()
    {
        if (GetPanelState() != EState.Open)
            return;

        SFXControllerScript.instance.PlaySound(ESound.Click);
        GameControllerScript.instance.SetState(EGameState.Ingame);
    }

	public void OnRestart ()
	{
		if (GetPanelState() != EState.Open)
			return;
		
		SFXControllerScript.instance.PlaySound(ESound.Click);
		GameControllerScript.instance.SetState(EGameState.Title);
	}

    public void OnMoreGames ()
    {
        if (GetPanelState() != EState.Open)
            return;

        // Click sound.
        SFXControllerScript.instance.PlaySound(ESound.Click);

        // Open Dramemex games page.
        SocialControllerScript.instance.OpenDramemexGames();
    }

    public void OnFacebookButton ()
    {
        if (GetPanelState() != EState.Open)
            return;

        SFXControllerScript.instance.PlaySound(ESound.Click);
        Application.OpenURL(facebookLink);
    }

    void OnApplicationPause (bool isInPause)
    {
        // Only entering a pause is recorded; resuming does not clear the flag, so it stays set
        // until OpenTwitter reads or resets it.
        if (isInPause)
        {
            hasAppPaused = true;
        }
    }
    
    private void OnTwitterButton ()
    {
        if (GetPanelState() != EState.Open)
            return;

        // The flag stays true for the whole one-second wait in OpenTwitter, so further presses in
        // that window do nothing.
        if (launchingTwitter)
            return;

        SFXControllerScript.instance.PlaySound(ESound.Click);

        FlurryControllerScript.instance.LogEvent("TwitterLink");

        StartCoroutine(OpenTwitter());
    }

    public void OnDeletePress ()
    {
        if (GetPanelState() != EState.Open)
            return;

        // Nothing is deleted here; progress is reset only if the player confirms, and both
        // callbacks check the Open state again.
        AlertPanelScript.instance.Alert("Delete Progress", "Are you sure you want to delete your progress?", OnDeleteConfirm, OnDeleteCancel);
    }

    public void OnDeleteCancel ()
    {
        if (GetPanelState() != EState.Open)
            return;
            
        SFXControllerScript.instance.PlaySound(ESound.Click);
    }

    public void OnDeleteConfirm ()
    {
        if (GetPanelState() != EState.Open)
            return;
        
        SFXControllerScript.instance.PlaySound(ESound.Click);

        SaveDataScript.instance.ResetSaveProgress();

        GameControllerScript.instance.SetState(EGameState.Title);
    }

    private IEnumerator OpenTwitter ()
    {
        launchingTwitter = true;
        // The flag is cleared just before the app URL is opened, so only a pause caused by this
        // launch counts as success.
        hasAppPaused = false;
        Application.OpenURL("twitter:///user?screen_name=dramemex");

        // A pause within this second means the Twitter app took focus; with no pause, the web page
        // opens instead.
        yield return new WaitForSeconds(1f);

        // Only open web-page if we were unable to launch the app.
        if (hasAppPaused)
        {
            hasAppPaused = false;
        }
        else
        {
            Application.OpenURL("https://www.twitter.com/dramemex");
        }

        launchingTwitter = false;
    }

    public void OnWipeSave ()
    {
        // GetInt returns 0 for a missing key, so the first press stores 1 and each later press
        // switches between 0 and 1.
        if (PlayerPrefs.GetInt("WipeSave") == 0)
        {
            PlayerPrefs.SetInt("WipeSave", 1);
        }
        else
        {
            PlayerPrefs.SetInt("WipeSave", 0);
        }
    }

	public void OnAllLevelsComplete ()
	{
		if (PlayerPrefs.GetInt("AllLevelsComplete") == 0)
		{
			PlayerPrefs.SetInt("AllLevelsComplete", 1);
		}
		else
		{
			PlayerPrefs.SetInt("AllLevelsComplete", 0);
		}
	}

    public void OnUnlockWorlds ()
    {
        if (PlayerPrefs.GetInt("AllWorldsComplete") == 0)
        {
            PlayerPrefs.SetInt("AllWorldsComplete", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AllWorldsComplete", 0);
        }
    }
}
