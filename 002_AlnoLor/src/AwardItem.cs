using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>A welfare gift pack's price tier: what it gives now and at the next purchase.</summary>
public class AwardItem
{
    public int id;
    public int giftId;
    public int PayId;
    public float PayPrice;
    public float PayEn_USPrise;
    public float Pay_JPNPrice;
    public float Pay_KORPrice;
    public List<WelfareGift.GiftItem> nowItmes = new List<WelfareGift.GiftItem>();
    public List<WelfareGift.GiftItem> nextItems = new List<WelfareGift.GiftItem>();
}
