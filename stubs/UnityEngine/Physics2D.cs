// Stand-in for the Unity engine API (not Unity's code): 2D physics that holds values and does not
// simulate. Collisions and triggers are messages the host sends.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4,
        FreezeAll = 7,
    }

    public enum RigidbodySleepMode2D
    {
        StartAwake,
        StartAsleep,
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>The body's position is its object's position.</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1;
        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;

        /// <summary>A force changes the velocity by force / mass over one fixed step.</summary>
        public void AddForce(Vector2 force)
        {
            // The velocity changes at once here, unlike Unity, which applies the force during the
            // next physics step.
            velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    public sealed class PhysicsMaterial2D : Object
    {
    }

    public class Collider2D : Behaviour
    {
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool isTrigger { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public struct JointMotor2D
    {
        public float maxMotorTorque { get; set; }
        public float motorSpeed { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public sealed class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1;
    }

    public sealed class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1;
        public float frequency { get; set; } = 1;
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
    }

    /// <summary>What a collision message carries; the host makes it.</summary>
    public class Collision2D
    {
        public Collision2D(GameObject gameObject, Vector2 relativeVelocity)
        {
            this.gameObject = gameObject;
            this.relativeVelocity = relativeVelocity;
        }

        public GameObject gameObject { get; private set; }
        public Vector2 relativeVelocity { get; private set; }
    }
}
