/*
 * Shows a Unity ad on start if the game asks for one, ads aren't removed, and one is ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdvertisementScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
        if (GameManager.Instance.ShowAd && GameManager.Instance.SavedData.HasRemovedAds == false)
		    if (Advertisement.IsReady())
			    Advertisement.Show();
	}
}
