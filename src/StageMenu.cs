/*
 * Draws an immediate-mode stage-select screen for the current planet: a staggered two-row grid of
 * eight numbered buttons styled by progress, with badges on completed stages, plus back and shop
 * buttons and a badge counter. Textures and skins are loaded from Resources on first use and
 * cached in fields. Start fades the camera in, recalculates badge totals and starts menu music.
 * Every navigation path fades out first, then sets TempSceneName to "stageMenu" inside the fade
 * callback before starting the stage or loading another scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageMenu : MonoBehaviour
{
  public GUISkin CompletedSkin;
  public GUISkin DisabledSkin;
  public GUISkin OpenSkin;
  public GUISkin BallSkin;

  AudioSource TapSound;

  /// <summary>
  /// Each cached texture stays null until its getter first runs, so nothing loads for screens that
  /// never draw it.
  /// </summary>
  private Texture2D _tex;
  private Texture2D _back;
  private Texture2D _badget;
  private Texture2D _dimmedbadget;
  private Texture2D _shop;
  /// <summary>
  /// Static, so one loaded skin is shared by every instance and kept across scene loads.
  /// </summary>
  private static GUISkin _transparentSkin;

  private BadgetInfoUI BadgetInfo;

  public Texture2D BgTexture
  {
    get
    {
      if (_tex == null)
      {
        // The path includes the planet, but the result is cached per instance, so a planet change
        // while this menu exists keeps the old background.
        _tex = Resources.Load<Texture2D>("Stages/BG1_" + GameManager.Instance.Planet);
      }
      return _tex;
    }
  }

  public Texture2D BackTexture
  {
    get
    {
      if (_back == null)
      {
        _back = Resources.Load<Texture2D>("Textures/back");
      }
      return _back;
    }
  }

  public Texture2D BadgetTexture
  {
    get
    {
      if (_badget == null)
      {
        _badget = Resources.Load<Texture2D>("Textures/completed_badge_small");
      }

      return _badget;
    }
  }

  public Texture2D DimmedBadgetTexture
  {
    get
    {
      if (_dimmedbadget == null)
      {
        _dimmedbadget = Resources.Load<Texture2D>("Textures/uncomplete_badge_small");
      }

      return _dimmedbadget;
    }
  }

  public Texture2D ShopTexture
  {
    get
    {
      if (_shop == null)
      {
        _shop = Resources.Load<Texture2D>("Textures/shop_icon");
      }

      return _shop;
    }
  }

  private static GUISkin TransparentSkin
  {
    get
    {
      if (_transparentSkin == null)
      {
        _transparentSkin = Resources.Load<GUISkin>("Styles/TransparentSkin");
      }
      return _transparentSkin;
    }
  }

  void OnGUI()
  {
    // A higher GUI.depth draws behind OnGUI output from scripts with lower depth.
    GUI.depth = 10;
    // Background drawn at 60% opacity; the colour is reset straight after so buttons are not
    // dimmed too.
    GUI.color = new Color(1, 1, 1, 0.6f);
    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), BgTexture);
    GUI.color = Color.white;

    // Uses integer division; at 1920x1080 this is min(192, 180) = 180, and it only sizes the back
    // button.
    float buttonSize = Mathf.Min(Screen.width / 10, Screen.height / 6);

    // Stage buttons scale from width only; at width 1920, maxSize 192, margin 38.4, shiftSize 96 +
    // 9.6 = 105.6.
    float maxSize = Screen.width / 10;
    float buttonMargin = maxSize * 0.2f;
    float shiftSize = maxSize / 2 + buttonMargin / 4;

    // The origin is centred on four full button widths and two rows plus one odd-column drop.
    float startX = (Screen.width - 4 * maxSize) / 2;
    float startY = (Screen.height - 2 * maxSize - shiftSize) / 2;

    for (int y = 0; y < 2; y++)
    {
      for (int x = 0; x < 4; x++)
      {
        float curButtonLeft = startX + x * (maxSize - buttonMargin / 2);
        // Columns overlap by half a margin, and odd columns (x = 1, 3) drop by shiftSize, giving a
        // zigzag; stage is numbered row-major, so y = 1, x = 2 gives stage 7.
        float curButtonTop = startY + y * (maxSize + buttonMargin / 4) + x % 2 * shiftSize;
        int stage = y * 4 + x + 1;

        bool isAvailable = false;

        // A stage is playable if already completed, if it is stage 1, if the previous stage is
        // completed, or if all levels are unlocked; anything else is drawn disabled.
        if (GameManager.Instance.SavedData.IsStageCompleted(GameManager.Instance.Planet, stage))
        {
          GUI.skin = CompletedSkin;
          isAvailable = true;
        }
        else if (stage <= 1 || GameManager.Instance.SavedData.IsStageCompleted(GameManager.Instance.Planet, stage - 1) || GameManager.Instance.SavedData.HasUnlockedLevels)
        {
          GUI.skin = OpenSkin;
          isAvailable = true;
        }
        else
        {
          GUI.skin = DisabledSkin;
        }

        // GetStyle returns the skin's own style object, so the font change is applied to that skin
        // each frame.
        var style = GUI.skin.GetStyle("Button");
        style.fontSize = (int)(maxSize * 0.6f);
        style.fontStyle = FontStyle.Bold;

        // Inside the group, rects are relative to the button's top-left corner, which is why the
        // badges use small offsets.
        GUI.BeginGroup(new Rect(curButtonLeft, curButtonTop, maxSize, maxSize));
        // The button is always drawn, and a disabled one still reports clicks; only the
        // availability check stops it starting the stage.
        if (GUI.Button(new Rect(0, 0, maxSize, maxSize), stage.ToString(), style) && isAvailable)
        {
          TapSound.Play();
          // stage is declared inside the loop, so each callback captures its own stage number, not
          // the final loop value.
          Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
          {
            GameManager.Instance.TempSceneName = "stageMenu";
            GameManager.Instance.PlayStage(stage, this);
          });
        }

        // Four badges sit in a vertically centred row at half-badge steps; with maxSize 192 each
        // is 38.4 wide, with left edges at 19.2, 57.6, 96 and 134.4.
        float badgetSize = maxSize / 5;

        if (GameManager.Instance.SavedData.IsStageCompleted(GameManager.Instance.Planet, stage))
        {

          GUI.DrawTexture(new Rect(badgetSize / 2, maxSize / 2 - badgetSize / 2, badgetSize, badgetSize), this.BadgetTexture);

          var bestBudget = GameManager.Instance.SavedData.GetBestBudget(GameManager.Instance.Planet, stage);
          // A badge lights only when a best value is recorded and is at or under the limit; no
          // record means dimmed.
          bool isBudgetBest = bestBudget.HasValue ? bestBudget.Value <= GameManager.Instance.GetBudgetLimit(GameManager.Instance.Planet, stage) : false;

          var bestTime = GameManager.Instance.SavedData.GetBestTime(GameManager.Instance.Planet, stage);
          bool isTimeBest = bestTime.HasValue ? bestTime.Value <= GameManager.Instance.GetTimeLimit(GameManager.Instance.Planet, stage) : false;

          var bestDamage = GameManager.Instance.SavedData.GetBestDamage(GameManager.Instance.Planet, stage);
          bool isDamageBest = bestDamage.HasValue ? bestDamage.Value <= GameManager.Instance.GetDamageLimit(GameManager.Instance.Planet, stage) : false;

          // After the completion badge, the lit-or-dimmed badges follow in the order damage,
          // budget, time.
          GUI.DrawTexture(new Rect(badgetSize / 2 + badgetSize, maxSize / 2 - badgetSize / 2, badgetSize, badgetSize), isDamageBest ? this.BadgetTexture : this.DimmedBadgetTexture);
          GUI.DrawTexture(new Rect(badgetSize / 2 + badgetSize * 2, maxSize / 2 - badgetSize / 2, badgetSize, badgetSize), isBudgetBest ? this.BadgetTexture : this.DimmedBadgetTexture);
          GUI.DrawTexture(new Rect(badgetSize / 2 + badgetSize * 3, maxSize / 2 - badgetSize / 2, badgetSize, badgetSize), isTimeBest ? this.BadgetTexture : this.DimmedBadgetTexture);
        }

        GUI.EndGroup();
      }
    }

    GUI.skin = BallSkin;
    if (GUI.Button(new Rect(buttonMargin, buttonMargin, buttonSize, buttonSize), BackTexture))
    {
      TapSound.Play();
      Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
      {
        GameManager.Instance.TempSceneName = "stageMenu";
        SceneManager.LoadScene("planetMenu");
      });
    }

    // Square of a fifth of the screen height (integer division), placed in the bottom-right corner
    // and inset by buttonMargin.
    float shopSize = Screen.height / 5;
    GUI.skin = TransparentSkin;
    if (GUI.Button(new Rect(Screen.width - shopSize - buttonMargin, Screen.height - shopSize - buttonMargin, shopSize, shopSize), ShopTexture))
    {
      TapSound.Play();

      Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
      {
        GameManager.Instance.TempSceneName = "stageMenu";
        SceneManager.LoadScene("shop");
      });

    }

    if (BadgetInfo == null)
    {
      // Created once with the current total, then fed the total and frame time on every OnGUI
      // pass.
      BadgetInfo = new BadgetInfoUI(GameManager.Instance.TotalBadgets);
    }

    BadgetInfo.DoUI(GameManager.Instance.TotalBadgets, Time.deltaTime, null, null);
  }

  void Start()
  {
    Camera.main.GetComponent<FadeInOut>().FadeIn(null);

    // Runs once on entry, before OnGUI reads TotalBadgets.
    GameManager.Instance.CalcBadgets();

    // Taken from this GameObject; every click handler in OnGUI plays it.
    TapSound = GetComponent<AudioSource>();
    // The music handler may not exist in this scene, so it is checked before use.
    if (MenuMusicHandler.Instance != null)
    {
      MenuMusicHandler.Instance.PlayMusic();
    }
  }

  void Update()
  {
    // Escape does the same as the back button but plays no tap sound.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
      {
        GameManager.Instance.TempSceneName = "stageMenu";
        SceneManager.LoadScene("planetMenu");
      });
    }
  }
}
