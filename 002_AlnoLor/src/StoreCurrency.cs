/*
 * Builds a store entry from the attributes of an XML node. Each entry carries price, tab, pay and
 * display fields, plus a list of granted items that is parsed from one packed "items" attribute.
 * LoadStoreCurrency reads the scalar attributes and hands the packed string to Item.LoadList,
 * which splits it into one Item per segment.
 */
using UnityEngine;
using LitJson;
using MiniJSON;
using System.Collections.Generic;
using System;

public class StoreCurrency
{
    public class Item
    {
        public int amount;
        public string key = string.Empty;
        public string icon = string.Empty;
        /// <summary>
        /// Expects "key,amount,icon", for example "coin,500,1.5", which gives key "coin", amount
        /// 500 and icon "1.5". Fewer than three comma fields throws on the array index. A
        /// non-numeric amount leaves amount at 0.
        /// </summary>
        public Item(string str)
        {
            string[] stra = str.Split(new char[] { ',' });
            string keya = stra[0];
            string icona = stra[1];
            string icont = stra[2];
            key = keya;
            int.TryParse(icona, out amount);
            icon = icont;
        }

        /// <summary>
        /// Reads the icon text as a number and returns 0 when it does not parse, so "1.5" gives 1.5
        /// and "gem" gives 0.
        /// </summary>
        public float getIconToFloat()
        {
            float toicon = 0;
            float.TryParse(icon, out toicon);
            return toicon;
        }

        /// <summary>
        /// A null string gives an empty list. Otherwise each '|' segment becomes one Item, in the
        /// same order as the text.
        /// </summary>
        public static List<Item> LoadList(string str)
        {
            List<Item> list = new List<Item>();

            if (str != null)
            {
                string[] strlist = str.Split(new char[] { '|' });

                foreach (string item in strlist)
                {
                    Item parse = new Item(item);

                    list.Add(parse);
                }
            }
            return list;
        }
    }


    public int id;
    public float price = 0;
    public string title;
    public string icon;
    public string[] desc;
    public List<Item> items;
    public int preprice;
    public int duration;
    public int tab;
    public int payid = 0;
    public int discount = 0;
    public DateTime cdTime = System.DateTime.Now;
    public int ishotSail = 0;
    public bool issmallprefab = false;
    public bool isNeedDownload = false;
    public string type;
    public int dialog = 0;
    public int odds;
    public string name;
    public int cd = 0;
    public int giftid = 0;
    public float unifiedPrice;


    public static StoreCurrency LoadStoreCurrency(XMLNode node)
    {
        StoreCurrency sc = new StoreCurrency();
        sc.id = Convert.ToInt32(node.GetValue("@id"));
        sc.tab = Convert.ToInt32(node.GetValue("@tab"));
        sc.payid = Convert.ToInt32(node.GetValue("@payid"));
        sc.type = node.GetValue("@type");
        sc.price = (float)Convert.ToDouble(node.GetValue("@price"));
        // unifiedPrice is optional: when the attribute is empty or absent, the field keeps its
        // default of 0.
        var unifiedPrice = node.GetValue("@unifiedPrice");
        if (!string.IsNullOrEmpty(unifiedPrice))
        {
            sc.unifiedPrice = Convert.ToSingle(unifiedPrice);
        }
        sc.ishotSail = Convert.ToInt32(node.GetValue("@ishotSail"));
        // Only the exact text "0" means false; any other value, such as "1" or "yes", sets
        // isNeedDownload to true.
        sc.isNeedDownload = node.GetValue("@isneedDownload").Equals("0") ? false : true;
        sc.discount = Convert.ToInt32(node.GetValue("@discount"));
        sc.icon = node.GetValue("@icon");
        sc.desc = node.GetValue("@desc").Split(new char[] { '|' });
        sc.items = Item.LoadList(node.GetValue("@items"));
        sc.title = node.GetValue("@title");
        // TryParse leaves giftid at 0 when the attribute is missing or not numeric.
        int.TryParse(node.GetValue("@giftid"), out sc.giftid);
        return sc;
    }
}
