/*
 * Draws a centred box of four rows for the current planet and stage: stage completion, then
 * damage, cost and time, each row with a bright badge when earned and a dim one otherwise. DoUI
 * uses GUI calls, so it must run inside OnGUI. It reads the limits from GameManager and the bests
 * from the saved data, sizes everything from the screen, and lets DrawRow lay out one row at a
 * time. The two badge textures are static, so they are loaded once and shared by every instance.
 */
namespace Assets.Scripts
{
    using UnityEngine;

    /// <summary>
    /// Centred panel with the current stage's four badges and the limit each one asks for.
    /// </summary>
    public class GameBadgetsInfoUI
    {
        private static Texture2D _badget;

        private static Texture2D _dimmedBadget;

        private static Texture2D BadgetTexture
        {
            get
            {
                // The texture loads on first use; if the load returns null the field stays null,
                // and the next access tries again.
                if (_badget == null)
                {
                    _badget = Resources.Load<Texture2D>("Textures/completed_badge_small");
                }

                return _badget;
            }
        }

        private static Texture2D DimmedBadgetTexture
        {
            get
            {
                if (_dimmedBadget == null)
                {
                    _dimmedBadget = Resources.Load<Texture2D>("Textures/uncomplete_badge_small");
                }

                return _dimmedBadget;
            }
        }

        public void DoUI()
        {
            var planet = GameManager.Instance.Planet;
            var stage = GameManager.Instance.Stage;
            var damageLimit = GameManager.Instance.GetDamageLimit(planet, stage);
            var budgetLimit = GameManager.Instance.GetBudgetLimit(planet, stage);
            var timeLimit = GameManager.Instance.GetTimeLimit(planet, stage);

            // Same rule as StageMenu: a badge is earned when a best exists at or under the limit.
            var bestDamage = GameManager.Instance.SavedData.GetBestDamage(planet, stage);
            var bestBudget = GameManager.Instance.SavedData.GetBestBudget(planet, stage);
            var bestTime = GameManager.Instance.SavedData.GetBestTime(planet, stage);

            // Screen.height / 10 is integer division done before the value becomes a float. At
            // 1280 by 720 a row is 72 high, the rows start at y 216 and run from x 320 to 960, and
            // the box adds half a row on every side, giving (284, 180, 712, 360).
            float rowHeight = Screen.height / 10;
            float width = Screen.width / 2;
            var left = (Screen.width - width) / 2f;
            var top = (Screen.height - (rowHeight * 4)) / 2f;

            GUI.Box(new Rect(left - (rowHeight / 2), top - (rowHeight / 2), width + rowHeight, rowHeight * 5), string.Empty);

            // The shared Label style is changed for the rows, so it is put back afterwards.
            var style = GUI.skin.label;
            var oldSize = style.fontSize;
            var oldAnchor = style.alignment;
            // Half the row height makes the text 36 at a height of 720.
            style.fontSize = (int)(rowHeight / 2);
            style.alignment = TextAnchor.MiddleLeft;

            this.DrawRow(left, top, width, rowHeight, GameManager.Instance.SavedData.IsStageCompleted(planet, stage), "Complete the stage");
            this.DrawRow(left, top + rowHeight, width, rowHeight, bestDamage.HasValue && bestDamage.Value <= damageLimit, "Damage <= " + damageLimit);
            this.DrawRow(left, top + (rowHeight * 2), width, rowHeight, bestBudget.HasValue && bestBudget.Value <= budgetLimit, "Cost <= " + budgetLimit);
            this.DrawRow(left, top + (rowHeight * 3), width, rowHeight, bestTime.HasValue && bestTime.Value <= timeLimit, "Time <= " + timeLimit + " s");

            style.fontSize = oldSize;
            style.alignment = oldAnchor;
        }

        private void DrawRow(float left, float top, float width, float height, bool earned, string text)
        {
            // The badge is 80% of the row height and centred in the row vertically; the label
            // starts 1.2 row heights in, which leaves 0.4 of a row between badge and text.
            var badgetSize = height * 0.8f;
            GUI.DrawTexture(new Rect(left, top + ((height - badgetSize) / 2), badgetSize, badgetSize), earned ? BadgetTexture : DimmedBadgetTexture);
            GUI.Label(new Rect(left + (height * 1.2f), top, width - (height * 1.2f), height), text);
        }
    }
}
