using System;

/// <summary>
/// 装饰品配置: one decoration (floor, wall, hanging or standing piece) of the decoration table.
/// kind is its DecorateType; localPosition/localScale are "x,y,z" strings.
/// </summary>
public sealed class MarketDecorateConf
{
    public int id;
    public string name;
    public int kind;
    public string icon;
    public Currency.Item cost;
    public string localPosition;
    public string localScale;
    public bool isOnlyShowInBox;
    public int unlockLevel;
    /// <summary>How many times this decoration was placed this session.</summary>
    public int DecorateAccount;

    public static MarketDecorateConf Load(XMLNode node)
    {
        MarketDecorateConf conf = new MarketDecorateConf();
        conf.id = Convert.ToInt32(node.GetValue("@id"));
        conf.name = LanguageConfManager.Instance.GetLanguageStrByKey(node.GetValue("@name"));
        conf.kind = Convert.ToInt32(node.GetValue("@kind"));
        conf.icon = node.GetValue("@icon");
        conf.cost = Currency.Item.LoadList(node.GetValue("@cost"))[0];
        conf.localPosition = node.GetValue("@localPosition");
        conf.localScale = node.GetValue("@localScale");
        conf.isOnlyShowInBox = node.GetValue("@onlyShowInBox") == "1";
        int.TryParse(node.GetValue("@unlockLevel"), out conf.unlockLevel);
        return conf;
    }
}

/// <summary>
/// 货架装饰配置: a skin for a shelf, cashier or other fitting: its sprites (components), its
/// type, the market level it unlocks at, its cost and the bonuses it gives.
/// </summary>
public sealed class MarketShelveDecorateConf
{
    public int id;
    public string name;
    public int kind;
    public string type;
    public string image;
    public string[] components;
    public int unlockLevel;
    public Currency.Item cost;
    public ShelveAddition shelveAddition;

    public static MarketShelveDecorateConf Load(XMLNode node)
    {
        MarketShelveDecorateConf conf = new MarketShelveDecorateConf();
        conf.id = Convert.ToInt32(node.GetValue("@id"));
        conf.name = LanguageConfManager.Instance.GetLanguageStrByKey(node.GetValue("@name"));
        conf.kind = Convert.ToInt32(node.GetValue("@kind"));
        conf.type = node.GetValue("@type");
        conf.image = node.GetValue("@image");
        conf.components = node.GetValue("@components").Split('|');
        conf.unlockLevel = Convert.ToInt32(node.GetValue("@unlockLevel"));
        conf.cost = Currency.Item.LoadList(node.GetValue("@cost"))[0];
        conf.shelveAddition = ShelveAddition.Load(node.GetValue("@addition"));
        return conf;
    }
}

/// <summary>Bonuses of a shelf skin, from "type:value|type:value" (empty for none).</summary>
public sealed class ShelveAddition
{
    public ShelveAdditionType[] additionType = new ShelveAdditionType[0];
    public int[] additionValue = new int[0];

    public static ShelveAddition Load(string text)
    {
        ShelveAddition addition = new ShelveAddition();
        if (string.IsNullOrEmpty(text)) return addition;
        string[] parts = text.Split('|');
        addition.additionType = new ShelveAdditionType[parts.Length];
        addition.additionValue = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            string[] kv = parts[i].Split(':');
            addition.additionType[i] = (ShelveAdditionType)Enum.Parse(typeof(ShelveAdditionType), kv[0]);
            addition.additionValue[i] = Convert.ToInt32(kv[1]);
        }
        return addition;
    }
}
