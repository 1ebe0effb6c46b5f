/*
 * Empty component; adding it also adds the iTweenPath component it requires.
 */
using UnityEngine;

[RequireComponent(typeof(iTweenPath))]
public class PathTool : MonoBehaviour {

}
