using System;
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

/// <summary>
/// 技能: the market skills (faster restock, more units per stock order, faster checkout). Each
/// level of a skill is a row of the skill table (its rate in percent and its cost); the levels
/// learnt are SkillData in SuperMarketMgr.
/// </summary>
public class MarketSkillManager : MonoBehaviour
{
    public static MarketSkillManager Instance;

    public TextAsset skillConfig;

    List<MarketSkillAddition> additions = new List<MarketSkillAddition>();

    void Awake()
    {
        Instance = this;
        if (skillConfig == null) return;
        XMLNodeList nodeList = new XMLParser().Parse(skillConfig.text).GetNodeList("MarketSkills>0>MarketSkill");
        for (int i = 0; i < nodeList.Count; i++)
        {
            additions.Add(MarketSkillAddition.Load(nodeList[i] as XMLNode));
        }
    }

    /// <summary>The skills with their learnt levels (0 for those not learnt).</summary>
    public List<MarketSkill> MarketSkillList
    {
        get
        {
            List<MarketSkill> list = new List<MarketSkill>();
            foreach (SkillEffectType type in Enum.GetValues(typeof(SkillEffectType)))
            {
                if (type == SkillEffectType.None) continue;
                list.Add(new MarketSkill((int)type, GetLevel(type)));
            }
            return list;
        }
    }

    public int GetLevel(SkillEffectType type)
    {
        SkillData data = SuperMarketMgr.Instance.skillDatas.Find(v => v.id == (int)type);
        return data == null ? 0 : data.level;
    }

    /// <summary>The row of a skill's level (0 = the first level).</summary>
    public MarketSkillAddition GetMarketSkillAddition(SkillEffectType type, int level)
    {
        return additions.Find(v => v.id == (int)type && v.level == level + 1);
    }

    /// <summary>The effect of the learnt level in percent; 0 when not learnt.</summary>
    public int GetRate(SkillEffectType type)
    {
        int level = GetLevel(type);
        if (level <= 0) return 0;
        MarketSkillAddition addition = GetMarketSkillAddition(type, level - 1);
        return addition == null ? 0 : addition.rate;
    }

    /// <summary>Learns the next level of a skill if its cost can be paid.</summary>
    public bool Upgrade(SkillEffectType type)
    {
        MarketSkillAddition next = GetMarketSkillAddition(type, GetLevel(type));
        if (next == null) return false;
        Currency.Item cost = next.costItems[0];
        if (InventoryHelper.Currency.GetCount(cost.key) < cost.amount)
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, cost.amount, null, false, cost.key);
            return false;
        }
        InventoryHelper.Currency.Remove(cost.key, cost.amount);
        if (cost.key == "coin") SuperMarketMgr.Instance.SkillCoins += cost.amount;
        else SuperMarketMgr.Instance.SkillCashs += cost.amount;
        SkillData data = SuperMarketMgr.Instance.skillDatas.Find(v => v.id == (int)type);
        if (data == null)
        {
            data = new SkillData((int)type, 0);
            SuperMarketMgr.Instance.skillDatas.Add(data);
        }
        data.level++;
        SVGameManager.Instance.SaveUserBlob();
        return true;
    }

    /// <summary>The learnt levels as "id:level|id:level" for the user info sent to the server.</summary>
    public string GetSkillData
    {
        get
        {
            List<string> parts = new List<string>();
            foreach (SkillData data in SuperMarketMgr.Instance.skillDatas) parts.Add(data.id + ":" + data.level);
            return string.Join("|", parts.ToArray());
        }
    }
}

public class MarketSkill
{
    public int id;
    public int level;

    public MarketSkill(int id, int level)
    {
        this.id = id;
        this.level = level;
    }
}

/// <summary>One level of a skill: its effect in percent and what it costs.</summary>
public class MarketSkillAddition
{
    public int id;
    public int level;
    public int rate;
    public List<Currency.Item> costItems;

    public static MarketSkillAddition Load(XMLNode node)
    {
        MarketSkillAddition addition = new MarketSkillAddition();
        addition.id = Convert.ToInt32(node.GetValue("@id"));
        addition.level = Convert.ToInt32(node.GetValue("@level"));
        addition.rate = Convert.ToInt32(node.GetValue("@rate"));
        addition.costItems = Currency.Item.LoadList(node.GetValue("@cost"));
        return addition;
    }
}

/// <summary>A learnt skill level as saved in the user blob.</summary>
public sealed class SkillData
{
    public int id;
    public int level;

    public SkillData(int id, int level)
    {
        this.id = id;
        this.level = level;
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("level", level);
        return dictionary;
    }

    public static SkillData Load(Dictionary<string, object> dictionary)
    {
        return new SkillData(dictionary.GetOrDefault("id", 0), dictionary.GetOrDefault("level", 0));
    }
}
