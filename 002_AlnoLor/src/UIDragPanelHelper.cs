/*
 * Extension methods that spring a draggable panel so that an item, or a world point, moves to the
 * center of the panel's clip area without scrolling past the content's edges. The Transform
 * overload passes the item's world position to the Vector3 overload.
 */
using UnityEngine;

public static class UIDragPanelHelper
{
    public static void SpringPanelItemCenter(this UIDraggablePanel dragPanel, Transform item, float strength = 10, bool safe = true)
    {
        dragPanel.SpringPanelItemCenter(item.position, strength, safe);
    }

    public static void SpringPanelItemCenter(this UIDraggablePanel dragPanel, Vector3 targetWorldPos, float strength = 10, bool safe = true)
    {
        // With safe set, an inactive panel is left alone.
        if (safe && !dragPanel.gameObject.activeInHierarchy)
            return;

        var panel = dragPanel.GetComponent<UIPanel>();
        var bounds = dragPanel.bounds;

        //目标点和中心点的偏移量，这是中心点的位置
        var offset = new Vector3(panel.clipRange.x, panel.clipRange.y, 0) - panel.transform.InverseTransformPoint(targetWorldPos);
        // Axes whose restrict flag is false are zeroed. For example, with the clip center at (0,0)
        // and the target at panel-local (120,30) on a horizontal-only panel, the offset (-120,-30)
        // becomes (-120,0).
        offset = new Vector3(offset.x * (dragPanel.restrictHorizontally ? 1 : 0), offset.y * (dragPanel.restrictVertically ? 1 : 0), 0);
        var center = offset + panel.transform.localPosition;

        bounds.center += offset;

        //中心点加上偏差值算一次，是为了保持item在容器的，便于计算边界
        //中心点再次加上偏差值，是判定边界的，偏移量即超出范围的值
        var constraint = panel.CalculateConstrainOffset(bounds.min, bounds.max);
        constraint = new Vector3(constraint.x * (dragPanel.restrictHorizontally ? 1 : 0), constraint.y * (dragPanel.restrictVertically ? 1 : 0), 0);//计算得到偏差，是是指拖动额多余的长度

        // Adding the constraint pulls the destination back so that the shifted content bounds stay
        // inside the clip area.
        center += constraint;

        SpringPanel.Begin(panel.gameObject, center, strength);
    }
}
