using UnityEngine;

/// <summary>
/// Menu music that keeps playing across scene loads; only one instance is kept.
/// </summary>
public class MenuMusicHandler : MonoBehaviour
{
    public static MenuMusicHandler Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayMusic()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (!source.isPlaying) { source.Play(); }
    }

    public void StopMusic()
    {
        GetComponent<AudioSource>().Stop();
    }
}
