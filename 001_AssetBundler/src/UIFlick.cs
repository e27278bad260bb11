/*
 * Detects a quick swipe. Drag deltas are summed from press to release, and if the average speed
 * beats the threshold, an OnFlick message with a direction goes to delegateObject.
 */
using UnityEngine;

public class UIFlick : MonoBehaviour
{
    public enum Direction
    {
        Left,
        Right
    }

    private float startTime;
    private Vector2 delta;
    public GameObject delegateObject;

    // Minimum drag speed for a flick
    public float threshold = 400.0f;

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            startTime = Time.time;
            delta = Vector2.zero;
        }
        else
        {
            var time = Time.time - startTime;
            // Speed is total drag distance over press duration; for example, 200 units in 0.25 s
            // gives 800, above the default 400.
            if (delta.magnitude / time > threshold)
            {
                // A negative net x reports Left; zero or positive reports Right.
                Flicked(delta.x < 0.0f);
            }
        }
    }

    private void OnDrag(Vector2 delta)
    {
        this.delta += delta;
    }

    private void Flicked(bool direction)
    {
        if (delegateObject == null)
        {
            return;
        }

        if (direction)
        {
            delegateObject.SendMessage("OnFlick", Direction.Left);
        }
        else
        {
            delegateObject.SendMessage("OnFlick", Direction.Right);
        }
    }
}
