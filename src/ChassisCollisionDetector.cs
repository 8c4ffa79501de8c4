/*
 * Plays a bang when this object hits something tagged "ground" at a relative speed above 1. The
 * timestamp is static, so across all detectors at most one bang plays per second of real time,
 * each on the AudioSource its object adds in Start.
 */
using UnityEngine;


public class ChassisCollisionDetector : MonoBehaviour {

    private static AudioClip _clip = null;
    private static AudioClip CollisionClip {
        get {
            if (_clip == null)
                _clip = Resources.Load<AudioClip>("Sounds/bang");

            return _clip;
        }
    }

    private AudioSource _source;

	// Use this for initialization
	void Start () {
        _source = gameObject.AddComponent<AudioSource>();
        _source.loop = false;
        _source.playOnAwake = false;
	}

    private static float collisionTimestamp = 0f;

    private static void PlayCollisionSound(AudioSource source)
    {
        float ctm = Time.realtimeSinceStartup;
        if (ctm - collisionTimestamp > 1) {
            source.PlayOneShot(CollisionClip, 0.6f);
            collisionTimestamp = ctm;
        }
    }

	// Update is called once per frame
	void Update () {
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag.Equals ("ground")) {
			if (coll.relativeVelocity.magnitude > 1) {
				PlayCollisionSound (_source);
			}
		}
	}
}
