/*
 * Stacks children that have ChildrenWidgetsSizeCalculate upward from BaseOffset on every
 * LateUpdate, also in edit mode.
 */
using UnityEngine;
/*
 * 
 * 纵向布局使用方法：
 * 挂上ChildrenWidgetsSizeCalculate子物体自动纵向布局
 * 不要忘了设置BaseOffset
 * 
 */
[ExecuteInEditMode]
public class NGUIWidgetsVerticalLayout : MonoBehaviour
{
    public Vector3 BaseOffset;
    public float VerticalSpace = 20;
	
    void LateUpdate()
    {
        var totalChildrenCount = transform.childCount;
        var length = BaseOffset;
        // Walks children from last to first, so the last child sits lowest. Each child is shifted
        // by its LBOffset onto the running offset, which then rises by its height plus
        // VerticalSpace, e.g. heights 50 and 30 with spacing 20 put the second at base+70.
        // Children without the component take no space.
        for (int i = totalChildrenCount - 1; i >= 0; i--)
        {
            var item = transform.GetChild(i).GetComponent<ChildrenWidgetsSizeCalculate>();
            if (item == null)
            {
                continue;
            }
            item.transform.localPosition = length - item.LBOffset;
            length += Vector3.up * item.Size.y;
            length += Vector3.up * VerticalSpace;
        }
    }
}
