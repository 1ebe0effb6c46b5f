/*
 * Reports the size, minimum corner and center of the combined bounds of all NGUI widgets under
 * this transform, in its own local space. The bounds are recalculated on every read, in edit mode
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChildrenWidgetsSizeCalculate : MonoBehaviour
{
	public Vector3 Size
	{
		get
		{
			return bounds.size;
		}
	}

	public Vector3 LBOffset
	{
		get
		{
			return bounds.min;
		}
	}

	public Vector3 Center
	{
		get
		{
			return bounds.center;
		}
	}

	Bounds bounds
	{
		get
		{
			if (frameCount != Time.frameCount)
			{
				frameCount = Time.frameCount;
			}
			_bounds = NGUIMath.CalculateRelativeWidgetBounds(base.transform, base.transform);
			return _bounds;
		}
	}

	private int frameCount;

	private Bounds _bounds;
}
