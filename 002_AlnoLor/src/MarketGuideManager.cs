using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

/// <summary>
/// 超市引导: the market's tutorial quests, in the order they run. A quest is running when it is
/// Started, or Ready and free to start (CanStart); SuperMarket.ProcessQuest takes the first such one.
/// </summary>
public static class MarketGuideManager
{
    public static readonly string[] MarketQuests =
    {
        "QST_FTUE_SuperMarket_04",
        "QST_FTUE_StorageHouse_1",
        "QST_FTUE_StorageHouse_2",
        "QST_FTUE_SuperMarket_Shops",
        "QST_FTUE_SuperMarket_House",
        "QST_FTUE_SuperMarket_Factory_01",
        "QST_FTUE_SuperMarket_StarNpc",
        "QST_FTUE_SuperMarket_StarNpc_1",
        "QST_FTUE_SuperMarket_RobotEnd",
    };

    /// <summary>A quest the quest data defines; null for an id it has no entry for.</summary>
    static ProtoQuest Get(string id)
    {
        return Defined(id) ? SVQuestManager.Instance.GetQuest(id) : null;
    }

    static bool Defined(string id)
    {
        return SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(id) != null;
    }

    /// <summary>The first market quest started or ready to start; null when none runs.</summary>
    public static ProtoQuest GetUnConmletedQuest()
    {
        foreach (string id in MarketQuests)
        {
            ProtoQuest quest = Get(id);
            if (quest != null && (quest.runtimeState == ProtoQuestState.Ready && CanStart(quest) || quest.runtimeState == ProtoQuestState.Start))
            {
                return quest;
            }
        }
        return null;
    }

    /// <summary>A ready quest the quest loop may start: none the game starts at its trigger (startedBy), and only from its
    /// praise level, once the quests it follows are done; till then it waits off rails.</summary>
    static bool CanStart(ProtoQuest quest)
    {
        return string.IsNullOrEmpty(quest.startedBy) && SuperMarketMgr.Instance.curPriseLevel >= quest.priseLevel
            && (quest.after == null || System.Array.TrueForAll(quest.after, IsQuestCompleted));
    }

    public static bool IsQuestCompleted(string id)
    {
        return IsQuestCompleted(Get(id));
    }

    /// <summary>A quest the quest data does not define counts as done, so its guide never blocks.</summary>
    public static bool IsQuestCompleted(ProtoQuest quest)
    {
        return quest == null || quest.runtimeState == ProtoQuestState.Complete || !Defined(quest.id);
    }

    /// <summary>A started quest. Its own paid step is free (the storehouse order and speed-up, the shops quest's unlock,
    /// the house build, the celebrity unlock); other prices stand.</summary>
    public static bool IsQuestRunning(string id)
    {
        ProtoQuest quest = Get(id);
        return quest != null && quest.runtimeState == ProtoQuestState.Start;
    }

    public static bool IsFactoryComplete()
    {
        return IsQuestCompleted("QST_FTUE_SuperMarket_Factory_01");
    }

    /// <summary>Starts a quest that has not started and runs its start actions, on rails; the market's quest loop
    /// waits for them.</summary>
    public static void StartQuest(ProtoQuest quest)
    {
        if (IsQuestCompleted(quest) || quest.runtimeState == ProtoQuestState.Start) return;
        FTUEManager.SetOnRails(true);
        quest.runtimeState = ProtoQuestState.Start;
        quest.onStartActionSequence = SVActionManager.Instance.Execute(quest.onStartActions, quest.id);
        if (SuperMarket.Instance != null) SuperMarket.Instance._quest = quest;
    }

    /// <summary>Makes every market quest ready again, so the tutorial runs from the start.</summary>
    public static void ClearAll()
    {
        foreach (string id in MarketQuests)
        {
            ProtoQuest quest = Get(id);
            if (quest != null) quest.runtimeState = ProtoQuestState.Ready;
        }
    }
}

/// <summary>
/// 任务引导: takes the player to where a mission is done: the shelf to restock, the shop or
/// house to collect.
/// </summary>
public class MarketMissionGuideManager : Singleton<MarketMissionGuideManager>
{
    /// <summary>Restock guide: opens the storehouse at the good, or follows an empty shelf of its kind.</summary>
    public void GuideMainMissionGoodsJinHuo(MarketGoodConf good)
    {
        if (good == null || SuperMarket.Instance == null) return;
        MarketShelf shelf = SuperMarket.Instance.GetShelfEmpty(good);
        if (shelf != null)
        {
            SuperMarket.Instance.CameraFollow(shelf.gameObject);
        }
        StoreHouseManager.ShowStoreHousePanel(good);
    }

    /// <summary>The building panel at a tab; below praise level 7, where houses and shops unlock, the unlock-level
    /// toaster that a tap on them shows (MarketHouseControl, MarketShopControl).</summary>
    static void OpenJz(MarketJzCategory category)
    {
        if (SuperMarketMgr.Instance.curPriseLevel < 7)
        {
            ToasterHelper.ShowUnockInfoToaster(7, 1.5f);
            return;
        }
        MarketHud.Instance.OnJz(category);
    }

    public void GuideDailyMission(RandomMission mission)
    {
        if (mission == null || SuperMarket.Instance == null) return;
        switch (mission.missionType)
        {
            case RandomMission.RandomMissionType.PriseMission:
            case RandomMission.RandomMissionType.HouseUp:
                OpenJz(MarketJzCategory.House);
                return;
            case RandomMission.RandomMissionType.ShopCoin:
            case RandomMission.RandomMissionType.ShopUp:
                OpenJz(MarketJzCategory.Shop);
                return;
        }
        int goodId;
        if (int.TryParse(mission.missionName, out goodId))
        {
            MarketGoodConf good = MarketConfManager.instance.GetGoodDataById(goodId);
            if (good != null)
            {
                GuideMainMissionGoodsJinHuo(good);
                return;
            }
        }
        StoreHouseManager.ShowStoreHousePanel();
    }
}
