/*
 * Draws one planet's badge progress as an icon and "earned/32" text centred on x. The count is
 * recomputed through GameManager on each call, and the shared skin's label font size is set to 22.
 */
using UnityEngine;

public class PlanetProgressInfoUI {


  static Texture2D _badgetTex;
  static Texture2D BadgetTex {
    get {
      if (_badgetTex == null) {
        _badgetTex = Resources.Load<Texture2D>("Textures/badget");
      }
      return _badgetTex;
    }
  }

  static GUISkin _skin;
  static GUISkin Skin {
    get {
      if (_skin == null) {
        _skin = Resources.Load<GUISkin>("Styles/TransparentSkin");
      }
      return _skin;
    }
  }

  public void DoUI(float x, float y, GameManager.PLanetType planet) {

    var badgetsTotal = GameManager.Instance.CalcBadgets(planet);
    var total = 32;


    GUI.color = Color.white;
    GUI.skin = Skin;
    GUI.skin.label.fontSize = 22;
    var text = badgetsTotal+"/"+total;
    // The width is estimated for centring. "5/32" gives 20+4×15+6 = 86, so the icon starts at
    // x-43.
    var w = 20 + (text.Length)*15 + 6;
    GUI.DrawTexture(new Rect(x-w/2f, y+3, 20, 20), BadgetTex);
    GUI.Label(new Rect(x-w/2f + 28, y, 100, 28), text);


  }
}
