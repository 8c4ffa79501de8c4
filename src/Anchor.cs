/*
 * Represents a build point as a sprite with a 2D rigidbody. CreateAnchor creates it frozen,
 * Release unfreezes it, and ReturnPosition snaps it back to its start point and freezes it again.
 * An anchor with no collider is a "shadow" drawn at half alpha until CreateCollider gives it one.
 * CalculateStartRotations must run before GetCurrentRotation does any work: it records, for each
 * strut touching this anchor, the direction from the strut's far end. GetCurrentRotation then
 * averages each strut's signed turn from that start, unwrapping across ±180 degrees. The sprite
 * and physics material are loaded once and shared by every anchor.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;

public class Anchor : MonoBehaviour
{
    /// <summary>
    /// Loaded from Resources on first access and then cached for all anchors, like the material
    /// below.
    /// </summary>
    private static Sprite _anchorTex;
    private static Sprite AnchorTexture
    {
        get
        {
            if (_anchorTex == null)
                _anchorTex = Resources.Load<Sprite>("Textures/Anchor");
            return _anchorTex;
        }
    }

    private static PhysicsMaterial2D _anchorMaterial;
    private static PhysicsMaterial2D AnchorMaterial
    {
        get
        {
            if (_anchorMaterial == null)
                _anchorMaterial = Resources.Load<PhysicsMaterial2D>("PhysicMaterials/Anchor");
            return _anchorMaterial;
        }
    }

    public bool IsFixed { get; set; }
    public bool IsSelected;

    /// <summary>
    /// Shadow state is defined only by the missing Collider2D, so CreateCollider is what ends it.
    /// </summary>
    public bool IsShadow { get { return GetComponent<Collider2D>() == null; } }
    /// <summary>
    /// Point ReturnPosition restores. It is set by CreateAnchor, by Start from the transform, and
    /// by AnchorBuilder while the anchor is dragged.
    /// </summary>
    public float startX, startY;

    /// <summary>
    /// Parallel lists sharing one index: allJoints[i] is a strut touching this anchor,
    /// startDirections[i] its direction at CalculateStartRotations time, and currentAngles[i] its
    /// last unwrapped angle.
    /// </summary>
    private List<Vector2> startDirections;
    private List<float> currentAngles;
    private List<BaseJoint> allJoints;

    /// <summary>
    /// Set by Start; ReturnPosition and Release do nothing until then.
    /// </summary>
    private bool _initialized = false;
    
	// Use this for initialization
	void Start ()
	{
        startX = transform.position.x;
        startY = transform.position.y;

        _initialized = true;
	}

    /// <summary>
    /// Puts the body back at the start point, freezes it, and zeroes the tracked angles so the next
    /// rotation reading unwraps from 0 again.
    /// </summary>
    public void ReturnPosition()
    {
        if (_initialized)
        {
            Rigidbody2D body = GetComponent<Rigidbody2D>();
            body.position = new Vector2(startX, startY);
            body.constraints = RigidbodyConstraints2D.FreezeAll;
            body.sleepMode = RigidbodySleepMode2D.StartAsleep;

            if (currentAngles != null)
            {
                for (int i = 0; i < currentAngles.Count; i++)
                {
                    currentAngles[i] = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Lifts every constraint and wakes the body so physics can move the anchor.
    /// </summary>
    public void Release()
    {
        if (_initialized)
        {
            Rigidbody2D body = GetComponent<Rigidbody2D>();

            body.constraints = RigidbodyConstraints2D.None;
            body.sleepMode = RigidbodySleepMode2D.StartAwake;
        }
    }

    /// <summary>
    /// Returns 0 until CalculateStartRotations has filled the lists.
    /// </summary>
    public float GetCurrentRotation()
    {
        if (startDirections != null)
        {
            float allAngles = 0f;
            Vector2 direction = new Vector2();

            for (int i = 0; i < allJoints.Count; i++)
            {                
                if (allJoints[i].a == gameObject)
                {
                    // The direction always runs from the other end toward this anchor, matching
                    // how CalculateStartRotations stored it.
                    direction = CalcDirToJoint(allJoints[i].b);
                    float angle = CalcAngle(direction, startDirections[i]);
                    // Shifts by a full turn when the raw angle jumps half a turn or more from last
                    // time. For example, with the last angle 170 and raw -175 (a gap of 345), -175
                    // + 360 gives 185, so rotation keeps growing past 180 instead of flipping
                    // sign.
                    if (!IsValidRotation(angle, currentAngles[i]))
                        angle += angle < 0 ? 360 : -360;

                    allAngles += angle;
                    currentAngles[i] = angle;
                }

                if (allJoints[i].b == gameObject)
                {
                    direction = CalcDirToJoint(allJoints[i].a);
                    float angle = CalcAngle(direction, startDirections[i]);
                    if (!IsValidRotation(angle, currentAngles[i]))
                        angle += angle < 0 ? 360 : -360;

                    allAngles += angle;
                    currentAngles[i] = angle;
                }
            }

            // Average signed rotation over all struts of this anchor; index i lines up with
            // startDirections and currentAngles because all three lists are filled together; an
            // anchor with no struts has no rotation.
            return allJoints.Count > 0 ? allAngles / allJoints.Count : 0f;
        }

        return 0f;
    }

    /// <summary>
    /// Vector2.Angle gives 0 to 180, and the z of the cross product adds the sign: a positive z
    /// gives a negative result. For example, a=(1,0) and b=(0,1) give z=1, so the result is -90.
    /// </summary>
    public float CalcAngle(Vector2 a, Vector2 b)
    {
        float angle = Vector2.Angle(a, b);

        float cross = Vector3.Cross(a, b).z;
        if (cross > 0)
            angle *= (-1);

        return angle;
    }

    private bool IsValidRotation(float current, float temp)
    {
        return Mathf.Abs((float)(current - temp)) < 180f;
    }

    /// <summary>
    /// Rebuilds the parallel lists from the handler's joints. A strut gets an entry for each end
    /// that is this anchor, with its direction taken from the other end and its angle starting at
    /// 0.
    /// </summary>
    public void CalculateStartRotations(BuildingHandler handler)
    {
        startDirections = new List<Vector2>();
        currentAngles = new List<float>();

        allJoints = new List<BaseJoint>();
        
        List<BaseJoint> all = handler.AllJoints;
        foreach (BaseJoint j in all)
        {
            if (j.a == gameObject)
            {
                Vector2 direction = CalcDirToJoint(j.b);
                startDirections.Add(direction);
                currentAngles.Add(0f);
                allJoints.Add(j);
            }

            if (j.b == gameObject)
            {
                Vector2 direction = CalcDirToJoint(j.a);
                startDirections.Add(direction);
                currentAngles.Add(0f);
                allJoints.Add(j);
            }
        }
    }

    private Vector2 CalcDirToJoint(GameObject connection)
    {
        // Vector from the connected object to this anchor, with z dropped.
        Vector3 dist = transform.position - connection.transform.position;
        return new Vector2(dist.x, dist.y);
    }

	// Update is called once per frame
	void Update ()
	{
        // The colour is set again on every Update, so a shadow becomes opaque on the frame after
        // CreateCollider runs.
        if (IsShadow)
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
        }
        else
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Adding the collider is what turns a shadow into a real anchor; it uses the shared anchor
    /// material.
    /// </summary>
    public void CreateCollider()
    {
        CircleCollider2D col2D = gameObject.AddComponent<CircleCollider2D>();
        col2D.sharedMaterial = AnchorMaterial;
    }

    /// <summary>
    /// Builds an anchor at half scale with mass 0.2, fully frozen and not fixed. With shadowModel
    /// it gets no collider and so starts as a shadow.
    /// </summary>
    public static GameObject CreateAnchor(float x, float y, string name, bool shadowModel = false)
    {
        GameObject anchor = new GameObject();
        anchor.name = name;
        anchor.transform.position = new Vector3(x, y, 0f);

        SpriteRenderer spriteRenderer = anchor.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = AnchorTexture;
        anchor.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Rigidbody2D body = anchor.AddComponent<Rigidbody2D>();
        body.constraints = RigidbodyConstraints2D.FreezeAll;
        body.mass = 0.2f;

        Anchor anc = anchor.AddComponent<Anchor>();
        // Set here as well so the start point is valid before Start runs; Start later records the
        // same point from the transform.
        anc.startX = x;
        anc.startY = y;
        anc.IsFixed = false;

        if (!shadowModel)
            anc.CreateCollider();

        return anchor;
    }
}
