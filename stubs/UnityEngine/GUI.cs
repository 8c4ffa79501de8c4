// Stand-in for Unity's immediate-mode GUI (not Unity's code): controls draw nothing; each one is
// kept for the host to print. A press inside a button makes it hot; the button is true when the
// release comes inside it; a repeat button is true every frame it is held.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
    }

    public enum TextAnchor
    {
        MiddleLeft,
        MiddleRight,
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState hover { get; } = new GUIStyleState();
        public GUIStyleState active { get; } = new GUIStyleState();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle button { get; } = new GUIStyle { name = "button" };
        public GUIStyle label { get; } = new GUIStyle { name = "label" };
        public GUIStyle box { get; } = new GUIStyle { name = "box" };

        public GUIStyle GetStyle(string styleName)
        {
            switch (styleName.ToLowerInvariant())
            {
                case "button": return button;
                case "box": return box;
                default: return label;
            }
        }
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public static class GUI
    {
        private static readonly GUISkin _defaultSkin = new GUISkin { name = "default" };
        private static GUISkin _skin;
        private static readonly Stack<Vector2> _groups = new Stack<Vector2>();

        public static GUISkin skin { get { return _skin ?? _defaultSkin; } set { _skin = value; } }

        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Only stored: unlike Unity, depth does not decide the order in which different scripts'
        /// OnGUI controls are drawn or receive input.
        /// </summary>
        public static int depth { get; set; }

        internal static void BeginFrame()
        {
            _groups.Clear();
            _skin = null;
            color = Color.white;
        }

        public static bool Button(Rect position, string text) { return DoButton(position, text, skin.button, false); }

        public static bool Button(Rect position, Texture image) { return DoButton(position, Name(image), skin.button, false); }

        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, text, style, false); }

        public static bool RepeatButton(Rect position, Texture image) { return DoButton(position, Name(image), skin.button, true); }

        public static bool RepeatButton(Rect position, string text) { return DoButton(position, text, skin.button, true); }

        public static void Label(Rect position, string text) { Record("label", position, text); }

        /// <summary>
        /// The style is ignored, unlike Unity, which lays out and draws the text with it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text); }

        public static void Box(Rect position, string text) { Record("box", position, text); }

        public static void DrawTexture(Rect position, Texture image) { Record("texture", position, Name(image)); }

        /// <summary>
        /// texCoords is ignored; Unity draws only that part of the texture.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            Record("texture", position, Name(image));
        }

        public static void BeginGroup(Rect position)
        {
            Vector2 offset = _groups.Count > 0 ? _groups.Peek() : Vector2.zero;
            _groups.Push(offset + new Vector2(position.x, position.y));
        }

        public static void EndGroup()
        {
            if (_groups.Count > 0) { _groups.Pop(); }
        }

        /// <summary>
        /// Empty: unlike Unity, no control gets keyboard focus.
        /// </summary>
        public static void FocusControl(string name) { }

        private static string Name(Texture image) { return image == null ? "(no texture)" : image.name; }

        private static Rect Record(string kind, Rect position, string content)
        {
            Vector2 offset = _groups.Count > 0 ? _groups.Peek() : Vector2.zero;
            Rect abs = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
            EngineLoop.gui.Add(new EngineLoop.GuiItem { Kind = kind, Rect = abs, Content = content, Alpha = color.a, Skin = skin.name });
            return abs;
        }

        private static bool DoButton(Rect position, string content, GUIStyle style, bool repeat)
        {
            // A button without text shows its style's background, as the planets do.
            if (string.IsNullOrEmpty(content) && style.normal.background != null) { content = style.normal.background.name; }
            Rect abs = Record(repeat ? "repeat" : "button", position, content);
            // Unity gives each control its own ID from the order of calls. Here the ID comes from
            // the rectangle, so two buttons at the same place become hot together and both return
            // true on release.
            int id = HashCode.Combine(abs.x, abs.y, abs.width, abs.height) | 1;
            Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            bool inside = abs.Contains(mouse);

            if (Input.GetMouseButtonDown(0) && GUIUtility.hotControl == 0 && inside) { GUIUtility.hotControl = id; }
            if (GUIUtility.hotControl != id) { return false; }
            if (repeat) { return Input.GetMouseButton(0) && inside; }
            if (Input.GetMouseButtonUp(0))
            {
                GUIUtility.hotControl = 0;
                return inside;
            }
            return false;
        }
    }
}
