// Stand-in for the Unity engine API (not Unity's code): objects, game objects, components and
// transforms, with Unity's names and plain behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool destroyed;

        public virtual string name { get; set; } = string.Empty;

        public int GetInstanceID() { return _id; }

        /// <summary>Destruction waits for the end of the current frame phase, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) { EngineLoop.destroyQueue.Add(obj); }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object is kept by marking its root here. Unity keeps only root objects and,
            // for a child, just logs a warning.
            if (go != null) { go.transform.root.gameObject.keep = true; }
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineLoop.LiveObjects().SelectMany(o => o.components.Cast<Object>().Prepend(o))
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) { return aNull && bNull; }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // A particle system brings its renderer, as in Unity.
            if (c is ParticleSystem) { AddComponent(typeof(ParticleSystemRenderer)); }
            // Only Awake is sent here. Unity also sends OnEnable to a new enabled behaviour before
            // AddComponent returns.
            EngineLoop.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>Calls the named method on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) { EngineLoop.Send(b, methodName, value); }
        }

        public static GameObject Find(string name)
        {
            // The name is matched whole here. Unity reads a name with slashes as a path down the
            // hierarchy.
            return EngineLoop.LiveObjects().FirstOrDefault(o => o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws for
            // an undefined tag.
            return EngineLoop.LiveObjects().Where(o => o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>A running coroutine: resumed by the frame loop once what it yielded is over.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private Func<bool> ready = () => true;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready { get { return ready(); } }

        internal void Step()
        {
            if (!routine.MoveNext()) { finished = true; return; }
            int frame = Time.frameCount;
            switch (routine.Current)
            {
                case WaitForSeconds wait:
                    float until = Time.time + wait.seconds;
                    ready = () => Time.time >= until;
                    break;
                case AsyncOperation operation:
                    ready = () => operation.isDone;
                    break;
                // A yielded Coroutine or nested IEnumerator also lands here and waits only one
                // frame. Unity waits until that routine has finished.
                default:
                    ready = () => Time.frameCount > frame;
                    break;
            }
        }
    }

    public class Transform : Component
    {
        private Vector3 _localPosition;
        private Vector3 _localEuler;
        private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // The world position, rotation and scale are kept, as in Unity.
                Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = pos;
                eulerAngles = euler;
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 localEulerAngles { get { return Normalize(_localEuler); } set { _localEuler = value; } }

        public Vector3 lossyScale
        {
            get
            {
                if (_parent == null) { return _localScale; }
                Vector3 p = _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 eulerAngles
        {
            get { return Normalize(_parent == null ? _localEuler : _parent.eulerAngles + _localEuler); }
            set { _localEuler = _parent == null ? value : value - _parent.eulerAngles; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 up { get { return RotateZ(new Vector3(0, 1, 0), eulerAngles.z); } }

        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.TRS2D(position, eulerAngles.z, lossyScale); }
        }

        /// <summary>
        /// Points are turned about z only, by eulerAngles.z, unlike Unity, which applies the full
        /// rotation. The up property and the parent setter go through the same z-only turn.
        /// </summary>
        public Vector3 TransformPoint(Vector3 local)
        {
            Vector3 s = lossyScale;
            return position + RotateZ(new Vector3(local.x * s.x, local.y * s.y, local.z * s.z), eulerAngles.z);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale;
            Vector3 v = RotateZ(world - position, -eulerAngles.z);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        /// <summary>Turns the position about the point and axis, and adds the turn to the angles.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Vector3 k = axis.normalized;
            Vector3 v = position - point;
            float rad = angle * Mathf.Deg2Rad, cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
            // Rodrigues' rotation formula.
            Vector3 turned = v * cos + Vector3.Cross(k, v) * sin + k * (Vector3.Dot(k, v) * (1 - cos));
            position = point + turned;
            eulerAngles = eulerAngles + k * angle;
        }

        private static Vector3 RotateZ(Vector3 v, float degrees)
        {
            float rad = degrees * Mathf.Deg2Rad, cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }

        private static Vector3 Normalize(Vector3 e)
        {
            return new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
        }

        private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    }
}
