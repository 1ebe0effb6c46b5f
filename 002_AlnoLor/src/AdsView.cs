/*
 * Shows the ads object only when GoogleSymble.isGoogle is true. It decides once, in Start.
 */
using UnityEngine;

public class AdsView : MonoBehaviour {

    public GameObject ads;
	// Use this for initialization
	void Start () {
        ads.SetActive(false);
        if (GoogleSymble.isGoogle)
        {
            ads.SetActive(true);
        }
	}
}
