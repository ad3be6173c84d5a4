/*
 * Slides one UI element between two resting places. Its local position at Awake counts as
 * onscreen, and the offscreen position lies one parent-widget width or height away on the chosen
 * side; the Fade side changes alpha instead. SetState snaps straight to a resting state or starts
 * an NGUI tween for a moving state, and the tween's finish callback then sets the matching resting
 * state. Each frame, Update recalculates the offscreen position if the parent widget changed size
 * and reapplies the resting position, leaving moving states to the tween.
 */
using UnityEngine;


public class UIBarSliderScript : MonoBehaviour
{
    #region Types
    
    //------------------------------------------------------------------------------------------------------------------
    public enum ESide
    {
        Left,
        Right,
        Top,
        Bottom,
        Fade,
    }

    //------------------------------------------------------------------------------------------------------------------
    public enum EState
    {
        Invalid,
        Offscreen,
        MovingOnscreen,
        MovingOffscreen,
        Onscreen,
    }

    #endregion

    /// <summary>
    /// Passed to the tweens as their duration in seconds, so a larger value gives a slower slide or
    /// fade.
    /// </summary>
    public float speed = 0.25f;
    public ESide side;
    public bool matchParentSize;



    /// <summary>
    /// Starts as Invalid, the enum's default, so the SetState(Offscreen) call in Awake is not
    /// skipped by the same-state check.
    /// </summary>
    private EState state;
    private Vector3 positionOnscreen;
    private Vector3 positionOffscreen;

    /// <summary>
    /// Parent size at the last calculation; UpdateSize compares the parent against it to detect a
    /// resize.
    /// </summary>
    private int parentWidgetWidth;
    private int parentWidgetHeight;

    private UIRect uiRect;


    void Awake()
    {
        this.uiRect = this.GetComponent<UIRect>();

        // The design-time position becomes the onscreen position and is never changed afterwards;
        // offscreen is derived from it.
        this.positionOnscreen = this.transform.localPosition;

        this.CalculatePositions();

        this.SetState(EState.Offscreen);
    }

    void OnEnable()
    {
        if (this.side != ESide.Fade)
        {
            // Searches from the parent upward, so a widget on this object itself is not used.
            // Refreshing its anchors first lets the Update call below measure the current size.
            UIWidget parentWidget = this.transform.parent.GetComponentInParent<UIWidget>();
            
            if (parentWidget != null)
            {
                parentWidget.UpdateAnchors();
            }
        }

        // Calling Update right away snaps the element to its resting position as soon as it is
        // enabled.
        this.Update();
    }

    // Update is called once per frame
    void Update ()
    {

        if (this.side != ESide.Fade)
        {
            this.UpdateSize();
        }

        this.UpdateState();
    }


    void UpdateSize()
    {
        UIWidget parentWidget = this.transform.parent.GetComponentInParent<UIWidget>();

        if (parentWidget != null)
        {
            if (parentWidget.width != this.parentWidgetWidth || parentWidget.height != this.parentWidgetHeight)
            {
                this.CalculatePositions();
            }
        }
    }

    /// <summary>
    /// Example: onscreen x = 100 with a 1080-wide parent and side Left gives offscreen x = -980;
    /// Top with a 1920-high parent adds 1920 to y. With no parent widget, the previous offscreen
    /// position and cached size are kept.
    /// </summary>
    void CalculatePositions()
    {
        UIWidget parentWidget = this.transform.parent.GetComponentInParent<UIWidget>();

        if (parentWidget == null)
        {
            return;
        }

        this.parentWidgetWidth = parentWidget.width;
        this.parentWidgetHeight = parentWidget.height;

        switch (this.side)
        {
            case ESide.Left:
                {
                    this.positionOffscreen = positionOnscreen;
                    this.positionOffscreen.x -= this.parentWidgetWidth;
                }
                break;
            case ESide.Right:
                {
                    this.positionOffscreen = positionOnscreen;
                    this.positionOffscreen.x += this.parentWidgetWidth;
                }
                break;
            case ESide.Top:
                {
                    this.positionOffscreen = positionOnscreen;
                    this.positionOffscreen.y += this.parentWidgetHeight;
                }
                break;
            case ESide.Bottom:
                {
                    this.positionOffscreen = positionOnscreen;
                    this.positionOffscreen.y -= this.parentWidgetHeight;
                }
                break;
            case ESide.Fade:
                {
                    this.positionOffscreen = positionOnscreen;
                }
                break;
        }
    }

    public void SetState(EState newState)
    {
        if (this.state == newState)
        {
            return;
        }

        // Resting states are applied at once. Moving states start a tween that ignores time scale,
        // so it also runs while the game is paused, and the tween calls back into SetState when it
        // finishes.
        switch (newState)
        {
            case EState.Offscreen:
                {
					if (this.side == ESide.Fade)
					{
                        this.uiRect.alpha = 0.0f;
					}
					else
					{
						this.transform.localPosition = this.positionOffscreen;
					}
				}
                break;
            case EState.Onscreen:
                {
					if (this.side == ESide.Fade)
					{
                        this.uiRect.alpha = 1.0f;
					}
					else
					{
						this.transform.localPosition = this.positionOnscreen;
					}
				}
                break;
            case EState.MovingOnscreen:
                {
                    // Asking to move onscreen while already Onscreen returns before the state is
                    // stored, so no tween starts and the state stays Onscreen; MovingOffscreen
                    // from Offscreen works the same way.
                    if (this.state != EState.Onscreen)
                    {
						if (this.side == ESide.Fade)
						{
                            TweenAlpha alphaTween = TweenAlpha.Begin(this.gameObject, this.speed, 1.0f, 0.0f);
                            alphaTween.ignoreTimeScale = true;
                            alphaTween.method = UITweener.Method.EaseInOut;
                            alphaTween.SetOnFinished(this.FinishedMovingOnscreen);
						}
						else
						{
	                        TweenPosition tween = TweenPosition.Begin(this.gameObject, this.speed, this.positionOnscreen);
                            tween.ignoreTimeScale = true;
                            tween.method = UITweener.Method.EaseInOut;
	                        tween.SetOnFinished(this.FinishedMovingOnscreen);
						}
                    }
                    else
                    {
						return;
					}
				}
                break;
            case EState.MovingOffscreen:
                {
                    if(this.state != EState.Offscreen)
                    {
						if (this.side == ESide.Fade)
						{
                            TweenAlpha alphaTween = TweenAlpha.Begin(this.gameObject, this.speed, 0.0f, 0.0f);
                            alphaTween.ignoreTimeScale = true;
                            alphaTween.method = UITweener.Method.EaseInOut;
                            alphaTween.SetOnFinished(this.FinishedMovingOffscreen);
						}
						else
						{
	                        TweenPosition tween = TweenPosition.Begin(this.gameObject, this.speed, this.positionOffscreen);
                            tween.ignoreTimeScale = true;
                            tween.method = UITweener.Method.EaseInOut;
	                        tween.SetOnFinished(this.FinishedMovingOffscreen);
						}
                    }
                    else
                    {
                        return;
                    }
				}
                break;
        }

        this.state = newState;
    }


    void UpdateState()
    {
        // Only resting states are reapplied each frame. This holds the element in place and
        // follows any recalculated offscreen position; moving states are left to their tween.
        switch (this.state)
        {
            case EState.Offscreen:
                {
					if (this.side == ESide.Fade)
					{
                        this.uiRect.alpha = 0.0f;
					}
					else
					{
						this.transform.localPosition = this.positionOffscreen;
					}
				}
                break;
            case EState.Onscreen:
                {
					if (this.side == ESide.Fade)
					{
                        this.uiRect.alpha = 1.0f;
					}
					else
					{
						this.transform.localPosition = this.positionOnscreen;
					}
				}
                break;
        }
    }

    /// <summary>
    /// Tween finish callback; it ends the move by setting the matching resting state.
    /// </summary>
    void FinishedMovingOnscreen()
    {
        this.SetState(EState.Onscreen);
    }

    void FinishedMovingOffscreen()
    {
        this.SetState(EState.Offscreen);
	}

    public EState GetState()
    {
        return this.state;
    }
}
