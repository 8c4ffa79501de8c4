/*
 * Makes a background slide across a wider foreground as the camera pans. Initialize measures the
 * background's own width and how much wider Foreground is, and Update retries it until Foreground
 * is assigned. Each Update fades the sprite toward opaque white while the game is on and toward
 * 60% alpha otherwise. It then maps the camera's x within the follow script's min/max range onto 0
 * to ScrollableWidth and smooth-damps toward that position, clamped to the scroll range.
 */
using UnityEngine;

public class BackgroundHandler : MonoBehaviour
{
    public float ScrollableWidth;
    public float ScrollX;

    //Background width
    public float bgW;
    public float cameraMinX;
    public float cameraMaxX;

    public float cameraScrollableW;

    private float damping = 0.1f;
    private Vector3 m_CurrentVelocity;

    public Renderer Foreground;

    private Color currentCol;

    private bool _initialized = false;
    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (Foreground != null)
        {
            currentCol = GetComponent<SpriteRenderer>().color;
            bgW = GetComponent<Renderer>().bounds.size.x;
            // Scrolling width
            ScrollableWidth = Foreground.bounds.size.x - bgW;

            _initialized = true;
        }
    }

    private float tempCameraW;
    void Update()
    {
        if (_initialized)
        {
            currentCol = Color.Lerp(currentCol, GameManager.Instance.IsGameOn ? Color.white : new Color(1f, 1f, 1f, 0.6f), 2f * Time.deltaTime);
            GetComponent<SpriteRenderer>().color = currentCol;
            // Camera with bounds
            Camera2DFollow cameraFollow = Camera.main.GetComponent<Camera2DFollow>();
            // Width of camera
            float cameraW = cameraFollow.CameraW;

            // Camera bounds are read again when they were never set or the camera width changed
            // since the last frame.
            if (cameraScrollableW == 0 || cameraW != tempCameraW)
            {
                cameraMinX = cameraFollow.minX;
                cameraMaxX = cameraFollow.maxX;

                cameraScrollableW = cameraMaxX - cameraMinX - 0.2f;
            }
            // Background x when the camera sits at minX: the background's left edge lines up with
            // the camera's left edge, minus a 0.1 margin.
            float endBgX = cameraMinX - cameraW / 2 + bgW / 2 - 0.1f;
            // A camera halfway between minX and maxX gives roughly half of ScrollableWidth; the
            // 0.2 taken off the range lets it reach the full width slightly before maxX.
            ScrollX = (Camera.main.transform.position.x - cameraMinX) / cameraScrollableW * ScrollableWidth;

            Vector3 targetPosition = new Vector3(endBgX + ScrollX, Camera.main.transform.position.y, transform.position.z);

            Vector3 newPos = Vector3.SmoothDamp(transform.position, targetPosition, ref m_CurrentVelocity, damping);
            // The clamp keeps the smoothed position inside the scroll range even if SmoothDamp
            // overshoots.
            newPos.x = Mathf.Min(newPos.x, endBgX + ScrollableWidth);
            newPos.x = Mathf.Max(newPos.x, endBgX);
            transform.position = newPos;

            tempCameraW = cameraW;
        }
        else
        {
            Initialize();
        }
    }
}
