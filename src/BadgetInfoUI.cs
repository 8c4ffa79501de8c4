using UnityEngine;

/// <summary>
/// Shows the badget count in the top-right corner and pulses its icon once each time the count
/// changes.
/// </summary>
public class BadgetInfoUI
{
    private static GUISkin _skin;
    private int _badgets;
    private bool animate;
    private AnimatedRect BadgetRect;

    /// <param name="badgets">Badgets count</param>
    public BadgetInfoUI(int badgets)
    {
        _badgets = badgets;
    }

    private static GUISkin Skin
    {
        get
        {
            if (_skin == null)
            {
                _skin = Resources.Load<GUISkin>("Styles/BadgetSkin");
            }
            return _skin;
        }
    }

    private int Badgets
    {
        get
        {
            return _badgets;
        }
        set
        {
            if (_badgets != value)
            {
                _badgets = value;
                animate = true;
            }
        }
    }

    /// <param name="badgets">Badgets count</param>
    /// <param name="deltaTime">Time between animation frames</param>
    /// <param name="source">Source for clip. Can be null if you don't want to play any sound</param>
    /// <param name="clip">Clip that will be played. Can be null if you don't want to play any sound</param>
    public void DoUI(int badgets, float deltaTime, AudioSource source = null, AudioClip clip = null)
    {
        // The value before this frame's update lets the sound play only on the first frame of a
        // new animation, not on every frame of it.
        bool previousanimate = animate;
        Badgets = badgets;

        // Created lazily because Screen.width is read here, so the icon keeps the screen width
        // seen on the first DoUI call.
        if (BadgetRect == null) { BadgetRect = new AnimatedRect(Screen.width - 44, 12, 32, 32) { IsEnabled = true }; }

        // The label style lives on the shared cached skin, so these settings apply to every user
        // of that skin.
        Skin.label.alignment = TextAnchor.MiddleRight;
        Skin.label.fontSize = 20;
        Skin.label.fontStyle = FontStyle.Bold;
        GUI.skin = Skin;

        GUI.Box(BadgetRect.GetRect(), string.Empty);
        GUI.Label(new Rect(Screen.width -116, 12, 60, 32), Badgets.ToString());

        if (animate)
        {
            BadgetRect.Animate(deltaTime * 8);
            if (!previousanimate && source != null && clip != null) { source.PlayOneShot(clip); }
        }
        // Once the rect reports a finished cycle, both flags are cleared so the next count change
        // can start a new pulse and sound.
        if (BadgetRect.IsAnimated)
        {
            animate = false;
            previousanimate = false;
            BadgetRect.IsAnimated = false;
        }
    }
}
