/*
 * Plain data holders for a saved chassis. JointData names the two ends of a joint by id plus its
 * material number. RocketData copies a Rocket's start position, start angle and instance id. Each
 * ToString joins its fields with colons.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class JointData {
        public int MaterialType;
        public string AId;
        public string BId;

        public override string ToString()
        {
            return AId + ":" + BId + ":" + MaterialType;
        }
    }

    public class RocketData
    {
        public float X;
        public float Y;
        public float StartAngle;
        public int Id;

        public RocketData() {
            X = 0;
            Y = 0;
            Id = 0;
        }

        public RocketData(Rocket rocket)
        {
            X = rocket.StartX;
            Y = rocket.StartY;
            Id = rocket.GetInstanceID();
            StartAngle = rocket.StartRotation;
        }

        public override string ToString()
        {
            return X + ":" + Y + ":" + StartAngle + ":" + Id;
        }
    }
}
