/*
 * Shows a floating cost tip, with an item icon and a label like "-30" for a count of 30. The tip
 * destroys itself after 2 seconds of real time, which time scale doesn't slow.
 */
using UnityEngine;

public class DecoratePayTips : IgnoreTimeScale
{
    public UISprite icon;
    public UILabel lblCost;
    private bool fly = false;

    public Animation _anim;
    private float flyDuration = 2;
    private string clipName = "awardfly";

    private void Update()
    {
        base.UpdateRealTimeDelta();
        flyDuration -= realTimeDelta;

        if (flyDuration <= 0)
        {
            Destroy(gameObject);
        }
    }

    public void SetUp(string item, int count)
    {
        var protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
        // If the item id has no proto entry, the icon and label keep their prefab values.
        if (protoItem != null)
        {
            icon.spriteName = protoItem.icon;
            icon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(protoItem.icon);
            lblCost.text = string.Format("-{0}", count);
            fly = true;
        }
    }
}
