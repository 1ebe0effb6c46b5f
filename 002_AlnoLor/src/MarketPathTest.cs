/*
 * Empty component whose only effect is to require an iTweenPath on its object.
 */
using UnityEngine;
using DalsaVan;

[RequireComponent(typeof(iTweenPath))]
public class MarketPathTest : MonoBehaviour {
	
}
