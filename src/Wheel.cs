/*
 * A wheel or free roller hinged to an anchor body, built entirely in code by CreateWheel, which
 * adds a sprite, a rigidbody, a hinge joint with a motor set up but switched off, this component
 * and a child dust particle system. Start records the spawn position, so ReturnPosition can move
 * the body back and freeze it and Release can unfreeze it. Collision callbacks refill a frame
 * countdown that IsColliding reports. A wheel without a collider counts as a translucent shadow
 * preview until CreateCollider adds one.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class Wheel : MonoBehaviour
{
  /// <summary>
  /// Copied into each motored wheel's hinge at creation, so changing these affects only wheels
  /// created afterwards.
  /// </summary>
  public static float MotorTorque = 4000f;
  public static float MotorSpeed = 550f;

  public bool IsMotored { get; set; }

  public bool IsShadow
  {
    get
    {
      // Looked up on every access; shadow models are created without a collider.
      return GetComponent<Collider2D>() == null;
    }
  }

  /// <summary>
  /// Set in Start; ReturnPosition and Release do nothing until Start has run and set _initialized.
  /// </summary>
  public float StartX;
  public float StartY;
  private bool _initialized;
  private ParticleSystem _particles;

  private static Sprite _wheelTex;
  private static Sprite _rollTex;

  private static Material _dust;
  private static GameManager.PLanetType _dustPlanet;

  /// <summary>
  /// Frames left in the contact window: collision callbacks set it to 20 and Update lowers it by 1
  /// per frame.
  /// </summary>
  private int _collisionNum;

  private static Sprite WheelTexture
  {
    get
    {
      if (_wheelTex == null)
      {
        _wheelTex = Resources.Load<Sprite>("Textures/wheel");
      }
      return _wheelTex;
    }
  }

  private static Sprite RollTexture
  {
    get
    {
      if (_rollTex == null)
      {
        _rollTex = Resources.Load<Sprite>("Textures/Wheel2");
      }
      return _rollTex;
    }
  }

  private static Material DustMaterial
  {
    get
    {
      // Loaded again when the planet changes, since each planet has its own dust.
      if (_dust == null || _dustPlanet != GameManager.Instance.Planet)
      {
        _dust = Resources.Load<Material>("Materials/" + GameManager.Instance.Planet.ToString().ToLower() + "_dust");
        _dustPlanet = GameManager.Instance.Planet;
      }

      return _dust;
    }
  }

  private static PhysicsMaterial2D _wheelMaterial;

  private static PhysicsMaterial2D WheelMaterial
  {
    get
    {
      if (_wheelMaterial == null)
      {
        _wheelMaterial = Resources.Load<PhysicsMaterial2D>("PhysicMaterials/Wheel");
      }
      return _wheelMaterial;
    }
  }

  void Start()
  {
    StartX = transform.position.x;
    StartY = transform.position.y;
    _initialized = true;
  }

  void Update()
  {
    if (IsShadow)
    {
      GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
    }
    else
    {
      GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
    }

    if (_collisionNum > 0)
    {
      _collisionNum--;
    }

    // particle follows wheel
    _particles.transform.position = transform.position + new Vector3(0, -transform.localScale.x / 2, 0);
    _particles.transform.eulerAngles = new Vector3(-90, 0, 0);
  }

  public void PlayParticleSystem(float speed)
  {
    // Particle speed is half the wheel's speed, so 4 units/s gives 2.
    _particles.startSpeed = speed / 2;
    // Turning emission on and off, rather than stopping the system, lets particles already emitted
    // finish their lifetime.
    _particles.enableEmission = true;
    if (!_particles.isPlaying)
    {
      _particles.Play();
    }
  }

  public void StopParticleSystem()
  {
    _particles.enableEmission = false;
  }

  // check the collision
  void OnCollisionEnter2D(Collision2D collision)
  {
    _collisionNum = 20;
  }

  void OnCollisionStay2D(Collision2D collision)
  {
    _collisionNum = 20;
  }

  public bool IsColliding
  {
    get
    {
      return _collisionNum > 0;
    }
  }

  public void ReturnPosition()
  {
    if (_initialized == true)
    {
      Rigidbody2D rbdy = GetComponent<Rigidbody2D>();
      // Moves the body back to the spawn point recorded in Start and freezes all motion until
      // Release.
      rbdy.position = new Vector2(StartX, StartY);
      rbdy.constraints = RigidbodyConstraints2D.FreezeAll;
    }
  }

  public void Release()
  {
    if (_initialized == true)
    {
      Rigidbody2D rbdy = GetComponent<Rigidbody2D>();
      rbdy.constraints = RigidbodyConstraints2D.None;
    }
  }

  public void CreateCollider()
  {
    // Kept apart from CreateWheel so a shadow model can gain its collider later; every wheel
    // shares one physics material.
    CircleCollider2D collider = gameObject.AddComponent<CircleCollider2D>();
    collider.sharedMaterial = WheelMaterial;
  }

#region static
  public static GameObject CreateWheel(GameObject anchor, bool isMotored, bool shadowModel = false)
  {
    GameObject wheel = new GameObject();
    // The "wheel" tag is what WheelEffectsHandler searches for each frame.
    wheel.tag = "wheel";
    wheel.transform.position = anchor.transform.position;

    SpriteRenderer wheelRend = wheel.AddComponent<SpriteRenderer>();
    wheelRend.sortingOrder = 1;
    wheelRend.sprite = isMotored ? WheelTexture : RollTexture;
    // Motored wheels are larger and heavier (0.8 scale, mass 1.5) than rollers (0.6, mass 0.3).
    float wheelSize = isMotored ? 0.8f : 0.6f;
    wheel.transform.localScale = new Vector3(wheelSize, wheelSize, wheelSize);

    Rigidbody2D wheelRbdy = wheel.AddComponent<Rigidbody2D>();
    wheelRbdy.mass = isMotored ? 1.5f : 0.3f;
    HingeJoint2D axis = wheel.AddComponent<HingeJoint2D>();
    axis.connectedBody = anchor.GetComponent<Rigidbody2D>();
    if (isMotored)
    {
      axis.motor = new JointMotor2D { maxMotorTorque = Wheel.MotorTorque, motorSpeed = Wheel.MotorSpeed };
    }
    // The motor stays off here, so a motored wheel is unpowered until useMotor is set.
    axis.useMotor = false;

    Wheel w = wheel.AddComponent<Wheel>();
    w.IsMotored = isMotored;

    // attach particle system
    GameObject par = new GameObject();
    par.transform.parent = wheel.transform;
    par.transform.localPosition = new Vector3();
    w._particles = par.AddComponent<ParticleSystem>();
    w._particles.transform.RotateAround(new Vector3(), new Vector3(1, 0, 0), -90);
    w._particles.emissionRate = 10;
    w._particles.startSpeed = 3;
    w._particles.startSize = 0.15f;
    w._particles.startColor = new Color(0.3f, 0.3f, 0.3f, 0.3f);
    w._particles.gravityModifier = 1;
    w._particles.maxParticles = 25;
    w._particles.startLifetime = 1.5f;
    w._particles.loop = true;
    w._particles.playOnAwake = false;
    // World simulation keeps emitted dust where it was released instead of dragging it along with
    // the wheel.
    w._particles.simulationSpace = ParticleSystemSimulationSpace.World;
    w._particles.GetComponent<Renderer>().material = DustMaterial;
    w._particles.GetComponent<Renderer>().sortingOrder = -2;

    // Leaving out the collider is what makes IsShadow true.
    if (!shadowModel)
    {
      w.CreateCollider();
    }

    return wheel;
  }
#endregion
}
