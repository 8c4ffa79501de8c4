/*
 * Rectangle that pulses once while enabled. Animate adds step to a phase until it reaches
 * GetAnimationLength, then resets the phase and marks the rectangle animated, which stops further
 * pulses until IsAnimated is cleared. Opacity is 1 only when enabled and either animated or
 * mid-pulse; otherwise it is 0.5.
 */
using UnityEngine;

public class AnimatedRect
{
    private Rect rect;
    private bool animated;
    private float animation;

    public bool IsEnabled;

    public AnimatedRect(float x, float y, float w, float h)
    {
        rect = new Rect(x, y, w, h);
        animation = 0f;
    }

    public static float GetAnimationLength()
    {
        return 4.3982296f;
    }

    public float Opacity
    {
        get
        {
            return IsEnabled && (IsAnimated || animation > 0f) ? 1f : 0.5f;
        }
    }

    public void Animate(float step)
    {
        if (!animated && IsEnabled)
        {
            animation += step;

            if (animation >= GetAnimationLength())
            {
                animation = 0f;
                animated = true;
            }
        }
    }

    public Rect GetRect()
    {
        // Grows the rect equally on every side by a sine-based offset scaled to its width. At
        // phase 0 the offset is 0. With width 100 and the two sines summing to 1, the offset is 5
        // and every side grows by 5.
        float offset = (Mathf.Sin(animation) + Mathf.Sin(animation / 2)) * 0.05f * rect.width;
        return new Rect(rect.x - offset, rect.y - offset, rect.width + offset * 2, rect.height + offset * 2);
    }

    public bool IsAnimated
    {
        get { return animated; }
        set { animated = value; }
    }
}
