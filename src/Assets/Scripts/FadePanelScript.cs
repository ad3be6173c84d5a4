/*
 * Full-screen colour overlay driven by a four-state machine. SetState applies Off and On at once,
 * hiding the object at zero alpha or showing it at full alpha, while FadeOn and FadeOff only
 * activate it. Update then moves alpha at fadeSpeed per second and switches to On or Off at the
 * ends. Unscaled time keeps fades running while the game's time scale is zero.
 */
using UnityEngine;


public class FadePanelScript : MonoBehaviour
{
    public static FadePanelScript instance { get; private set; }

    public enum EState { Off, On, FadeOn, FadeOff }

    public EState state { get; private set; }

    public Color colour;

    public float fadeSpeed = 1.0f;
    public UI2DSprite fadeImage;

    private float alpha;

    private UIPanel myPanel;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        myPanel = GetComponent<UIPanel>();

        ApplyColour(colour);
    }

    void Start()
    {
        // Deactivates the object, so Update does not run again until another state activates it.
        SetState(EState.Off);
    }

    void Update()
    {
        UpdateState();

        ApplyAlpha(alpha);
    }

    public void SetState(EState newState)
    {
        switch (newState)
        {
            case EState.Off:
            {
                gameObject.SetActive(false);

                myPanel.alpha = alpha = 0.0f;
                break;
            }
            case EState.On:
            {
                gameObject.SetActive(true);

                myPanel.alpha = alpha = 1.0f;
                break;
            }
            case EState.FadeOn:
            {
                // Alpha is not reset here, so a fade starts from the current value; from Off that
                // is 0.
                gameObject.SetActive(true);
                break;
            }
            case EState.FadeOff:
            {
                gameObject.SetActive(true);
                break;
            }
        }

        state = newState;
    }

    void UpdateState()
    {
        switch (state)
        {
            case EState.Off:
            {
                break;
            }
            case EState.On:
            {
                break;
            }
            case EState.FadeOn:
            {
                // Example: with fadeSpeed 2, a fade from 0 reaches 1 in half a second; any
                // overshoot is reset to 1 by SetState(On) before ApplyAlpha runs.
                alpha += Time.unscaledDeltaTime * fadeSpeed;

                if (alpha >= 1.0f)
                {
                    SetState(EState.On);
                }

                break;
            }
            case EState.FadeOff:
            {
                alpha -= Time.unscaledDeltaTime * fadeSpeed;

                if (alpha <= 0.0f)
                {
                    // SetState(Off) deactivates the object, but ApplyAlpha still runs once this
                    // frame with alpha 0.
                    SetState(EState.Off);
                }

                break;
            }
        }
    }

    void ApplyColour(Color newColor)
    {
        fadeImage.color = newColor;
    }

    void ApplyAlpha(float newAlpha)
    {
        myPanel.alpha = newAlpha;
    }
}
