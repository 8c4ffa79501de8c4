using UnityEngine;

public class Rocket : MonoBehaviour
{
  /// <summary>
  /// Scale of the 1-unit rocket sprite; Utils.GetRadiusOfAction uses half of it.
  /// </summary>
  public const float RocketSize = 0.6f;
  public static float ThrustForce = 30f;

  /// <summary>
  /// Child holding the SpriteRenderer; its local scale gives the rocket its size.
  /// </summary>
  public GameObject Sprite;
  public Anchor ParentAnchor;

  /// <summary>
  /// A rocket counts as a shadow when it has no collider, like Wheel.
  /// </summary>
  public bool IsShadow
  {
    get
    {
      return GetComponent<Collider2D>() == null;
    }
  }

  public float StartX;
  public float StartY;
  public float StartRotation;
  private bool _initialized;

  private static Sprite _rocketTex;

  private static Sprite RocketTexture
  {
    get
    {
      if (_rocketTex == null)
      {
        _rocketTex = Resources.Load<Sprite>("Textures/rocket");
      }
      return _rocketTex;
    }
  }

  void Start()
  {
    StartX = transform.position.x;
    StartY = transform.position.y;
    // A loaded rocket gets StartRotation after creation, so the angle is applied here too.
    transform.eulerAngles = new Vector3(0, 0, StartRotation);
    _initialized = true;
  }

  void Update()
  {
    if (IsShadow)
    {
      Sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
    }
    else
    {
      Sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
    }
  }

  public void SetRotation(float angle)
  {
    StartRotation = angle;
    transform.eulerAngles = new Vector3(0, 0, angle);
  }

  /// <summary>
  /// Pushes along the direction the rocket faces.
  /// </summary>
  public void Thrust()
  {
    GetComponent<Rigidbody2D>().AddForce(new Vector2(transform.up.x, transform.up.y) * ThrustForce);
  }

  public void ReturnPosition()
  {
    if (_initialized == true)
    {
      Rigidbody2D rbdy = GetComponent<Rigidbody2D>();
      rbdy.position = new Vector2(StartX, StartY);
      // The transform is set too, so the rotation below does not sync the old position back.
      transform.position = new Vector3(StartX, StartY, transform.position.z);
      transform.eulerAngles = new Vector3(0, 0, StartRotation);
      rbdy.constraints = RigidbodyConstraints2D.FreezeAll;
    }
  }

  public void CreateCollider()
  {
    CircleCollider2D collider = gameObject.AddComponent<CircleCollider2D>();
    // The sprite is on the child, so the radius is set by hand.
    collider.radius = RocketSize / 2;
  }

#region static
  public static GameObject CreateRocket(GameObject anchor, bool shadowModel)
  {
    GameObject rocket = new GameObject();
    rocket.transform.position = anchor.transform.position;

    Rigidbody2D rocketRbdy = rocket.AddComponent<Rigidbody2D>();
    rocketRbdy.constraints = RigidbodyConstraints2D.FreezeAll;
    rocketRbdy.mass = 0.1f;
    HingeJoint2D axis = rocket.AddComponent<HingeJoint2D>();
    axis.connectedBody = anchor.GetComponent<Rigidbody2D>();

    Rocket r = rocket.AddComponent<Rocket>();
    r.ParentAnchor = anchor.GetComponent<Anchor>();

    r.Sprite = new GameObject("Sprite");
    r.Sprite.transform.parent = rocket.transform;
    r.Sprite.transform.localPosition = new Vector3();
    r.Sprite.transform.localScale = new Vector3(RocketSize, RocketSize, RocketSize);
    SpriteRenderer rocketRend = r.Sprite.AddComponent<SpriteRenderer>();
    rocketRend.sortingOrder = 1;
    rocketRend.sprite = RocketTexture;

    if (!shadowModel)
    {
      r.CreateCollider();
    }

    return rocket;
  }
#endregion
}
