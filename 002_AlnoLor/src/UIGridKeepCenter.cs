/*
 * Every frame, places this object at toPoint minus half the grid's size. With KeepSingleLine set,
 * only the arrangement axis keeps its offset.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UIGridKeepCenter : MonoBehaviour {

    private UIGrid grid;
    public Transform toPoint;
    public bool KeepSingleLine = true;

    public void Awake()
    {
        grid = GetComponent<UIGrid>();
    }

	// Update is called once per frame
	void Update () {
	    // For example, a grid of size (400,100) at x scale 1 gives (200,50), and a horizontal
	    // single line zeroes y, so the result is toPoint minus (200,0). Both axes use the x scale.
	    var gridSize = grid.getSize() * 0.5f * grid.transform.localScale.x;
        if (KeepSingleLine)
        {
            if (grid.arrangement == UIGrid.Arrangement.Horizontal)
            {
                gridSize.y = 0;
            }
            else
                gridSize.x = 0;
        }
        transform.localPosition = toPoint.localPosition - (Vector3)gridSize;
	}
}
