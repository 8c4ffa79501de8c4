// Part of the host that stands in for the Unity player: it starts the game and turns the commands
// a player types into pointer and key input, frames and printouts.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Program calls Start once and then Execute for each input line until it returns false; the
    /// only state kept from one command to the next is the pending hold in _held.
    /// </summary>
    public static class Player
    {
        /// <summary>Where a hold keeps pressing until the next command releases it; null when released.</summary>
        private static Vector2? _held;

        public static void Start(string dataFolder)
        {
            // A fixed 1280 by 720 window gives the coordinates typed in commands and the ones Show
            // prints the same frame of reference.
            Screen.SetResolution(1280, 720, false);
            Application.persistentDataPath = dataFolder;
            // The scene builders are registered before the first load, which needs the "menu"
            // builder, and Settle then runs frames until that load and its fade-in are over.
            Scenes.Register();
            EngineLoop.LoadNow("menu");
            Settle();
        }

        /// <summary>Runs one command line; false once the player quits.</summary>
        public static bool Execute(string line)
        {
            // Everything after a '#' is dropped, so "click 10 20 # ok" runs as "click 10 20"; a
            // line that is blank or holds only a comment does nothing and keeps the loop going.
            int hash = line.IndexOf('#');
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { return true; }
            // A hold stays pressed through show and wait, so its frames can be run and watched;
            // any other command first releases it at the held point, which spends one frame.
            if (_held.HasValue && words[0] != "show" && words[0] != "wait")
            {
                Pointer(false, _held.Value.x, _held.Value.y);
                _held = null;
            }
            // Each argument becomes a float, or NaN for a word that is not a number, so the guards
            // below check only the count; a command with the wrong count falls to default and is
            // reported as unknown.
            float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
            switch (words[0])
            {
                case "click" when n.Length == 2:
                    // The press is sent for two frames because InputManager.IsPressing counts a
                    // press only from the frame after it began; with a single down frame the
                    // builder would never see it.
                    Pointer(true, n[0], n[1]);
                    Pointer(true, n[0], n[1]);
                    Pointer(false, n[0], n[1]);
                    break;
                case "hold" when n.Length == 3:
                    // Presses for n[2] frames with a fraction rounded up, so "hold 300 200 2.5"
                    // presses for three frames; returning before Settle leaves the button down for
                    // the next command.
                    for (int i = 0; i < n[2]; i++) { Pointer(true, n[0], n[1]); }
                    _held = new Vector2(n[0], n[1]);
                    return true;
                case "drag" when n.Length == 4:
                    Drag(n[0], n[1], n[2], n[3]);
                    break;
                // The word must name a KeyCode member exactly, since Enum.TryParse without the
                // ignoreCase flag is case-sensitive.
                case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                    EngineLoop.PressKey(key);
                    EngineLoop.Frame();
                    break;
                case "wait" when n.Length == 1:
                    // The cast truncates, so "wait 2.9" runs two frames.
                    Frames((int)n[0]);
                    break;
                case "finish":
                    Finish();
                    break;
                case "show":
                    // Returning here skips Settle, so show runs no frames and leaves a hold
                    // pressed.
                    Console.Write(Show());
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line.Trim());
                    return true;
            }
            // Every command that breaks out of the switch ends here, so the next command and Show
            // see a scene with no load, coroutine or fade still running.
            Settle();
            return true;
        }

        private static void Drag(float x1, float y1, float x2, float y2)
        {
            // As in a click, two down frames at the start point let IsPressing register the press
            // before the pointer moves.
            Pointer(true, x1, y1);
            Pointer(true, x1, y1);
            // One step per 8 pixels of straight-line distance, but at least one: from (100,100) to
            // (200,100) is 100 pixels, which gives 12 steps of about 8.3 pixels; a drag of zero
            // length still makes one step.
            int steps = Math.Max(1, (int)(Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) / 8));
            for (int i = 1; i <= steps; i++) { Pointer(true, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps); }
            Pointer(true, x2, y2);
            Pointer(false, x2, y2);
        }

        private static void Pointer(bool down, float x, float y)
        {
            // Commands count y from the top like GUI rects, while the engine pointer counts it
            // from the bottom: at a height of 720, y 100 becomes 620. Each pointer change gets
            // exactly one frame.
            EngineLoop.SetPointer(down, x, Screen.height - y);
            EngineLoop.Frame();
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++) { EngineLoop.Frame(); }
        }

        /// <summary>Sends the finish's trigger message, as the physics would when the rover reaches it.</summary>
        private static void Finish()
        {
            // This needs a FinishScript and an object named "Chassis", as Scenes.Polygon builds
            // them; in any other scene it prints a message and runs no frame.
            FinishScript finish = (FinishScript)UnityEngine.Object.FindObjectsOfType(typeof(FinishScript)).FirstOrDefault();
            GameObject chassis = GameObject.Find("Chassis");
            if (finish == null || chassis == null) { Console.WriteLine("no finish in this scene"); return; }
            // FinishScript ignores the message unless the game is on and the stage is not yet
            // completed.
            finish.gameObject.SendMessage("OnTriggerEnter2D", chassis.GetComponent<Collider2D>());
            EngineLoop.Frame();
        }

        /// <summary>Runs frames until no scene load, coroutine or fade is under way.</summary>
        public static void Settle()
        {
            int idle = 0;
            // The loop ends after two idle frames in a row or after 1200 frames; a busy or fading
            // frame resets the count, so the sequence busy, idle, busy, idle, idle ends after five
            // frames.
            for (int i = 0; i < 1200 && idle < 2; i++)
            {
                EngineLoop.Frame();
                bool fading = UnityEngine.Object.FindObjectsOfType(typeof(FadeInOut)).Cast<FadeInOut>().Any(f => f.IsFading);
                idle = EngineLoop.Busy || fading ? 0 : idle + 1;
            }
        }

        /// <summary>The scene's name, the GUI of the last frame, the visible sprites and the struts.</summary>
        public static string Show()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("scene " + SceneManager.GetActiveScene().name);
            foreach (EngineLoop.GuiItem item in EngineLoop.Gui)
            {
                // A skin name is shown only for button kinds whose skin is not "default"; line
                // breaks in the content become " / " so each item prints on one line.
                string skin = item.Kind.EndsWith("button") && item.Skin != "default" ? " {" + item.Skin + "}" : string.Empty;
                text.AppendLine("  " + item.Kind + " " + item.Rect + " " + item.Content?.Replace("\n", " / ") + skin + Alpha(item.Alpha));
            }
            Camera camera = Camera.main;
            Rect screen = new Rect(0, 0, Screen.width, Screen.height);
            foreach (SpriteRenderer r in UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Cast<SpriteRenderer>())
            {
                if (camera == null || !r.enabled || r.sprite == null) { continue; }
                // The corners of the sprite's bounds are projected to the screen and y is flipped,
                // which puts sprites in the same top-left frame as GUI rects and commands.
                Vector3 min = camera.WorldToScreenPoint(r.bounds.min), max = camera.WorldToScreenPoint(r.bounds.max);
                Rect rect = new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
                // A sprite is skipped only when it lies wholly off screen; one that is partly
                // visible is still listed.
                if (rect.xMax < 0 || rect.x > screen.width || rect.yMax < 0 || rect.y > screen.height) { continue; }
                text.AppendLine("  sprite " + rect + " " + r.name + " " + r.sprite.name + Alpha(r.color.a));
            }
            // Only four-vertex quads count as struts; each strut's ends are the midpoints of edges
            // 0–1 and 2–3, printed rounded to whole pixels with y flipped.
            foreach (EngineLoop.GlShape shape in EngineLoop.Shapes.Where(s => s.Mode == GL.QUADS && s.Vertices.Count == 4))
            {
                Vector3 a = camera.WorldToScreenPoint((shape.Vertices[0] + shape.Vertices[1]) / 2);
                Vector3 b = camera.WorldToScreenPoint((shape.Vertices[2] + shape.Vertices[3]) / 2);
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  strut ({0:0} {1:0}) - ({2:0} {3:0})", a.x, Screen.height - a.y, b.x, Screen.height - b.y));
            }
            return text.ToString();
        }

        private static string Alpha(float alpha)
        {
            // An opaque value prints nothing; below 1, at most two decimals are printed, so 0.456
            // becomes " (alpha 0.46)".
            return alpha < 1 ? string.Format(CultureInfo.InvariantCulture, " (alpha {0:0.##})", alpha) : string.Empty;
        }
    }
}
