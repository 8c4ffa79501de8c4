/*
 * Draws the heads-up text with immediate-mode GUI: health and elapsed time during or after a run,
 * the build cost otherwise, blinking drive hints on early Moon stages, and a level banner for
 * about two seconds. Each DoUI call feeds the raw values through the Budget and Health setters,
 * which move the shown numbers a few units per call using GetDiff, while GameManager.Instance
 * supplies the planet, stage, play state and running time.
 */
namespace Assets.Scripts
{
    using System;
    using UnityEngine;

    public class GameInfoUI
    {
        /// <summary>
        /// Static, so the skin is loaded from Resources once and then shared by every instance.
        /// </summary>
        private static GUISkin _uISkin;

        private int _budget;

        private int _health;

        private float flickingTimer;

        /// <summary>
        /// Counts the one-second wraps of flickingTimer and is never reset here, so the level
        /// banner shows only while it is below 2.
        /// </summary>
        private int flicks;

        private static GUISkin UISkin
        {
            get
            {
                if (_uISkin == null)
                {
                    _uISkin = Resources.Load<GUISkin>("Styles/GameInfoSkin");
                }

                return _uISkin;
            }
        }

        private int Budget
        {
            get
            {
                return _budget;
            }

            // A drop snaps to the new value at once, after which GetDiff returns 0, while a rise
            // counts up on each call. Example: going from 0 toward 10 shows 3, 6, 9, then 10.
            set
            {
                if (_budget > value)
                {
                    _budget = value;
                }

                _budget += GetDiff(_budget, value);
            }
        }

        private int Health
        {
            get
            {
                return _health;
            }

            // Mirror of Budget: a heal snaps up at once, while damage ticks down by 1 or 3 per
            // call and never goes below 0.
            set
            {
                if (_health < value)
                {
                    _health = value;
                }

                _health += GetDiff(_health, value);

                _health = Math.Max(0, _health);
            }
        }

        /// <summary>
        /// Returns the step toward newValue: its sign, tripled when the gap exceeds 3. Example: 5
        /// to 7 gives 1, 5 to 0 gives -3, and equal values give 0.
        /// </summary>
        public int GetDiff(int oldValue, int newValue)
        {
            var diff = newValue - oldValue != 0 ? Math.Sign(newValue - oldValue) : 0;
            if (Mathf.Abs(newValue - oldValue) > 3)
            {
                diff *= 3;
            }

            return diff;
        }

        public void DoUI(float budget, float damage, bool hasWheels)
        {
            GUI.depth = 10;
            Health = 100 - (int)damage;
            Budget = (int)budget;

            float top = 4;
            float width = Screen.width / 2;
            var height = Screen.height / 18;
            // The width is half the screen, so a left edge at a quarter of the screen width
            // centers the label.
            var labelPos = (Screen.width / 2) - (width / 2f);
            var time = GameManager.Instance.GetRunningTime();
            GUI.skin = UISkin;
            var fontStyle = GUI.skin.GetStyle("Label");
            // The style belongs to the shared skin, so this size change persists into later draws
            // that use it.
            fontStyle.fontSize = height;
            var oldColor = GUI.color;

            GUI.color = GameManager.Instance.Planet == GameManager.PLanetType.Mars || GameManager.Instance.Planet == GameManager.PLanetType.Titan ? new Color(
                        .3f,
                        .2f,
                        .2f,
                        1) : Color.white;
            var txt = string.Empty;
            if (GameManager.Instance.IsGameOn || GameManager.Instance.Completed)
            {
                txt += "Health: " + this.Health + "%";
                txt += "  Time: " + time;
            }
            else
            {
                txt = "Cost: " + this.Budget;
            }

            GUI.Label(new Rect(labelPos, top, width, height * 2), txt);

            this.flickingTimer += Time.deltaTime;
            if (this.flickingTimer > 1.0f)
            {
                this.flickingTimer = 0.0f;
                this.flicks++;
            }

            // The flickingTimer > .3f test hides the hints for the first 0.3 s of each second,
            // which makes them blink.
            if (GameManager.Instance.Planet == GameManager.PLanetType.Moon && GameManager.Instance.Stage < 3 && GameManager.Instance.IsGameOn && this.flickingTimer > .3f)
            {
                if (!hasWheels)
                {
                    GUI.Label(
                        new Rect(labelPos, (height * 2) + top, width, height * 1.2f),
                        "Add a motor wheel to drive!");
                }
                else if (GameManager.Instance.Stage == 1 && !InputManager.Instance.IsPressing(false))
                {
                    GUI.Label(
                        new Rect(Screen.width - width, (Screen.height / 2) - (height / 2), width, height * 1.2f),
                        "Press here to drive!");
                }
            }

            GUI.color = oldColor;
            // The banner changes the shared style's size and the GUI color, then restores both so
            // later labels are unaffected.
            if (this.flicks < 2)
            {
                var oldSize = fontStyle.fontSize;
                var oldAnchor = fontStyle.alignment;
                var newSize = Screen.height / 12;
                fontStyle.fontSize = newSize;
                var oldColor2 = GUI.color;
                GUI.color = Color.black;
                GUI.Label(
                    new Rect(0, (Screen.height / 2) - (newSize / 2), Screen.width, newSize * 2),
                    "Level " + GameManager.Instance.Stage,
                    fontStyle);
                fontStyle.fontSize = oldSize;
                GUI.color = oldColor2;
            }
        }
    }
}
