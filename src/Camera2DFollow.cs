/*
 * Moves the camera after a target with smoothing and a look-ahead in the direction of motion,
 * keeping the view inside the ground's width. Start tries to initialize, and Update keeps retrying
 * until both Ground and target are set, easing only the zoom until then. SetSize sets the zoom
 * goal; each zoom step recomputes the x limits and the view width CameraW.
 */
using UnityEngine;
using Assets.Scripts;

public class Camera2DFollow : MonoBehaviour {

    public Transform target;

    public float damping = 2;
    public float lookAheadFactor = 3;
    public float lookAheadReturnSpeed = 0.7f;
    public float lookAheadMoveThreshold = 0.1f;
    public Transform Ground;

    public float minX;
    public float maxX;

    private float targetSize = 5;
    public float CameraW { get; set; }
    public float xMoveDelta;

    private float m_OffsetZ;
    private Vector3 m_LastTargetPosition;
    private Vector3 m_CurrentVelocity;
    private Vector3 m_LookAheadPos;
    private bool _initialized;

    // Use this for initialization
    private void Start () {
        Initialize();
    }

    private void Initialize() {
        if (Ground!=null && target != null) {
            _initialized = true;

            m_OffsetZ = (transform.position - target.position).z;
            transform.parent = null;

            
            // maxX is half the ground width minus half the visible width minus 0.2: a ground 40
            // wide and a view 10 wide give 20 - 5 - 0.2 = 14.8.
            maxX = Ground.GetComponent<Renderer>().bounds.size.x/2 - (Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)).x- Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).x)/2-0.2f;
            minX = -maxX;

            m_LastTargetPosition = GetTargetPos();

            CameraW = (Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)) - Camera.main.ScreenToWorldPoint(new Vector2(0, 0))).x;
        }
    }

    private Vector3 GetTargetPos() {

        var x = target.position.x;
        x = Mathf.Min(x, maxX);
        x = Mathf.Max(x, minX);

        // While the game is not on, the aim point is 0.6 units below the target.
        var y = target.position.y - (GameManager.Instance.IsGameOn ? 0f : 0.6f);

        return new Vector3(x, y, target.position.z);
    }

    public void SetSize(float size) {
        targetSize = size;
    }

    private void UpdateSize() {
        var camera = GetComponent<Camera>();
        if (Mathf.Abs(camera.orthographicSize - targetSize) > 0.1){
            // Each frame closes 0.5% of the remaining gap and stops within 0.1 of the goal, so the
            // zoom speed depends on frame rate.
            camera.orthographicSize += (targetSize - camera.orthographicSize) * 0.005f;

            // Zoom changes the view width, so the x limits (once the ground is set) and CameraW are
            // recomputed with it.
            if (Ground != null)
                maxX = Ground.GetComponent<Renderer>().bounds.size.x / 2 - (Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)).x - Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).x) / 2-0.2f;
            minX = -maxX;

            CameraW = (Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)) - Camera.main.ScreenToWorldPoint(new Vector2(0, 0))).x;
        }
    }

    // Update is called once per frame
    private void Update () {

        UpdateSize();

        if (_initialized) {
            var targetPos = GetTargetPos();
            xMoveDelta = (targetPos - m_LastTargetPosition).x;

            bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget && GameManager.Instance.IsGameOn) {
                float la = xMoveDelta * lookAheadFactor;
                // Look-ahead is the x step times the factor, clamped to ±5: a 0.5 step with factor
                // 3 gives 1.5, and steps above about 1.67 hit the limit.
                if (la > 5) la = 5;
                if (la < -5) la = -5;
                m_LookAheadPos = Vector3.right * la;
            } else {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
            }

            Vector3 aheadTargetPos = targetPos + m_LookAheadPos + Vector3.forward*m_OffsetZ;
            // Damping is used as SmoothDamp's smooth time, and m_CurrentVelocity carries the
            // velocity between frames.
            Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);

            newPos.x = Mathf.Min(maxX, newPos.x);
            newPos.x = Mathf.Max(minX, newPos.x);

            transform.position = newPos;

            m_LastTargetPosition = targetPos;
        }
        else
            Initialize();
    }
}
