/*
 * Plain snapshot of a wheel's spawn point, motor flag and instance id; ToString joins them with
 * colons, e.g. 1.5:-2:1:1234.
 */
using UnityEngine;

public class WheelData
{
  public float X;
  public float Y;
  public bool IsMotored;
  public int Id;

  public WheelData()
  {
    X = 0f;
    Y = 0f;
    IsMotored = false;
    Id = 0;
  }

  public WheelData(Wheel wheel)
  {
    X = wheel.StartX;
    Y = wheel.StartY;
    IsMotored = wheel.IsMotored;
    Id = wheel.GetInstanceID();
  }

  public override string ToString()
  {
    return X + ":" + Y + ":" + (IsMotored ? 1 : 0) + ":" + Id;
  }
}
