/*
 * Drives the panel shown at the end of a run. Its two bars are registered with PanelScript before
 * the base Start runs, so that the main bar opens first. The leaderboard button is shown each
 * frame whenever leaderboards are supported. Each press handler does nothing unless the panel is
 * fully open.
 */
using UnityEngine;

public class LevelEndPanelScript : PanelScript
{
    public UIBarSliderScript mainBar;
    public UIBarSliderScript optionsBar;

    public GameObject videoButton;
    public GameObject leaderboardButton;

    public override void Start()
    {
        // These lists have to be filled before base.Start, which works on them.
        allBars.Add(mainBar);
        allBars.Add(optionsBar);
        openOrder.Add(mainBar);
        openOrder.Add(optionsBar);

        base.Start();
    }

    public override void Update()
    {
        leaderboardButton.SetActive(SocialControllerScript.instance.IsLeaderboardSupported());

        base.Update();
    }

    public override void Open()
    {
        // Offer tokens for a video every few plays
        videoButton.GetComponent<UIButton>().isEnabled = true;
        // The button is re-enabled on every Open, because a successful video press disabled it.
        // OfferedVideoOption is counted only when the button is actually shown.
        videoButton.SetActive(GameControllerScript.instance.ShouldVideoAdOptionAppear());
        if (videoButton.activeSelf)
        {
            GameControllerScript.instance.OfferedVideoOption();
        }

        base.Open();
    }

    public void OnContinuePress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
        GameControllerScript.instance.SetState(EGameState.Title);
    }

    public void OnVideoPress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);

        if (AdControllerScript.instance.DisplayVideoAd(AdControllerScript.ERewardType.Tokens))
        {
            // The button is disabled only when an ad was really displayed, so each opening gives
            // at most one reward.
            videoButton.GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void OnSharePress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
        SocialControllerScript.instance.Share(GameSceneScript.instance.Score());
    }

    public void OnLeaderboardPress()
    {
        if (GetPanelState() != EState.Open)
        {
            return;
        }

        SFXControllerScript.instance.PlaySound(ESound.Click, 1.0f);
        SocialControllerScript.instance.OpenLeaderboards();
    }
}
