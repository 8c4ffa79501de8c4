/*
 * Draws each joint as a textured quad with a round cap at both ends, using immediate-mode GL in
 * OnPostRender, which Unity calls on camera objects. Each pass finds every Anchor in the scene. It
 * draws its DistanceJoint2D joints with the steel material and its SpringJoint2D joints with the
 * spring material. The joint distance becomes the texture's u extent, and Start sets repeat
 * wrapping so the texture tiles along the stick rather than stretching.
 */
using UnityEngine;


public class ChassisHandler : MonoBehaviour {

    public Material SpringMaterial;
    public Material SteelMaterial;
    public Material AnchorMaterial;

	// Use this for initialization
	void Start () {
        SteelMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        SpringMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
	}

    void OnPostRender() {
        DrawSticks();
    }

    void DrawStick(Vector2 a, Vector2 b, Material material, float length) {
        var vec = (b - a);
        // del is perpendicular to the stick and 0.08 long, so the quad is 0.16 wide, centred on
        // the line from a to b.
        var del = -0.08f * Vector3.Cross(new Vector3(vec.x, vec.y, 0), new Vector3(0, 0, 1)).normalized;

        material.SetPass(0);

        GL.Begin(GL.QUADS);

        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(a.x - del.x, a.y - del.y, 0);
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(a.x + del.x, a.y + del.y, 0);

        GL.TexCoord2(length, 1.0f);
        GL.Vertex3(b.x + del.x, b.y + del.y, 0);
        GL.TexCoord2(length, 0.0f);
        GL.Vertex3(b.x - del.x, b.y - del.y, 0);

        GL.End();

        DrawAnchor(a);
        DrawAnchor(b);
    }

    void DrawAnchor(Vector2 pos) {
        float sz = 0.12f;

        AnchorMaterial.SetPass(0);
        GL.Begin(GL.TRIANGLE_STRIP);

        // Nine rim points at steps of pi/4 alternate with the centre in the strip; i = 8 repeats
        // the angle of i = 0 to close a disc of radius 0.12.
        for (var i = 0; i <= 8; ++i) {
            var x = Mathf.Cos(((float)i / 4) * Mathf.PI);
            var y = Mathf.Sin(((float)i / 4) * Mathf.PI);

            GL.TexCoord2(0.5f + x * 0.5f, 0.5f + y * 0.5f);
            GL.Vertex3(pos.x + x*sz, pos.y + y*sz, 1);

            GL.TexCoord2(0.5f, 0.5f);
            GL.Vertex3(pos.x, pos.y, 1);
        }

        GL.End();
    }

    void DrawSticks() {
        var anchors = FindObjectsOfType(typeof(Anchor));

        foreach (Anchor i in anchors) {

            var hj = i.GetComponents<DistanceJoint2D>();
            foreach (var k in hj) {

                var otherPos = k.connectedBody.transform;
                DrawStick((Vector2)i.transform.TransformPoint(k.anchor),
                          (Vector2)otherPos.TransformPoint(k.connectedAnchor), SteelMaterial,
                          k.distance);
            }

            var sp = i.GetComponents<SpringJoint2D>();
            foreach (var k in sp) {

                var otherPos = k.connectedBody.transform;
                DrawStick((Vector2)i.transform.TransformPoint(k.anchor),
                          (Vector2)otherPos.TransformPoint(k.connectedAnchor), SpringMaterial,
                          k.distance);
            }
        }
    }

	// Update is called once per frame
	void Update () {
	}
}
