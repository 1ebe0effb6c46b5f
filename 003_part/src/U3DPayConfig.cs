using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pay table (Resources/config/U3DPayConfig.xml): every product the game can charge, by charge
/// id. Read once, on first use.
/// </summary>
public class U3DPayConfig
{
    const string TablePath = "config/U3DPayConfig";

    static U3DPayConfig mInstance;

    /// <summary>Whether the build sells through the MI store; this build sells on Google Play.</summary>
    public bool isMIPay = false;

    Dictionary<int, PayItem> items = new Dictionary<int, PayItem>();

    public static U3DPayConfig Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = Load();
            return mInstance;
        }
    }

    static U3DPayConfig Load()
    {
        U3DPayConfig config = new U3DPayConfig();
        TextAsset table = Resources.Load<TextAsset>(TablePath);
        XMLNode root = new XMLParser().Parse(table.text);
        foreach (XMLNode node in root.GetNodeList("PayItems>0>PayItem"))
        {
            PayItem item = new PayItem();
            item.chargeId = Convert.ToInt32(node.GetValue("@chargeId"));
            item.displayName = node.GetValue("@displayName");
            item.gpName = node.GetValue("@gpName");
            item.gpPrice = Convert.ToSingle(node.GetValue("@gpPrice"), System.Globalization.CultureInfo.InvariantCulture);
            item.miName = node.GetValue("@miName");
            item.miPrice = Convert.ToSingle(node.GetValue("@miPrice"), System.Globalization.CultureInfo.InvariantCulture);
            item.isMonthly = node.GetValue("@isMonthly") == "1";
            config.items.Add(item.chargeId, item);
        }
        return config;
    }

    /// <summary>The product of the charge id, or null when the table has none.</summary>
    public static PayItem GetPayItem(int chargeId)
    {
        PayItem item;
        Instance.items.TryGetValue(chargeId, out item);
        return item;
    }

    /// <summary>The store codes of every monthly product, or of every single purchase.</summary>
    public static string[] getAllCharges(bool isMonthly)
    {
        List<string> codes = new List<string>();
        foreach (PayItem item in Instance.items.Values)
        {
            if (item.isMonthly == isMonthly)
                codes.Add(Instance.isMIPay ? item.miName : item.gpName);
        }
        return codes.ToArray();
    }
}
