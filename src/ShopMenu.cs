/*
 * Shows the store screen. Four stacked buttons ask the Purchaser on this GameObject to remove ads,
 * buy coins, unlock all levels or restore purchases. A label below them shows the store's latest
 * reply, and a back button sits in the corner. Back runs from that button or the Escape key: it
 * fades the camera out and then loads the scene named in GameManager.TempSceneName, which MainMenu
 * sets to "menu". OnGUI and Update rely on Start having fetched the tap sound and the Purchaser
 * and subscribed to PurchaseFinished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// In-app purchases, through the Purchaser on the same GameObject.
/// </summary>
public class ShopMenu : MonoBehaviour
{
  public GUISkin BallSkin;

  AudioSource TapSound;

  private Purchaser purchaser;
  private string message = string.Empty;
  private Texture2D _back;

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

  void OnGUI()
  {
    GUI.depth = 10;

    // At 1280x720 this is min(128, 120) = 120, giving a 24-pixel margin.
    float buttonSize = Mathf.Min(Screen.width / 10, Screen.height / 6);
    float buttonMargin = buttonSize * 0.2f;

    // Product buttons are stacked in the middle, in the default skin.
    float width = Screen.width / 2;
    float height = Screen.height / 10;
    float left = (Screen.width - width) / 2;
    float top = Screen.height / 5;

    if (GUI.Button(new Rect(left, top, width, height), "Remove ads " + purchaser.GetAdsPrice()))
    {
      TapSound.Play();
      purchaser.RemoveAds();
    }

    // Each row sits one button height plus the margin below the previous one. At 1280x720, with
    // height 72 and top 144, the rows start at y 144, 240, 336 and 432, and the message label at
    // 528.
    if (GUI.Button(new Rect(left, top + (height + buttonMargin), width, height), "Coins " + purchaser.GetCoinsPrice()))
    {
      TapSound.Play();
      purchaser.BuyCoins();
    }

    if (GUI.Button(new Rect(left, top + (height + buttonMargin) * 2, width, height), "Unlock all levels " + purchaser.GetUnlockPrice()))
    {
      TapSound.Play();
      purchaser.UnlockAllLevels();
    }

    if (GUI.Button(new Rect(left, top + (height + buttonMargin) * 3, width, height), "Restore"))
    {
      TapSound.Play();
      purchaser.RestorePurchases();
    }

    GUI.Label(new Rect(left, top + (height + buttonMargin) * 4, width, height), message);

    GUI.skin = BallSkin;
    if (GUI.Button(new Rect(buttonMargin, buttonMargin, buttonSize, buttonSize), BackTexture))
    {
      TapSound.Play();
      Back();
    }
  }

  void Start()
  {
    Camera.main.GetComponent<FadeInOut>().FadeIn(null);

    TapSound = GetComponent<AudioSource>();
    purchaser = GetComponent<Purchaser>();
    // Keeps the last answer of the store to show it under the buttons.
    purchaser.PurchaseFinished += (success, text) => { message = text; };

    if (MenuMusicHandler.Instance != null)
    {
      MenuMusicHandler.Instance.PlayMusic();
    }
  }

  void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      Back();
    }
  }

  // Returns to the scene that opened the shop.
  void Back()
  {
    Camera.main.GetComponent<FadeInOut>().FadeOut(() =>
    {
      SceneManager.LoadScene(GameManager.Instance.TempSceneName);
    });
  }
}
