/*
 * Holds inspector references to a checkbox, two state sprites and an effect object.
 */
using UnityEngine;


public class GenderCheck : MonoBehaviour
{
    public UICheckbox checkBox;
    public UISprite selected;
    public UISprite unselected;
    public GameObject effect;

	// Use this for initialization
	void Start ()
    {
	
	}
}
