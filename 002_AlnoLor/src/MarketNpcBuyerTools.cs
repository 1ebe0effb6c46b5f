using UnityEngine;


/// <summary>
/// An empty component with no behavior of its own.
/// </summary>
public class MarketNpcBuyerTools : MonoBehaviour
{


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	

}
