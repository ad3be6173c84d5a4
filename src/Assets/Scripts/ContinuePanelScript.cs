/*
 * Panel that offers to continue the current game by watching a video ad or spending tokens, or
 * else to end it. Open decides which buttons show from ad readiness, the no-ads purchase and the
 * token balance compared with the continue price from the config controller. Each press handler
 * ignores input unless the panel is fully Open, plays a click, then calls the game controller.
 * AnyValidOptions repeats Open's checks so callers can tell whether any button would appear.
 */
using UnityEngine;

public class ContinuePanelScript : PanelScript
{
    public UIBarSliderScript continueBar;

    public GameObject videoButton;
    public GameObject tokenButton;
    public UILabel tokenPriceLabel;

    public override void Start()
    {
        // Registered in both base-class lists before base.Start runs.
        allBars.Add(continueBar);
        openOrder.Add(continueBar);

        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Open()
    {
        // Re-enable video button
        videoButton.GetComponent<UIButton>().isEnabled = true;

        // Shown when an ad is ready or when the player owns no-ads, since no-ads players continue
        // without an ad.
        videoButton.SetActive(AdControllerScript.instance.VideoAdReady() || SaveDataScript.instance.GetNoAds());

        // Token button is only available if user has enough tokens
        tokenButton.SetActive(SaveDataScript.instance.GetTokens() >= DramemexConfigControllerScript.instance.TokensForContinue());
        tokenPriceLabel.text = DramemexConfigControllerScript.instance.TokensForContinue().ToString();

        base.Open();
    }

    public void OnVideoPress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        // No-ads players continue at once; otherwise the continue is not triggered here but left
        // to the ad controller, which receives the Continue reward type.
        if (SaveDataScript.instance.GetNoAds())
        {
            GameControllerScript.instance.ContinueGame();
        }
        else if (AdControllerScript.instance.DisplayVideoAd(AdControllerScript.ERewardType.Continue))
        {
            GameControllerScript.instance.ResetAdIntervalCounters();
        }

        // Disabled after either branch, even when the ad fails to show, so repeated taps cannot
        // fire twice; Open enables it again.
        videoButton.GetComponent<UIButton>().isEnabled = false;
    }

    public void OnTokenPress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        // Check tokens again
        if (SaveDataScript.instance.GetTokens() >= DramemexConfigControllerScript.instance.TokensForContinue())
        {
            // Take away tokens
            SaveDataScript.instance.SetTokens(SaveDataScript.instance.GetTokens() - DramemexConfigControllerScript.instance.TokensForContinue());
            SaveDataScript.instance.Save();

            GameControllerScript.instance.ContinueGame();
        }
        else
        {
            // User not enough tokens, goto shop
            GameControllerScript.instance.PushState(EGameState.Shop);
        }
    }

    public void OnEndGame()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
        GameControllerScript.instance.EndGame();
    }

    /// <summary>
    /// True when at least one of the video or token buttons would be shown by Open.
    /// </summary>
    public bool AnyValidOptions()
    {
        return AdControllerScript.instance.VideoAdReady() || SaveDataScript.instance.GetNoAds() || SaveDataScript.instance.GetTokens() >= DramemexConfigControllerScript.instance.TokensForContinue();
    }
}
