/*
 * Shows a reward item's icon and amount. The icon comes from the inventory item when one exists,
 * from a fixed head sprite for Csp2_0, or otherwise from a market good whose id is the key parsed
 * as an integer.
 */
using System;
using System.Collections.Generic;
using FarmLib;
using UnityEngine;
using DalsaVan;

public class WelfareItemCount : MonoBehaviour
{
	public UISprite sp;

	public UILabel count;

	private MarketGoodConf m_goodConf;

	private int preCount;

	private float lerpTarget;

	private float lerpFrom;

	private float lerpTime;

	private float t = -1f;

	public void setUp(WelfareGift.GiftItem giftItem)
	{
		this.count.text = giftItem.amount.ToString();
		ProtoInventoryItem item = ItemManager.Instance.GetItem(giftItem.key);
		if (item != null)
		{
			this.sp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon, null);
			this.sp.spriteName = item.icon;
		}
		else if (giftItem.key.Equals("Csp2_0"))
		{
			this.sp.SetSprite("head2", true, false, true, null);
		}
		else
		{
			this.m_goodConf = MarketConfManager.instance.GetGoodDataById(Convert.ToInt32(giftItem.key));
			if (this.m_goodConf != null)
			{
				this.sp.spriteName = this.m_goodConf.IconForCurrentLanguage();
				this.sp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(this.sp.spriteName, null);
			}
		}
		// The amount is kept so that a later animated setUp can start counting from it.
		this.preCount = giftItem.amount;
	}

	/// <summary>
	/// This overload uses the inventory item without a null check, so the key must name an
	/// inventory item.
	/// </summary>
	public void setUp(KeyValuePair<string, int> giftItem, bool lerpAni = false)
	{
		if (lerpAni)
		{
			this.startLerp((float)giftItem.Value, 1f);
		}
		else
		{
			this.count.text = giftItem.Value.ToString();
		}
		ProtoInventoryItem item = ItemManager.Instance.GetItem(giftItem.Key);
		this.sp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon, null);
		this.sp.spriteName = item.icon;
	}

	/// <summary>
	/// Only records the start, target and duration and resets t to 0 from its initial -1; the
	/// display is not changed here.
	/// </summary>
	private void startLerp(float to, float duration)
	{
		this.lerpFrom = (float)this.preCount;
		this.lerpTarget = to;
		this.lerpTime = duration;
		this.t = 0f;
	}

	public void Update()
	{
	}
}
