/*
 * Each frame finds every object tagged "wheel", shows dust for each wheel that is touching
 * something and moving faster than 0.3, and fades one shared audio source up while any wheel
 * moves, or down and then stops it otherwise.
 */
using UnityEngine;

public class WheelEffectsHandler : MonoBehaviour
{
  AudioSource Source;

  void Start()
  {
    Source = GetComponent<AudioSource>();
  }

  void Update()
  {
    bool isAnyMoving = false;
    GameObject[] wheels = GameObject.FindGameObjectsWithTag("wheel");
    foreach (GameObject wheel in wheels)
    {
      bool isMoving = IsMovingInGround(wheel);
      isAnyMoving |= isMoving;
      DoEffects(wheel, isMoving);
    }

    if (isAnyMoving)
    {
      // Closes 15% of the gap to full volume each frame: 0, 0.15, 0.2775, and so on.
      Source.volume += (1 - Source.volume) * 0.15f;
      if (!Source.isPlaying)
      {
        Source.Play();
      }
    }
    else
    {
      // Falls 15% per frame; starting from 1, it drops below 0.02 and stops after 25 frames.
      Source.volume *= 0.85f;
      if (Source.volume < 0.02)
      {
        Source.Stop();
      }
    }
  }

  private bool IsMovingInGround(GameObject wheel)
  {
    if (wheel.GetComponent<Wheel>().IsColliding)
    {
      return wheel.GetComponent<Rigidbody2D>().velocity.magnitude > 0.3f;
    }
    return false;
  }

  private void DoEffects(GameObject wheel, bool moving)
  {
    if (moving)
    {
      wheel.GetComponent<Wheel>().PlayParticleSystem(wheel.GetComponent<Rigidbody2D>().velocity.magnitude);
    }
    else
    {
      wheel.GetComponent<Wheel>().StopParticleSystem();
    }
  }
}
