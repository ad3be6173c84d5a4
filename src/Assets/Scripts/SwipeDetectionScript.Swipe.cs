/*
 * Classifies the current mouse drag. It measures the drag in viewport units from mouseStart,
 * reports its speed and direction, and names a swipe only when the drag is past the threshold and
 * points in a direction that is being detected.
 */
using UnityEngine;


public partial class SwipeDetectionScript
{
    // The drag from mouseStart to the mouse now, in viewport space: a swipe once longer than mouseMoveForSwipe
    private ESwipe CalculateSwipe(out float speed, out Vector2 direction)
    {
        Vector3 mouseNow = Camera.main.ScreenToViewportPoint(Input.mousePosition);

        direction = new Vector2(mouseNow.x - mouseStart.x, mouseNow.y - mouseStart.y);
        float distance = direction.magnitude;

        // A zero press duration gives a speed of 0 rather than dividing by zero.
        speed = pressDuration > 0.0f ? distance / pressDuration : 0.0f;

        if (normaliseDirection && distance > 0.0f)
        {
            direction /= distance;
        }

        if (distance <= mouseMoveForSwipe)
        {
            return ESwipe.None;
        }

        if (!detectLeft && !detectRight && !detectUp && !detectDown)
        {
            return ESwipe.Vector;
        }

        // Ties go to the horizontal test. For example, a drag of (-0.3, 0.3) with detectLeft off
        // returns None, and the vertical directions are never tried.
        if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
        {
            if (direction.x < 0.0f && detectLeft) return ESwipe.Left;
            if (direction.x > 0.0f && detectRight) return ESwipe.Right;
        }
        else
        {
            if (direction.y > 0.0f && detectUp) return ESwipe.Up;
            if (direction.y < 0.0f && detectDown) return ESwipe.Down;
        }

        return ESwipe.None;
    }
}
