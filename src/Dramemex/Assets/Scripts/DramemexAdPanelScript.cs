/*
 * Shows a fading fullscreen promotion whose image, optional caption and link come from
 * DramemexConfigControllerScript, and pauses other advertising while it is up. ShowAd opens it
 * only when the config reports an ad ready and no fullscreen ad is showing. Update fades the panel
 * alpha in unscaled time through Opening, Open, Closing and Closed. The buttons act only while the
 * panel is fully Open, and the end of a close resumes advertising and hides the object.
 */
using UnityEngine;

public class DramemexAdPanelScript : MonoBehaviour 
{
    #region Singleton.
    /// <summary>
    /// Set by the first Awake to run; later copies destroy themselves.
    /// </summary>
    public static DramemexAdPanelScript instance
    {
        get;
        private set;
    }
    #endregion

    enum EState
    {
        Opening,
        Open,
        Closing,
        Closed
    }

    // Public editor variables.
    public UILabel startupText;
    public UITexture adTexture;

    // Properties.
    public float fadeSpeed = 2f;

    // Cache variables.
    EState state;
    UIPanel panel;

	void Awake () 
    {
        // Setup singleton.
        if (DramemexAdPanelScript.instance != null)
        {
            // A duplicate returns before claiming the instance or caching its panel.
            Object.Destroy(gameObject);
            return;
        }

        DramemexAdPanelScript.instance = this;

        panel = GetComponent<UIPanel>();
	}
	
	void Start () 
    {
        // The panel starts closed and inactive, so Update does not run until ShowAd reactivates
        // it.
        state = EState.Closed;
        gameObject.SetActive(false);
    }
	
	void Update () 
    {
        switch (state)
        {
            case EState.Opening:
                // Unscaled time lets the fade run while the game is paused; at fadeSpeed 2 a full
                // fade takes about half a second.
                panel.alpha += Time.unscaledDeltaTime * fadeSpeed;
                if (panel.alpha >= 1f)
                {
                    panel.alpha = 1f;
                    state = EState.Open;
                }
                break;
            case EState.Closing:
                panel.alpha -= Time.unscaledDeltaTime * fadeSpeed;
                if (panel.alpha <= 0f)
                {
                    panel.alpha = 0f;
                    state = EState.Closed;
                    // Undoes the suspension made in ShowAd, before the object is hidden.
                    AdControllerScript.instance.SuspendAllAdvertising(false);
                    gameObject.SetActive(false);
                }
                break;
        }        
	}

    public bool ShowAd ()
    {
        // Returns false so the caller knows nothing was shown.
        if (DramemexConfigControllerScript.instance.AdReadyToDisplay() == false || AdControllerScript.instance.IsDisplayingFullscreenAd())
            return false;

        state = EState.Opening;
        // The fade always starts from fully transparent.
        panel.alpha = 0f;

        adTexture.mainTexture = DramemexConfigControllerScript.instance.adImage;

        gameObject.SetActive(true);

        string infoText = DramemexConfigControllerScript.instance.adInfoText;

        // A null caption hides the label instead of showing stale text.
        startupText.gameObject.SetActive(infoText != null);

        if (infoText != null)
        {
            startupText.text = infoText;
        }

        // The image and caption have already been read, so advancing now does not change what this
        // showing displays.
        DramemexConfigControllerScript.instance.AdvanceAd();
        AdControllerScript.instance.SuspendAllAdvertising(true);
        return true;
    }

    public void PressedCancel ()
    {
        // Presses during either fade are ignored.
        if (state == EState.Open)
        {
            SFXControllerScript.instance.PlaySound(ESound.Click);
            state = EState.Closing;
        }
    }

    public void PressedViewAd ()
    {
        // The panel stays open after the link is opened; only Cancel closes it.
        if (state == EState.Open && DramemexConfigControllerScript.instance.AdReadyToDisplay())
        {
            SFXControllerScript.instance.PlaySound(ESound.Click);
            Application.OpenURL(DramemexConfigControllerScript.instance.adURL);
            FlurryControllerScript.instance.LogEventWithParameters("AdLink", "URL", DramemexConfigControllerScript.instance.adURL);
        }            
    }

    public bool IsAdDisplayed ()
    {
        // Also true while fading in or out.
        return state != EState.Closed;
    }
}
