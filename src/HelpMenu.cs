using UnityEngine;

/// <summary>
/// Shown once before the first stage; a tap anywhere marks help as shown and starts the stage.
/// </summary>
public class HelpMenu : MonoBehaviour
{
  public GUISkin BallSkin;

  AudioSource TapSound;

  private const string HelpText =
    "Tap an anchor and drag to add a strut.\n" +
    "Pick a wheel and tap an anchor to put a wheel on it.\n" +
    "Press play, then press the screen to drive.\n\n" +
    "Tap to start!";

  void OnGUI()
  {
    GUI.depth = 10;
    GUI.skin = BallSkin;
    // Changes the shared button style of the skin, as StageMenu does.
    GUI.skin.button.fontSize = Screen.height / 16;

    if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), HelpText))
    {
      TapSound.Play();
      GameManager.Instance.SavedData.IsHelpShown = true;
      GameManager.Instance.PlayStage(GameManager.Instance.Stage, this);
    }
  }

  void Start()
  {
    Camera.main.GetComponent<FadeInOut>().FadeIn(null);

    TapSound = GetComponent<AudioSource>();
    if (MenuMusicHandler.Instance != null)
    {
      MenuMusicHandler.Instance.PlayMusic();
    }
  }
}
