/*
 * Holds a HUD button's icon animation and plays it whenever one is assigned.
 */
using UnityEngine;

public class MarketHudButton : MonoBehaviour {

	public Animation animIcon;
	public GameObject redPoint;

	public void PlayIconAnim()
	{
		if (animIcon != null) 
		{
			animIcon.Play ();
		}

	}

}
