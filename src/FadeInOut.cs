using System;
using UnityEngine;

/// <summary>
/// Fades the screen to black and back with a full-screen texture. Put it on the camera.
/// </summary>
public class FadeInOut : MonoBehaviour
{
    private const float FadeTime = 0.5f;

    /// <summary>
    /// Darkness from 0 (clear) to 1 (black).
    /// </summary>
    private float _alpha = 0f;

    /// <summary>
    /// 1 while fading out, -1 while fading in, 0 when idle.
    /// </summary>
    private int _direction = 0;

    private Action _callback;

    public bool IsFading { get { return _direction != 0; } }

    public void FadeOut(Action callback)
    {
        // Asked for every frame by some callers, so a running fade out is not restarted.
        if (_direction == 1) { return; }

        _direction = 1;
        _callback = callback;
    }

    public void FadeIn(Action callback)
    {
        _alpha = 1f;
        _direction = -1;
        _callback = callback;
    }

    void Update()
    {
        if (_direction == 0) { return; }

        _alpha = Mathf.Clamp01(_alpha + _direction * Time.deltaTime / FadeTime);
        if (_alpha == 0f || _alpha == 1f)
        {
            // Cleared before the call, so the callback may start the next fade.
            Action callback = _callback;
            _callback = null;
            _direction = 0;
            if (callback != null) { callback(); }
        }
    }

    void OnGUI()
    {
        if (_alpha > 0f)
        {
            // Lowest depth is drawn last, so the fade covers every other GUI.
            GUI.depth = -100;
            Color oldColor = GUI.color;
            GUI.color = new Color(1f, 1f, 1f, _alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.blackTexture);
            GUI.color = oldColor;
        }
    }
}
