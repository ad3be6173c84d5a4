/*
 * Turns mouse-button presses into swipe results once per frame. Update first copies the previous
 * frame's results into the public last* properties and isPressed, then calls UpdateControls to
 * work out new ones. A press is only tracked when the game-state checks pass, and its start point
 * is stored in viewport coordinates. detectOnRelease chooses whether a swipe is evaluated when the
 * button is released or on every frame while it is held. Because of the copy order, callers always
 * see results that are one frame old.
 */
using UnityEngine;


public partial class SwipeDetectionScript : MonoBehaviour
{
    public enum ESwipe
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Vector,
    }

    public enum ECursor
    {
        Off,            // Shows nothing
        StartPos,       // Shows an indicator of where the swipe started
    }

    public bool detectOnRelease;
    public bool detectLeft;
    public bool detectRight;
    public bool detectUp;
    public bool detectDown;
    [Tooltip("Do you want to continue updating after swipe detected")]
    public bool continuousDetection;

    public bool enableCursorControl;
    public ECursor cursorMode;


    [Range(0,1)]
    [Tooltip("Percentage of screen area")]
    public float mouseMoveForSwipe = 0.1f;

    public bool normaliseDirection = true;

    private ESwipe swipeDirection;
    private float swipeSpeed;
    private Vector2 swipeVector;

    private Vector3 mouseStart;
    private bool waitForSwipe;

    private float pressDuration;

    public ESwipe lastSwipeDirection { get; private set; }
    public float lastSwipeSpeed { get; private set; }
    public Vector2 lastSwipeVector { get; private set; }

    public bool isPressed { get; private set; }


    void Start ()
    {
	
	}

	// Update is called once per frame
	void Update ()
    {
        // These copies run before UpdateControls, so the public properties hold the result
        // computed during the previous Update call.
        lastSwipeDirection = swipeDirection;
        lastSwipeSpeed = swipeSpeed;
        lastSwipeVector = swipeVector;
        isPressed = waitForSwipe;

        swipeDirection = UpdateControls(out swipeSpeed, out swipeVector);
	}

    private ESwipe UpdateControls(out float speed, out Vector2 direction)
    {
        if (waitForSwipe)
        {
            // Counts the seconds since the press began; it is reset to zero when a new press
            // starts.
            pressDuration += Time.deltaTime;
        }


        bool stateValid = GameControllerScript.instance != null && GameControllerScript.instance.globalPanelScript.IsDramemexPressed() == false
            && GameControllerScript.instance.IsPaused() == false && GameControllerScript.instance.GetState() == EGameState.Ingame
            && GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.Normal;

        if (Input.GetMouseButtonDown(0) && stateValid)
        {
            // Viewport coordinates run from 0 to 1 whatever the screen resolution.
            mouseStart = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            waitForSwipe = true;
            pressDuration = 0;
        }

        if (enableCursorControl && GameControllerScript.instance != null && GameControllerScript.instance.nguiCamera != null)
        {
            switch (cursorMode)
            {
                case ECursor.Off:
                    {
                        GameControllerScript.instance.globalPanelScript.ShowCursor(false);
                    }
                    break;
                case ECursor.StartPos:
                    {
                        GameControllerScript.instance.globalPanelScript.ShowCursor(waitForSwipe);
                        // Converts the stored viewport start point to screen pixels through the
                        // main camera, then into the NGUI camera's world space, so the cursor sits
                        // over where the press began.
                        GameControllerScript.instance.globalPanelScript.SetCursorPosition(GameControllerScript.instance.nguiCamera.ScreenToWorldPoint(Camera.main.ViewportToScreenPoint(mouseStart))); 
                    }
                    break;
            }
        }
        
        if (detectOnRelease)
        {
            if (waitForSwipe)
            {
                // If the game state becomes invalid while a press is tracked, the press is dropped
                // without any swipe being evaluated.
                if (Input.GetMouseButtonUp(0) || stateValid == false)
                {
                    if (stateValid)
                    {
                        ESwipe swipe = CalculateSwipe(out speed, out direction);
                        // With continuousDetection on, tracking stays armed after a swipe is
                        // reported.
                        if (continuousDetection == false) waitForSwipe = false;
                        return swipe;
                    }
                    else
                    {
                        waitForSwipe = false;
                    }
                }
            }

        }
        else
        {
            // In held mode, CalculateSwipe runs on every frame while tracking. Its first non-None
            // result stops tracking unless continuousDetection is on.
            if (Input.GetMouseButton(0) && stateValid)
            {
                if (waitForSwipe)
                {
                    ESwipe swipe = CalculateSwipe(out speed, out direction);
                    if (swipe != ESwipe.None && continuousDetection == false)
                    {
                        waitForSwipe = false;
                    }
                    return swipe;
                }
                else
                {
                    // The out parameters are the swipeSpeed and swipeVector fields themselves.
                    // While the button stays held after tracking has stopped, the previous frame's
                    // result is returned again, so a detected swipe keeps being reported until
                    // release.
                    speed = swipeSpeed;
                    direction = swipeVector;
                    return swipeDirection;
                }
            }
            else
            {
                // Releasing the button, or losing a valid state, cancels tracking.
                waitForSwipe = false;
            }
        }

        // Every path that has not returned above reports no swipe, with zero speed and a zero
        // vector.
        speed = 0;
        direction = Vector2.zero;
        return ESwipe.None;
    }
    

    public Vector3 SwipeStartViewportPosition()
    {
        return mouseStart;
    }

}
