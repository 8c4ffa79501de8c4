/*
 * Runs the planet-selection screen with Unity's immediate-mode GUI. Start builds the helper UI
 * objects that OnGUI then uses every GUI pass. OnGUI draws a badge counter, then each planet's
 * progress or an unlock prompt, then the four planet buttons and the back and shop buttons. A
 * planet can be picked once the total badge count reaches its threshold or saved data reports
 * unlocked levels. Each exit (planet, back, shop, Escape) fades the main camera out, and its
 * callback stores "planetMenu" as the temporary scene name before loading the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class PlanetMenu : MonoBehaviour {

  /// <summary>
  /// Badge totals needed per planet; the checks use &gt;=, so exactly 20 badges unlocks Mars.
  /// </summary>
  const int _badgetsToMars = 20;
  const int _badgetsToEuropa = 45;
  const int _badgetsToTitan= 60;

  AudioSource Source;
  BadgetInfoUI badgetInfo;

    PlanetProgressInfoUI marsProgress;
  PlanetProgressInfoUI europaProgress;
  PlanetProgressInfoUI moonProgress;


  public GUISkin BallSkin;
  /// <summary>
  /// Static, so the texture is shared by all instances and fetched from Resources only while the
  /// field is null.
  /// </summary>
  static Texture2D _moonTex;
  static Texture2D MoonTex {
    get {
      if (_moonTex == null) {
        _moonTex = Resources.Load<Texture2D>("Textures/Planet1_moon");
      }
      return _moonTex;
    }
  }

  static Texture2D _moonTexLight;
  static Texture2D MoonTexLight {
    get {
      if (_moonTexLight == null) {
        _moonTexLight = Resources.Load<Texture2D>("Textures/Planet1_moon_light");
      }
      return _moonTexLight;
    }
  }

  static Texture2D _badgetTex;
  static Texture2D BadgetTex {
    get {
      if (_badgetTex == null) {
        _badgetTex = Resources.Load<Texture2D>("Textures/badget");
      }
      return _badgetTex;
    }
  }

  static Texture2D _marsTex;
  static Texture2D MarsTex {
    get {
      if (_marsTex == null) {
        _marsTex = Resources.Load<Texture2D>("Textures/Planet1_mars");
      }
      return _marsTex;
    }
  }

  static Texture2D _marsTexLight;
  static Texture2D MarsTexLight {
    get {
      if (_marsTexLight == null) {
        _marsTexLight = Resources.Load<Texture2D>("Textures/Planet1_mars_light");
      }
      return _marsTexLight;
    }
  }

  static GUISkin _transparentSkin;
  /// <summary>
  /// Button backgrounds on this skin are swapped for each planet inside OnGUI.
  /// </summary>
  static GUISkin Skin {
    get {
      if (_transparentSkin == null) {
        _transparentSkin = Resources.Load<GUISkin>("Styles/TransparentSkin");
      }
      return _transparentSkin;
    }
  }


  static Texture2D _europaTex;
  static Texture2D EuropaTex {
    get {
      if (_europaTex == null) {
        _europaTex = Resources.Load<Texture2D>("Textures/Planet3_europa");
      }
      return _europaTex;
    }
  }

  static Texture2D _europaTexLight;
  static Texture2D EuropaTexLight {
    get {
      if (_europaTexLight == null) {
        _europaTexLight = Resources.Load<Texture2D>("Textures/Planet3_europa_light");
      }
      return _europaTexLight;
    }
  }

  static Texture2D _titanTex;
  static Texture2D TitanTex {
    get {
      if (_titanTex == null) {
        _titanTex = Resources.Load<Texture2D>("Textures/Planet4_titan");
      }
      return _titanTex;
    }
  }
  static Texture2D _titanTexLight;
  static Texture2D TitanTexLight {
    get {
      if (_titanTexLight == null) {
        _titanTexLight = Resources.Load<Texture2D>("Textures/Planet4_titan_light");
      }
      return _titanTexLight;
    }
  }


  Texture2D _back;
  public Texture2D BackTexture {
    get {
            if (_back == null) {
                _back = Resources.Load<Texture2D>("Textures/back");
            }
            return _back;
        }
    }

    Texture2D _shop;
    public Texture2D ShopTexture {
    get {
            if (_shop == null) {
                _shop = Resources.Load<Texture2D>("Textures/shop_icon");
            }
            return _shop;
        }
    }


  public bool IsMoonEnabled {
    get {
      return true;
    }
  }

  /// <summary>
  /// Either the badge total or the saved HasUnlockedLevels flag is enough to unlock the planet.
  /// </summary>
  public bool IsMarsEnabled {
    get {
      return GameManager.Instance.TotalBadgets >= _badgetsToMars || GameManager.Instance.SavedData.HasUnlockedLevels;
    }
  }

    public bool IsEuropaEnabled {
    get {
      return GameManager.Instance.TotalBadgets >= _badgetsToEuropa  || GameManager.Instance.SavedData.HasUnlockedLevels;
    }
  }

    public bool IsTitanEnabled {
    get {
      return GameManager.Instance.TotalBadgets >= _badgetsToTitan || GameManager.Instance.SavedData.HasUnlockedLevels;
    }
  }



    void OnGUI() {
    GUI.depth = 10;


    // Planet centres in pixels, partly from integer division. On 1920x1080: w=320, marsX≈738.5,
    // europaX=1152, titanX=1536; moonY=360, marsY=702, europaY=360, titanY=648.
    var w = Screen.width / 6;
    var marsX = Screen.width /2.6f;
    var europaX = Screen.width /5 * 3;
    var titanX = Screen.width /5 * 4;


    var moonY = Screen.height /3;
    var marsY = 1.3f * Screen.height /2;
    var europaY = Screen.height /3 ;
    var titanY = 1.2f * Screen.height / 2;


    // Button side lengths scale with screen height: on 1080 rows, about 372 for the moon, 491 for
    // Mars and Titan, and 318 for Europa.
    var size = (float)Screen.height /2.9f;
    var marsSize = (float)Screen.height /2.2f;
    var europaSize = (float)Screen.height /3.4f;
    var titanSize = (float)Screen.height /2.2f;

    badgetInfo.DoUI(GameManager.Instance.TotalBadgets, Time.deltaTime);

    // Progress text sits half a button below the centre, under the planet. The moon call always
    // runs first and leaves GUI.skin on the transparent skin at font size 22, which the later
    // drawUnlockText labels use.
    if (IsMoonEnabled) {
      moonProgress.DoUI(w, moonY + size/2, GameManager.PLanetType.Moon);
    }

    if (IsMarsEnabled) {
      moonProgress.DoUI(marsX, marsY + marsSize/2, GameManager.PLanetType.Mars);
    }
    else {
      drawUnlockText(marsX, marsY, _badgetsToMars);
    }

    if (IsEuropaEnabled) {
      moonProgress.DoUI(europaX, europaY + europaSize/2, GameManager.PLanetType.Europa);
    }
    else {
      drawUnlockText(europaX, europaY, _badgetsToEuropa);
    }

    if (IsTitanEnabled) {
      moonProgress.DoUI(titanX, titanY + titanSize/2, GameManager.PLanetType.Titan);
    }
    else {
      drawUnlockText(titanX, titanY, _badgetsToTitan);
    }



    // GUI.Button reads the style when it is called, so each planet's textures must be set just
    // before its own button.
    GUI.skin = Skin;


    GUI.skin.button.normal.background = MoonTex;
    // Locked planets are drawn at 30% alpha.
    GUI.color = IsMoonEnabled ? Color.white : new Color(1,1,1,0.3f);

    GUI.skin.button.hover.background = MoonTexLight;
    GUI.skin.button.active.background = MoonTexLight;
    // GUI.Button is evaluated before the enabled check, so a locked button is still drawn and
    // clickable but opens nothing.
    if (GUI.Button(new Rect(w-size/2, moonY-size/2, size, size), string.Empty) && IsMoonEnabled) {
      OpenMoon();
    }



    GUI.skin.button.normal.background = MarsTex;
    GUI.skin.button.hover.background = MarsTexLight;
    GUI.skin.button.active.background = MarsTexLight;

    GUI.color = IsMarsEnabled ? Color.white : new Color(1,1,1,0.3f);
    if (GUI.Button(new Rect(marsX-marsSize/2, marsY-marsSize/2, marsSize, marsSize), string.Empty) && IsMarsEnabled) {
      OpenMars();
    }


    GUI.skin.button.normal.background = EuropaTex;
    GUI.skin.button.hover.background = EuropaTexLight;
    GUI.skin.button.active.background = EuropaTexLight;

    GUI.color = IsEuropaEnabled ? Color.white : new Color(1,1,1,0.3f);
    if (GUI.Button(new Rect(europaX-europaSize/2, europaY-europaSize/2, europaSize, europaSize), string.Empty) && IsEuropaEnabled) {
      OpenEuropa();
    }


    GUI.skin.button.normal.background = TitanTex;
    GUI.skin.button.hover.background = TitanTexLight;
    GUI.skin.button.active.background = TitanTexLight;

    GUI.color = IsTitanEnabled ? Color.white : new Color(1,1,1,0.3f);
    if (GUI.Button(new Rect(titanX-titanSize/2, titanY-titanSize/2, titanSize, titanSize), string.Empty) && IsTitanEnabled) {
      OpenTitan();
    }


    // Clearing the backgrounds leaves no planet texture on buttons drawn later with this skin.
    GUI.skin.button.active.background = null;
    GUI.skin.button.hover.background = null;
    GUI.skin.button.normal.background = null;



    //HUD
    var hudSize = Mathf.Min(Screen.width /10, Screen.height /6);
    // Margin of 2% of screen width (38.4 px on a 1920-wide screen). hudSize there is min(192, 180)
    // = 180.
    var or = ((float) Screen.width/10) * 0.2f;

    GUI.skin = BallSkin;
    GUI.color = Color.white;
    if (GUI.Button(new Rect(or, or, hudSize, hudSize), BackTexture)) {
      Source.Play();
          // The scene change waits for the fade to finish. TempSceneName lets the next scene know
          // it came from here.
          Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
        GameManager.Instance.TempSceneName = "planetMenu";
        SceneManager.LoadScene("menu");
            });
        }

    // The shop button sits in the bottom-right corner, inset by the same margin as the back
    // button.
    var shopSize = Screen.height /5;
    GUI.skin = Skin;
        if (GUI.Button(new Rect(Screen.width - shopSize - or, Screen.height - shopSize-or, shopSize, shopSize), ShopTexture)) {
      Source.Play();
          Camera.main.GetComponent<FadeInOut>().FadeOut(() => {

        GameManager.Instance.TempSceneName = "planetMenu";
        SceneManager.LoadScene("shop");
            });
        }
  }

  /// <summary>
  /// Text widths are estimated per character: "UNLOCK" takes 6×16 = 96 px, centred above y. For 45,
  /// w = 26 + 2×15 = 56, so the badge icon starts at x-28 and the number at x-2.
  /// </summary>
  void drawUnlockText(float x, float y, int num) {
    var text = "UNLOCK";
    GUI.Label(new Rect(x-(text.Length*16)/2, y-28, text.Length *16, 28), text);
    var numText = num.ToString();
    var w = 26 + (numText.Length)*15;
    GUI.DrawTexture(new Rect(x-w/2f, y+4, 20, 20), BadgetTex);
    GUI.Label(new Rect(x-w/2f + 26, y, w - 26, 28), numText);

  }

  /// <summary>
  /// OnGUI uses these helper objects from its first pass, so they are created here. CalcBadgets is
  /// called before TotalBadgets is read for the counter.
  /// </summary>
  void Start () {
    GameManager.Instance.CalcBadgets();
    Source = GetComponent<AudioSource>();

    badgetInfo = new BadgetInfoUI(GameManager.Instance.TotalBadgets);
    marsProgress = new PlanetProgressInfoUI();
    moonProgress = new PlanetProgressInfoUI();
    europaProgress = new PlanetProgressInfoUI();

    // The music handler may be absent, for example when this scene is loaded directly.
    if (MenuMusicHandler.Instance != null) {
      MenuMusicHandler.Instance.PlayMusic();
    }
  }

  void Update() {
    // Escape returns to the menu the same way the back button does, but plays no click sound.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
        GameManager.Instance.TempSceneName = "planetMenu";
        SceneManager.LoadScene("menu");
      });

    }
  }

  /// <summary>
  /// The planet is set inside the fade callback, right before stageMenu loads, so the new scene
  /// sees the choice.
  /// </summary>
  public void OpenMoon() {
    Source.Play();
    Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
      GameManager.Instance.Planet = GameManager.PLanetType.Moon;
      GameManager.Instance.TempSceneName = "planetMenu";
      SceneManager.LoadScene("stageMenu");
    });


  }

  public void OpenMars() {
    Source.Play();
    Camera.main.GetComponent<FadeInOut>().FadeOut(() => {

      GameManager.Instance.Planet = GameManager.PLanetType.Mars;
      GameManager.Instance.TempSceneName = "planetMenu";
      SceneManager.LoadScene("stageMenu");
    });
  }

  public void OpenEuropa() {
    Source.Play();

    Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
      GameManager.Instance.Planet = GameManager.PLanetType.Europa;
      GameManager.Instance.TempSceneName = "planetMenu";
      SceneManager.LoadScene("stageMenu");
    });
  }

  public void OpenTitan() {
    Source.Play();
    Camera.main.GetComponent<FadeInOut>().FadeOut(() => {
      GameManager.Instance.Planet = GameManager.PLanetType.Titan;
      GameManager.Instance.TempSceneName = "planetMenu";
      SceneManager.LoadScene("stageMenu");
    });
  }
}
