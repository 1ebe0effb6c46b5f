/*
 * Holds an inspector-set array of GameObjects and has no behavior of its own.
 */
using UnityEngine;

public class WelfareAdditionInfo : MonoBehaviour {

    public GameObject[] OverrideListItem;
}
