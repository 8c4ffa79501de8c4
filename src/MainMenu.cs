/*
 * Draws the title screen's only control, a centred play button in the ball skin. A press plays the
 * tap sound and asks the camera's FadeInOut to fade out; its callback records "menu" as the return
 * scene and loads the planet menu. Start fades in and resumes the shared menu music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
  public GUISkin BallSkin;

  AudioSource TapSound;

  private Texture2D _play;

  public Texture2D PlayTexture
  {
    get
    {
      if (_play == null)
      {
        _play = Resources.Load<Texture2D>("Textures/play");
      }
      return _play;
    }
  }

  void OnGUI()
  {
    GUI.depth = 10;
    GUI.skin = BallSkin;

    // Integer division: at 1280x720 the size is min(256, 240) = 240 pixels.
    float buttonSize = Mathf.Min(Screen.width / 5, Screen.height / 3);
    if (GUI.Button(new Rect((Screen.width - buttonSize) / 2, (Screen.height - buttonSize) / 2, buttonSize, buttonSize), PlayTexture))
    {
      TapSound.Play();
      Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
      {
        GameManager.Instance.TempSceneName = "menu";
        SceneManager.LoadScene("planetMenu");
      });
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
