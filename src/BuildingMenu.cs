/*
 * Draws a stage's on-screen controls with Unity's immediate-mode GUI and turns presses into calls
 * on the BuildingHandler and the GameManager singleton. DoMenu has two layouts. While the game is
 * neither on nor completed it offers the build tools: play, trash, undo, remove, the material and
 * tool bar with its rocket count, rocket rotation buttons, and the badgets and map popups.
 * Otherwise it offers restart, back-to-build, next-stage, thrust and a fuel bar. Textures and
 * skins load lazily into static fields shared by every instance, and the levels button is drawn in
 * both layouts.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts;

public class BuildingMenu {

    private float ScreenW;
    private float ScreenH;
    private BuildingHandler Handler;
    private GameBadgetsInfoUI badgetsInfo;
    private MiniMapUI mapUI;

    /// <summary>
    /// Static caches shared by all BuildingMenu instances; each is filled on first read of the
    /// matching property below and reused after that.
    /// </summary>
    private static Texture2D _one = null;
    private static Texture2D _two = null;
    private static Texture2D _three = null;
    private static Texture2D _four = null;
    private static Texture2D _zero = null;
    private static Texture2D _playTex = null;
    private static Texture2D _trashTex = null;
    private static Texture2D _removeTex = null;
    private static Texture2D _undoTex = null;
    private static Texture2D _buildTex = null;
    private static Texture2D _menuTex = null;
    private static Texture2D _steelTexture = null;
    private static Texture2D _springTexture = null;
    private static Texture2D _wheelTexture = null;
    private static Texture2D _rollTexture = null;
    private static Texture2D _rocketTexture = null;
    private static Texture2D _thrustTexture = null;
    private static Texture2D _restartTexture = null;
    private static Texture2D _badgetTexture = null;
    private static Texture2D _fuelTex = null;
    private static Texture2D _mapTexture = null;
    private static Texture2D _levelsTexture = null;
    private static Texture2D _rotateTex = null;
    private static GUISkin _ballskin = null;
    private static GUISkin _rectskin = null;
    private static GUISkin _selectedRectskin = null;
    /// <summary>
    /// Creation time of the menu; DoMenu uses its age to shorten the delay before play starts.
    /// </summary>
    private DateTime menuCreated;

    /// <summary>
    /// Each texture property loads its asset from Resources only while the cached field is null, so
    /// a failed load (null) is simply tried again on the next read.
    /// </summary>
    private static Texture2D NumberOne {
        get {
            if ( _one == null)
                _one = Resources.Load<Texture2D>("Textures/number_one");
            return _one;
        }
    }

    private static Texture2D NumberTwo {
        get {
            if (_two == null)
                _two = Resources.Load<Texture2D>("Textures/number_two");
            return _two;
        }
    }

    private static Texture2D NumberThree {
        get {
            if (_three == null)
                _three = Resources.Load<Texture2D>("Textures/number_three");
            return _three;
        }
    }

    private static Texture2D NumberFour {
        get {
            if (_four == null)
                _four = Resources.Load<Texture2D>("Textures/number_four");
            return _four;
        }
    }

    private static Texture2D NumberZero {
        get {
            if (_zero == null)
                _zero = Resources.Load<Texture2D>("Textures/number_zero");
            return _zero;
        }
    }


    private static Texture2D PlayTexture {
        get {
            if (_playTex == null)
                _playTex = Resources.Load<Texture2D>("Textures/play");
            return _playTex;
        }
    }

    private static Texture2D TrashTexture {
        get {
            if (_trashTex == null)
                _trashTex = Resources.Load<Texture2D>("Textures/trash");
            return _trashTex;
        }
    }

    private static Texture2D RemoveTexture {
        get {
            if  (_removeTex == null)
                _removeTex = Resources.Load<Texture2D>("Textures/erase");
            return _removeTex;
        }
    }

    private static Texture2D UndoTexture {
        get {
            if (_undoTex == null)
                _undoTex = Resources.Load<Texture2D>("Textures/undo");
            return _undoTex;
        }
    }

    private static Texture2D BuildTexture {
        get {
            if (_buildTex == null)
                _buildTex = Resources.Load<Texture2D>("Textures/build");
            return _buildTex;
        }
    }

    private static Texture2D MenuTexture {
        get {
            if (_menuTex == null)
                _menuTex = Resources.Load<Texture2D>("Textures/menu");
            return _menuTex;
        }
    }

    private static Texture2D SteelTexture {
        get {
            if (_steelTexture == null)
                _steelTexture = Resources.Load<Texture2D>("Textures/steelBtn");
            return _steelTexture;
        }
    }

    private static Texture2D SpringTexture {
        get {
            if (_springTexture == null)
                _springTexture = Resources.Load<Texture2D>("Textures/springBtn");
            return _springTexture;
        }
    }

    private static Texture2D WheelTexture {
        get {
            if (_wheelTexture == null)
                _wheelTexture = Resources.Load<Texture2D>("Textures/wheelBtn");
            return _wheelTexture;
        }
    }

    private static Texture2D RollTexture {
        get {
            if (_rollTexture == null)
                _rollTexture = Resources.Load<Texture2D>("Textures/rollBtn");
            return _rollTexture;
        }
    }

    private static Texture2D RocketTexture {
        get {
            if (_rocketTexture == null)
                _rocketTexture = Resources.Load<Texture2D>("Textures/rocket_btn");
            return _rocketTexture;
        }
    }

    private static Texture2D ThrustTexture {
        get {
            if (_thrustTexture == null)
                _thrustTexture = Resources.Load<Texture2D>("Textures/rocket_on");
            return _thrustTexture;
        }
    }

    private static Texture2D RestartTexture {
        get {
            if (_restartTexture == null)
                _restartTexture = Resources.Load<Texture2D>("Textures/replay");
            return _restartTexture;
        }
    }

    private static Texture2D BadgetTexture {
       get {
           if (_badgetTexture == null)
               _badgetTexture = Resources.Load<Texture2D>("Textures/pokaali");
           return _badgetTexture;
       }
    }

    private static Texture2D FuelTex {
        get {
            if (_fuelTex == null)
                _fuelTex = Resources.Load<Texture2D>("Textures/fuel_bar");
            return _fuelTex;
        }
    }

    private static Texture2D MapTexture {
        get {
            if (_mapTexture == null)
                _mapTexture = Resources.Load<Texture2D>("Textures/kartta");
            return _mapTexture;
        }
    }

    private static Texture2D LevelsTexture {
        get {
            if (_levelsTexture == null)
                _levelsTexture = Resources.Load<Texture2D>("Textures/levels");
            return _levelsTexture;
        }
    }

    private static Texture2D RotateTex {
        get {
            if (_rotateTex == null)
                _rotateTex = Resources.Load<Texture2D>("Textures/rotate");
            return _rotateTex;
        }
    }

    /// <summary>
    /// The skins follow the same lazy pattern; DoMenu swaps between them per button to mark the
    /// active tool.
    /// </summary>
    private static GUISkin BallSkin {
        get {
            if (_ballskin == null)
               _ballskin = Resources.Load<GUISkin>("Styles/BallSkin");
            return _ballskin;
        }
    }

    private static GUISkin RectSkin {
        get {
            if (_rectskin == null)
                _rectskin = Resources.Load<GUISkin>("Styles/RectSkin");
            return _rectskin;
        }
    }

    private static GUISkin SelectedRectSkin {
        get {
            if (_selectedRectskin == null)
                _selectedRectskin = Resources.Load<GUISkin>("Styles/SelectedRectSkin");
            return _selectedRectskin;
        }
    }

    /// <summary>
    /// Screen size is stored once here, so DoMenu's layout uses these values rather than the live
    /// screen size; the two popup UIs are created now and drawn only while their buttons are held.
    /// </summary>
    public BuildingMenu(float screenW, float screenH, BuildingHandler handler) {
        ScreenH = screenH;
        ScreenW = screenW;
        Handler = handler;
        badgetsInfo = new GameBadgetsInfoUI();
        mapUI = new MiniMapUI();

        menuCreated = DateTime.Now;
    }

    /// <summary>
    /// GUI calls only work inside an OnGUI pass, and each button test and its action run in the
    /// same call, once per GUI event.
    /// </summary>
    public void DoMenu() {
        GUI.skin = BallSkin;
        // Button side is the smaller of a tenth of the width and a sixth of the height: on
        // 1920x1080 that is min(192, 180) = 180, with a margin of 36.
        float btnSize = Mathf.Min(ScreenW / 10, ScreenH / 6);
        float btnMargin = btnSize * 0.2f;
        // Play delay is 3 seconds minus the menu's age, never below 0.1: pressing play 1.2 s after
        // creation gives 1.8, and after 5 s gives 0.1.
        float delasyt = Mathf.Max(0.1f, 3 - (float)DateTime.Now.Subtract(menuCreated).TotalSeconds);

        // Build layout, used while nothing runs and the stage is not completed.
        if (!GameManager.Instance.IsGameOn && !GameManager.Instance.Completed) {
            if (GUI.Button(new Rect(ScreenW - btnSize - btnMargin, ScreenH / 2 - btnSize / 2, btnSize, btnSize), PlayTexture)) {
                Handler.DelayedGo(delasyt);
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

            if (GUI.Button(new Rect(btnMargin, btnSize + btnMargin * 2, btnSize, btnSize), TrashTexture)) {
                Handler.Clear();
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TrashSound);
            }

            // Undo is drawn only when LastProcesses exists and holds at least one entry.
            if (Handler.LastProcesses != null && Handler.LastProcesses.Count > 0)
            if (GUI.Button(new Rect(btnMargin, ScreenH - btnSize - btnMargin, btnSize, btnSize), UndoTexture)) {
                Handler.Undo();
                Handler.PlayOneShot(Handler.TapSound);
            }

            // Remove is offered only for a selected anchor that is neither a shadow nor fixed.
            if (Handler.SelectedAnchor != null && !Handler.SelectedAnchor.GetComponent<Anchor>().IsShadow && !Handler.SelectedAnchor.GetComponent<Anchor>().IsFixed) {
                if (GUI.Button(new Rect(btnMargin, ScreenH - (btnSize + btnMargin) * 2, btnSize, btnSize), RemoveTexture)) {
                    Handler.DeleteAnchor(Handler.SelectedAnchor);
                    Handler.PlayOneShot(Handler.TapSound);
                }
            }

            // A stage with a positive rocket limit gets a fifth tool button, which widens the
            // centred bar.
            var withRocketStage = GameManager.Instance.GetRocketLimit(GameManager.Instance.Planet, GameManager.Instance.Stage) > 0;

            var menuLength = withRocketStage ? 5 : 4;
            // Centres the bar: five buttons of 180 plus 36 margin take 1080, so on a 1920 width
            // the offset is (1920 - 1080) / 2 = 420.
            var menuOffset = (ScreenW - (btnSize + btnMargin) * menuLength) / 2;
            var menuPos = ScreenH - btnSize - btnMargin;

            // The skin is set before each tool button so the current tool uses SelectedRectSkin;
            // steel and spring both use ActionType.Anchor and differ only by JMaterial.
            GUI.skin = ((Handler.Action == ActionType.Anchor) && (Handler.JMaterial == JointMaterial.Steel)) ? SelectedRectSkin : RectSkin;
            if (GUI.Button(new Rect(menuOffset, menuPos, btnSize, btnSize), SteelTexture)) {
                Handler.Action = ActionType.Anchor;
                Handler.JMaterial = JointMaterial.Steel;
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

            GUI.skin = ((Handler.Action == ActionType.Anchor) && (Handler.JMaterial == JointMaterial.Spring)) ? SelectedRectSkin : RectSkin;
            if (GUI.Button(new Rect(menuOffset + btnSize + btnMargin, menuPos, btnSize, btnSize), SpringTexture)) {
                Handler.Action = ActionType.Anchor;
                Handler.JMaterial = JointMaterial.Spring;
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

            GUI.skin = (Handler.Action == ActionType.Wheel) ? SelectedRectSkin : RectSkin;
            if (GUI.Button(new Rect(menuOffset + (btnSize + btnMargin) * 2, menuPos, btnSize, btnSize), WheelTexture)) {
                Handler.Action = ActionType.Wheel;
                Handler.SelectedAnchor = null;
                GUI.FocusControl("WheelBtn");
                Handler.PlayOneShot(Handler.TapSound);
            }

            GUI.skin = (Handler.Action == ActionType.Roll) ? SelectedRectSkin : RectSkin;
            if (GUI.Button(new Rect(menuOffset + (btnSize + btnMargin) * 3, menuPos, btnSize, btnSize), RollTexture)) {
                Handler.Action = ActionType.Roll;
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

            if (withRocketStage) {
                // Rockets left to place is the stage limit minus the rockets already placed; at
                // zero or below the button and its badge are drawn at 40% alpha.
                var rocketItemNumber = GameManager.Instance.GetRocketLimit(GameManager.Instance.Planet, GameManager.Instance.Stage) - Handler.Rockets.Count;
                GUI.color = rocketItemNumber > 0 ? Color.white : new Color(1,1,1, 0.4f);
                // Inside the group, rects are relative to the button's corner, so the count badge
                // lands in its bottom-right quarter.
                GUI.BeginGroup(new Rect(menuOffset + (btnSize + btnMargin) * 4, menuPos, btnSize, btnSize));
                GUI.skin = (Handler.Action == ActionType.Rocket) ? SelectedRectSkin : RectSkin;
                if (GUI.Button(new Rect(0, 0, btnSize, btnSize), RocketTexture)) {
                    Handler.Action = ActionType.Rocket;
                    Handler.SelectedAnchor = null;
                    Handler.PlayOneShot(Handler.TapSound);
                }

                Texture2D numberTextureToDraw;
                // Only counts 1 to 4 have digit textures; zero, negative and larger counts all
                // show the zero texture.
                switch (rocketItemNumber) {
                    case 1: numberTextureToDraw = NumberOne; break;
                    case 2: numberTextureToDraw = NumberTwo; break;
                    case 3: numberTextureToDraw = NumberThree; break;
                    case 4: numberTextureToDraw = NumberFour; break;
                    default: numberTextureToDraw = NumberZero; break;
                }
                float numberSize = btnSize/4;
                GUI.DrawTexture(new Rect(btnSize - numberSize, btnSize - numberSize, numberSize, numberSize), numberTextureToDraw);
                GUI.EndGroup();
                // Colour is reset so controls drawn later are not faded.
                GUI.color = Color.white;
            }

            GUI.skin = BallSkin;
            // RepeatButton is true only while pressed, so the badgets popup is drawn just for as
            // long as the button is held; the map below works the same way.
            if (GUI.RepeatButton(new Rect(ScreenW - btnMargin - btnSize, btnMargin, btnSize, btnSize), BadgetTexture)) {
                badgetsInfo.DoUI();
            }

            GUI.skin = BallSkin;
            if (GUI.RepeatButton(new Rect(ScreenW - btnMargin - btnSize, ScreenH - btnSize - btnMargin, btnSize, btnSize), MapTexture)) {
                mapUI.DrawMiniMap();
            }

            // Rotation button size follows the live Screen.width, not the ScreenW stored at
            // construction.
            var rotBtnSize = Screen.width / 20;

            if (Handler.Rockets != null)
                foreach (GameObject r in Handler.Rockets) {
                    // Rotation buttons appear only for rockets whose ParentAnchor is the currently
                    // selected anchor.
                    if (Handler.SelectedAnchor != null && r.GetComponent<Rocket>().ParentAnchor == Handler.SelectedAnchor.GetComponent<Anchor>()) {
                        var sPos = Camera.main.WorldToScreenPoint(r.transform.position);
                        // GUI y grows downward while screen points grow upward, hence
                        // Screen.height - sPos.y; this button sits left of the rocket and 1.5
                        // button sizes above it.
                        GUI.BeginGroup(new Rect(sPos.x - rotBtnSize * 1.2f, Screen.height - sPos.y - rotBtnSize * 1.5f, rotBtnSize, rotBtnSize));
                        if (GUI.Button(new Rect(0, 0, rotBtnSize, rotBtnSize), "")) {
                            // Adds 30 to StartRotation and rounds to a whole number before
                            // applying it; the right-hand button subtracts 30.
                            r.GetComponent<Rocket>().SetRotation(Mathf.Round(r.GetComponent<Rocket>().StartRotation + 30));
                        }
                        GUI.DrawTextureWithTexCoords(new Rect(rotBtnSize * 0.05f, rotBtnSize * 0.15f, rotBtnSize * 0.8f, rotBtnSize * 0.7f), RotateTex, new Rect(0, 0, 1, 1));
                        GUI.EndGroup();

                        GUI.BeginGroup(new Rect(sPos.x + rotBtnSize * 0.2f, Screen.height - sPos.y - rotBtnSize * 1.5f, rotBtnSize, rotBtnSize));
                        if (GUI.Button(new Rect(0, 0, rotBtnSize, rotBtnSize), "")) {
                            r.GetComponent<Rocket>().SetRotation(Mathf.Round(r.GetComponent<Rocket>().StartRotation - 30));
                        }
                        // A texture rect of width -1 mirrors the rotate icon horizontally, so the
                        // same texture points the other way.
                        GUI.DrawTextureWithTexCoords(new Rect(rotBtnSize * 0.15f, rotBtnSize * 0.15f, rotBtnSize * 0.8f, rotBtnSize * 0.7f), RotateTex, new Rect(1, 0, -1, 1));
                        GUI.EndGroup();
                    }
                }
        }
        else {
            // Play layout, used while the game is on or the stage is completed; this button and
            // the build button below differ only in the flag passed to Restart.
            if (GUI.Button(new Rect(btnMargin, btnMargin * 2 + btnSize, btnSize, btnSize), RestartTexture)) {
                Handler.Restart(true);
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

                        if (GUI.Button(new Rect(btnMargin, btnMargin * 3 + (btnSize * 2), btnSize, btnSize), BuildTexture)) {
                Handler.Restart(false);
                Handler.SelectedAnchor = null;
                Handler.PlayOneShot(Handler.TapSound);
            }

            // A completed stage goes on to the next one of the planet.
            if (GameManager.Instance.Completed && GameManager.Instance.Stage < GameManager.StagesPerPlanet) {
                if (GUI.Button(new Rect(ScreenW - btnSize - btnMargin, ScreenH / 2 - btnSize / 2, btnSize, btnSize), PlayTexture)) {
                    Handler.PlayOneShot(Handler.TapSound);
                    // The next stage is started inside the fade-out callback, so it loads only
                    // after the fade finishes.
                    Camera.main.GetComponent<FadeInOut>().FadeOut(() => GameManager.Instance.PlayNextStage(Handler));
                }
            }

            // Fuel bar width is btnSize times Fuel / MaxFuel, held at zero for negative fuel: half
            // the fuel gives half a button width; both bar and thrust button fade when fuel is not
            // positive.
            if (Handler.Rockets != null && Handler.Rockets.Count > 0) {
                GUI.color = (GameManager.Instance.Fuel > 0) ? Color.white : new Color(1,1,1, 0.4f);
                GUI.DrawTexture(new Rect(Screen.width / 2 - btnSize / 2, Screen.height - btnSize - btnMargin * 2.5f, btnSize * Mathf.Max(GameManager.Instance.Fuel / GameManager.MaxFuel, 0), btnMargin), FuelTex);
                // Held thrust calls Thrust on each GUI event in which the button reports pressed.
                if (GUI.RepeatButton(new Rect(Screen.width / 2 - btnSize / 2, Screen.height - btnSize - btnMargin, btnSize, btnSize), ThrustTexture)) {
                    Handler.Thrust();
                }
                GUI.color = Color.white;
            }
        }

        GUI.skin = BallSkin;
        // Drawn in both layouts; it stops the game and saves the current stage before fading out
        // to the stageMenu scene.
        if (GUI.Button(new Rect(btnMargin, btnMargin, btnSize, btnSize), LevelsTexture)) {
            Handler.PlayOneShot(Handler.TapSound);
            GameManager.Instance.IsGameOn = false;
            GameManager.Instance.SavedData.SaveStage(Handler, GameManager.Instance.Stage, GameManager.Instance.Planet);
            Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
                 UnityEngine.SceneManagement.SceneManager.LoadScene("stageMenu");
            });
        }
    }
}
