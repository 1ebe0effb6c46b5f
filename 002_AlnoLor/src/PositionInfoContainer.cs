/*
 * Holds an inspector-assigned GameObject list that other scripts can read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionInfoContainer : MonoBehaviour
{
    public List<GameObject> _posList;
}
