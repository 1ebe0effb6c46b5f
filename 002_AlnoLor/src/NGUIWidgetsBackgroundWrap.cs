/*
 * Fits a background widget around a ChildrenWidgetsSizeCalculate content item. It runs once in
 * Start and on every LateUpdate when ContinuousUpdate is set, also in edit mode.
 */
using UnityEngine;
/*
 * 
 * 说明：该类为不可重复使用类
 * 使用时应该把每个ContentItem当作不同的类实例化出来使用。不同间不能复用，复用的话只会
 * 更新一个ContentItem
 * 
 */ 
[ExecuteInEditMode]
public class NGUIWidgetsBackgroundWrap : MonoBehaviour 
{
    public ChildrenWidgetsSizeCalculate ContentItem;
    public UIWidget widgetToAdjust;
    public Vector2 padding;
    public Vector3 offset;
    public bool ContinuousUpdate;
	
	 
	public void Start () {
        RefreshWidget();
	}
	
    public void LateUpdate()
    {
        if (ContinuousUpdate)
        {
            RefreshWidget();
        }
        
    }
    /// <summary>
    /// Centers on the content plus offset and scales to its size plus padding, e.g. content 200x80
    /// with padding (20, 10) gives 220x90.
    /// </summary>
    private void RefreshWidget()
    {
        widgetToAdjust.transform.localPosition = offset + ContentItem.transform.localPosition + ContentItem.Center;
        widgetToAdjust.transform.localScale = new Vector3(ContentItem.Size.x + padding.x, ContentItem.Size.y + padding.y, 1);
    }
}
