using UnityEngine;

/// <summary>
/// Pointer input for the builder and the GUI: the primary mouse button or any touch.
/// </summary>
public class InputManager
{
    private static InputManager _instance;

    /// <summary>
    /// Frame in which the current press was first seen, or -1 while nothing is pressed.
    /// </summary>
    private int _pressStartFrame = -1;

    private InputManager()
    {
    }

    public static InputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new InputManager();
            }

            return _instance;
        }
    }

    public Vector2 GetWorldPosition()
    {
        var position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return new Vector2(position.x, position.y);
    }

    /// <summary>
    /// With ignoreGui a press counts only from the frame after it began, because Update runs
    /// before OnGUI gives a pressed button the hot control, and never while a GUI control holds
    /// it. Safe to call several times a frame.
    /// </summary>
    public bool IsPressing(bool ignoreGui = true)
    {
        var isDown = Input.GetMouseButton(0) || Input.touchCount > 0;

        if (!isDown)
        {
            this._pressStartFrame = -1;
            return false;
        }

        if (this._pressStartFrame < 0)
        {
            this._pressStartFrame = Time.frameCount;
        }

        if (!ignoreGui)
        {
            return true;
        }

        return Time.frameCount > this._pressStartFrame && GUIUtility.hotControl == 0;
    }
}
