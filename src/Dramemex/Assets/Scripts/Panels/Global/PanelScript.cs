/*
 * Drives a panel made of sliding bars through opening and closing. Open activates the object and
 * starts the bars in openOrder one at a time, openStaggerTime seconds apart. The panel becomes
 * Open once every active bar in openOrder reports Onscreen. Close sends every bar in allBars
 * offscreen. When all active bars are Offscreen the panel becomes Closed, any remaining bars are
 * snapped offscreen, and the object is deactivated. Subclasses fill the two protected lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelScript : MonoBehaviour 
{
    public enum EState
    {
        Opening,
        Open,
        Closing,
        Closed
    }

    // Editor public variables.
    public float openStaggerTime;

    // Lists.
    protected List<UIBarSliderScript> allBars = new List<UIBarSliderScript> ();
    /// <summary>
    /// Opening starts only the bars in this list, while closing moves every bar in allBars.
    /// </summary>
    protected List<UIBarSliderScript> openOrder = new List<UIBarSliderScript> ();

    // Private variables.
    float openDelay;
    /// <summary>
    /// Index of the next bar in openOrder to start.
    /// </summary>
    int openOrderIdx;
    EState state;
    
	public virtual void Start () 
    {
        // Entering Closed snaps the bars offscreen and deactivates the panel.
        SetState(EState.Closed);
	}
	
	public virtual void Update () 
    {
        UpdateState();
	}

    void UpdateState ()
    {
        switch (state)
        {
            case EState.Opening:
                // Stagger the opening of the bars.
                if (openOrderIdx < openOrder.Count)
                {
                    // With openStaggerTime 0.1 and three bars, they start at 0, 0.1 and 0.2
                    // seconds in unscaled time.
                    openDelay -= Time.unscaledDeltaTime;

                    if (openDelay <= 0f)
                    {
                        openOrder[openOrderIdx++].SetState(UIBarSliderScript.EState.MovingOnscreen);
                        openDelay = openStaggerTime;
                    }
                }
                else
                {
                    // Test if all open order bars are onscreen.
                    bool allBarsOnscreen = true;
                    
                    foreach (UIBarSliderScript barScript in openOrder)
                    {
                        // Inactive bars are skipped so a hidden bar cannot hold the panel in
                        // Opening.
                        if (barScript.gameObject.activeSelf && barScript.GetState() != UIBarSliderScript.EState.Onscreen)
                        {
                            allBarsOnscreen = false;
                        }
                    }

                    if (allBarsOnscreen)
                    {
                        // This check runs only after every bar has been started.
                        SetState(EState.Open);
                    }
                }
                break;
            case EState.Closing:
                // Test if all bars are now offscreen.
                bool allBarsOffscreen = true;

                foreach (UIBarSliderScript barScript in allBars)
                {
                    if (barScript.gameObject.activeSelf && barScript.GetState() != UIBarSliderScript.EState.Offscreen)
                    {
                        allBarsOffscreen = false;
                    }
                }
                
                if (allBarsOffscreen)
                {
                    SetState(EState.Closed);
                }
                break;
        }
    }

    /// <summary>
    /// Runs the entry action for the new state, then records it; Open has no entry action.
    /// </summary>
    void SetState (EState newState)
    {
        switch (newState)
        {
            case EState.Opening:
                // Move the first bar onscreen in the list, starting the process.
                openOrderIdx = 0;
                
                // Handle panels with empty order.
                if (openOrder.Count > 0)
                {
                    // With an empty openOrder the index stays at 0, which equals Count, so the
                    // next Update passes the empty check and the panel opens.
                    openOrder[openOrderIdx++].SetState(UIBarSliderScript.EState.MovingOnscreen);
                    openDelay = openStaggerTime;
                }
                break;
            case EState.Closed:
                // Ensure there are no missed bars still onscreen.
                foreach (UIBarSliderScript barScript in allBars)
                {
                    // Also catches inactive bars that the closing check skipped.
                    if (barScript.GetState() != UIBarSliderScript.EState.Offscreen)
                    {
                        barScript.SetState(UIBarSliderScript.EState.Offscreen);
                    }
                }

                // Turn panel off.
                gameObject.SetActive(false);
                break;
            case EState.Closing:
                // Close all bars back to the original positions.
                foreach (UIBarSliderScript barScript in allBars)
                {
                    barScript.SetState(UIBarSliderScript.EState.MovingOffscreen);
                }
                break;
        }

        state = newState;
    }

    public virtual void Open ()
    {
        // Activation comes first because Start left the object inactive and Update only runs on
        // active objects.
        gameObject.SetActive(true);
        SetState(EState.Opening);
    }

    public virtual void Close ()
    {
        // Works from any state, so bars not yet started during an opening are also sent offscreen.
        SetState(EState.Closing);
    }

    public EState GetPanelState ()
    {
        return state;
    }
}
