/*
 * Shows one gift item as an icon and an "x" count, so amount 5 reads x5, with the atlas looked up
 * from the item's icon name.
 */
using FarmLib;
using UnityEngine;

public class WelfareHorizoncell : MonoBehaviour
{
	public UILabel count_label;

	public UISprite icon;

	private WelfareGift.GiftItem _giftItem;

	public void SetUp(WelfareGift.GiftItem giftItem)
	{
		this._giftItem = giftItem;
		this.UpdateMessage();
	}

	private void UpdateMessage()
	{
		this.count_label.text = string.Format("x{0}", this._giftItem.amount);
		this.icon.spriteName = this._giftItem.Icon;
		this.icon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(this._giftItem.Icon, null);
	}
}
