/*
 * Draws the current stage's map texture centred over the middle half of the screen width, loading
 * it once by planet and stage, then restores GUI depth and colour.
 */
using UnityEngine;

public class MiniMapUI {

  Texture2D _stageMap;
  Texture2D StageMap {
    get {
      if (_stageMap == null) {
        _stageMap = Resources.Load<Texture2D>("Stages/"+ GameManager.Instance.Planet.ToString().ToLower()
          +"_map_" + GameManager.Instance.Stage);
      }
      return _stageMap;
    }
  }

  public void DrawMiniMap() {
    var oldDepth = GUI.depth;
    GUI.depth = 5;
    var width = Screen.width / 4;

    var w = (float) Screen.width - width * 2;
    // 0.5625 is 9/16, so a 1920-wide screen gives width 480, w 960 and h 540.
    var h = 0.5625f * w;

    var y = (Screen.height - h)* 0.38f;

    GUI.color = new Color(1, 1, 1, 0.9f);
    GUI.DrawTexture(new Rect(width, y, w, h), StageMap);
    GUI.color = Color.white;
    GUI.depth = oldDepth;
  }
}
