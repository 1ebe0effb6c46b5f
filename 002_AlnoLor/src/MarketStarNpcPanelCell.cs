/*
 * One row of the star panel: it shows a star's level, xp, stats and model, and offers unlock,
 * upgrade or work depending on the star's state and the panel mode. Setup binds the config and
 * runs UpdateState, which refreshes the labels through UpdateUIState and then picks which action
 * block is visible. The unlock and upgrade buttons spend items through DeductItem, update
 * MarketStarNpcManager and save the user blob. After an upgrade, Update animates the xp bar toward
 * the manager's new values.
 */
using UnityEngine;

public class MarketStarNpcPanelCell : MonoBehaviour
{
	public GameObject dialog;

    public GameObject UnlockBlock;
    public GameObject FreeBlock;
    public GameObject UpgradeBlock;
    public GameObject NeedConditionBlock;
    public GameObject WorkBlock;

    public UILabel LvText;
    public UILabel NpcLv;
    public UILabel XpText;
    public UILabel NameText;
    public UILabel PreferItemText;
    public UILabel WaitText;
    public UILabel HeatText;
    public UILabel HeatTextNext;
    public UILabel EnergyText;
    public UILabel FansCount;
    public UILabel FansCountNext;
    public Transform ModelParentNode;
    public GameObject HideOnMax;
    public Color LevelStringColor;
    public Color LevelNumColor;
    public string LvSpriteFormat = "starNpcRelationshipLvSpFormat";
    public float xpSlider
    {
        get
        {
            return xpValue.fillAmount;
        }
        set
        {
            xpValue.fillAmount = value;
        }
    }

    public UISprite xpValue;

    public UISprite UnlockItemSp;
    public UILabel UnlockCountText;

    public UISprite UpgradeItemSp;
    public UILabel UpgradeCountText;

    public UISprite LvSprite;

    /// <summary>
    /// Set by Setup; every other method relies on it being non-null.
    /// </summary>
    MarketStarNpcConf _config;
    [HideInInspector]
    public MarketStarNpcPanel parent;
    public GameObject[] iconObjArr;

    public float AniSpeed = 0.3f;

    /// <summary>
    /// Level and xp as currently drawn; these can lag behind the manager's values while the bar
    /// animates.
    /// </summary>
    int showLv;
    float showXp;
    int showXpMax;
    /// <summary>
    /// Set after a paid upgrade; Update clears it once the bar has caught up.
    /// </summary>
    bool doAni;

    public ParticleSystem ParticleEffect;

    private void Awake()
    {
        // Kept hidden; UpdateUIState only sets its sprite and atlas.
        LvSprite.gameObject.SetActive(false);
    }


    public void Setup(MarketStarNpcConf item)
    {
        _config = item;
        SafeSetText(NameText, item.name);
        SafeSetText(PreferItemText, item.preferecesItemGood.NameForCureentLanguage());

        // The model is built only when the config names a prefab, and parent and the star camera
        // viewport are also set only in this branch.
        if (!string.IsNullOrEmpty(item.prefab))
        {
            GameObject resources = UnityEngine.Resources.Load<GameObject>(item.prefab);
            GameObject go = Instantiate(resources);
            go.transform.parent = ModelParentNode;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = resources.transform.localScale;
            // Relies on the prefab having an Animation component with an idle_char clip.
            go.GetComponent<Animation>().Play("idle_char");
            NGUITools.SetLayer(go, LayerMask.NameToLayer("StarPlayer"));
            parent = dialog.GetComponent<MarketStarNpcPanel>();
            float scaleWidth = parent.bg.transform.localScale.x / UIRoot.instance.pixelSizeAdjustment;
            float upMarginRatio = 0.015f;
            if (SVUIManager.Instance.isPad())
            {
                upMarginRatio = 0.34f;
            }
            // Viewport width as a fraction of the screen, centred horizontally. Example: a
            // background width of 900 after pixel adjustment on a 1000-pixel screen gives 0.9 -
            // 0.015 = 0.885, so x = 0.0575 and width = 0.885. On a pad, 0.34 is subtracted
            // instead.
            float bgRatio = scaleWidth / Screen.width - upMarginRatio;
            parent.starCamera.rect = new Rect((1 - bgRatio) / 2, 0, bgRatio, 1);
        }

        // Free stars get renamed upgrade and free blocks, each with an SVButtonAction component
        // added.
        if (_config.free)
        {
            UpgradeBlock.name = "UpgradeBlockGuid";
            UpgradeBlock.AddComponent<SVButtonAction>();
            
            FreeBlock.name = "FreeBlockGuid";
            FreeBlock.AddComponent<SVButtonAction>();
        }
        
        UpdateState();
    }

    private void UpdateState()
    {
        // Runs first so that showLv is reloaded before the max-level check below reads it.
        UpdateUIState();

        NeedConditionBlock.SetActive(false);
        // Stars whose unlock condition is unmet show only the condition block, with as many icons
        // as the required small level. Example: smallLevel 2 with four icons shows the first two,
        // each using the level's icon sprite.
        if (!_config.isUnlockConditionAchieved)
        {
            UnlockBlock.SetActive(false);
            UpgradeBlock.SetActive(false);
            FreeBlock.SetActive(false);
            WorkBlock.SetActive(false);
            NeedConditionBlock.SetActive(true);
            MarketPriseLevelConf needLevel = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(_config.unlockNeedPriseLevel);

            for (int i = 0; i < iconObjArr.Length; i++)
            {
                if (i < needLevel.smallLevel)
                {
                    iconObjArr[i].SetActive(true);
                    iconObjArr[i].GetComponent<UISprite>().spriteName = needLevel.icon;
                }
                else
                {
                    iconObjArr[i].SetActive(false);
                }
            }
            return;
        }

        bool isUnlocked = MarketStarNpcManager.instance.isNpcUnlocked(_config.id);

        // Locked stars show the unlock block; in employee mode the work block replaces the upgrade
        // block.
        UnlockBlock.SetActive(!isUnlocked);


        if (!MarketStarNpcPanel.instance.IsEmployee)
        {
            UpgradeBlock.SetActive(isUnlocked);
            WorkBlock.SetActive(false);
        }
        else
        {
            UpgradeBlock.SetActive(false);
            WorkBlock.SetActive(true);
        }
        FreeBlock.SetActive(false);
        // Unlocked stars outside employee mode show the upgrade cost, and at maxLv the xp text is
        // hidden and the bar is filled.
        if (isUnlocked)
        {
            if (!MarketStarNpcPanel.instance.IsEmployee)
            {
                MarketStarNpcConf.ItemCount item = _config.upgradeNeedItemValue;
                item.SetSprite(UpgradeItemSp);
                item.SetCount(UpgradeCountText);
                var maxState = showLv >= _config.maxLv;
                if (maxState)
                {
                    XpText.gameObject.SetActive(false);
                    xpSlider = 1;
                    if (HideOnMax != null)
                        HideOnMax.SetActive(false);
                }
            }
        }
        else if (_config.free)
        {
            // Locked free stars swap the unlock block for the free block.
            UnlockBlock.SetActive(false);
            FreeBlock.SetActive(true);
        }
        else
        {
            // Locked paid stars show UnlockCost, which can be a zero-coin cost during the star
            // quest.
            MarketStarNpcConf.ItemCount item = UnlockCost;
            item.SetSprite(UnlockItemSp);
            item.SetCount(UnlockCountText);
        }
    }

    /// <summary>
    /// Labels show the level one-based, so stored level 0 appears as 1. The Level line wraps the
    /// word and the number in NGUI colour codes taken from LevelStringColor and LevelNumColor.
    /// </summary>
    private void UpdateUIState()
    {
        showLv = MarketStarNpcManager.instance.getNpcLevel(_config.id);
        showXp = MarketStarNpcManager.instance.getNpcXp(_config.id);
        showXpMax = _config.upgradeNeedXpValue;
        SafeSetText(LvText, (showLv + 1).ToString());
        LvSprite.spriteName = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey(LvSpriteFormat), showLv + 1);
        string fontColor = ColorUtility.ToHtmlStringRGB(LevelStringColor);
        string fontColorNum = ColorUtility.ToHtmlStringRGB(LevelNumColor);
        NpcLv.text = string.Format("[{0}]Level[{0}] [{1}]{2}[{1}]",fontColor,fontColorNum,showLv + 1);

        LvSprite.atlas = SVUIManager.Instance.GetAtlasForSpriteName(LvSprite.spriteName);
        SafeSetText(XpText, showXp + "/" + showXpMax);
        // The bar fill is xp divided by the xp needed per level; for example, 25 of 100 gives
        // 0.25.
        xpSlider = showXp * 1f / showXpMax;

        string timestring = SVTime.SecondsAsFormattedString(_config.countDownValue, int.MaxValue, "dhm%");
        // Outside Chinese, the Chinese time units are swapped for m, s and h. The two-character
        // minute and hour words are replaced before their one-character forms, so no half of a
        // word is left behind.
        if (LanguageMgr.Instance.CurLanguageType != SystemLanguage.Chinese)
        {
            timestring = timestring.Replace("分钟","m");
            timestring = timestring.Replace("分","m");
            timestring = timestring.Replace("秒","s");
            timestring = timestring.Replace("小时","h");
            timestring = timestring.Replace("时","h");
        }
        SafeSetText(WaitText, timestring);
        SafeSetText(EnergyText, _config.addEnergyValue.ToString());
        SafeSetText(HeatText, _config.addHeartValue.ToString());


        SafeSetText(FansCount, _config.starFanCount.ToString());
        SafeSetText(HeatTextNext, _config.addHeartValueNext.ToString());
        SafeSetText(FansCountNext, _config.starFanCountNext.ToString());
    }

    /// <summary>
    /// Animates the bar after an upgrade. Example: need 100 and xp 80, and the upgrade gives 30, so
    /// the manager now holds the next level with xp 10. Because the level is ahead, the bar runs
    /// from 80 to 100; at 100 UpdateState shows the new level and showXp restarts at 0. Then xp 10
    /// is ahead, so the bar runs from 0 to 10. After that neither is ahead, and doAni is cleared.
    /// </summary>
    public void Update()
    {
        if (doAni)
        {
            int upgradeValue = -1;
            if (MarketStarNpcManager.instance.getNpcLevel(_config.id) > showLv)
            {
                upgradeValue = _config.upgradeNeedXpValue;
            }
            else if (MarketStarNpcManager.instance.getNpcXp(_config.id) > showXp)
            {
                upgradeValue = MarketStarNpcManager.instance.getNpcXp(_config.id);
            }
            else
            {
                doAni = false;
            }
            if (upgradeValue > 0)
            {
                // With AniSpeed 0.3, a full bar fills in about 3.3 seconds.
                showXp += Time.deltaTime * showXpMax * AniSpeed;
                // Clamping makes showXp land exactly on showXpMax, so the equality test below can
                // detect the level-up.
                showXp = Mathf.Min(showXp, showXpMax, upgradeValue);

                if (showXp.Equals(showXpMax)) //升级了
                {
                    // UpdateState reloads showXp from the manager, so it is reset to 0 afterwards
                    // for the bar to rise again toward the new xp.
                    UpdateState();
                    showXp = 0;
                }
                else
                {
                    SafeSetText(XpText, Mathf.RoundToInt(showXp) + "/" + showXpMax);
                    xpSlider = showXp * 1f / showXpMax;
                }
            }
        }
    }

    private void PlayEffect()
    {
        SVSoundManager.Instance.PlaySoundEvent("starNpcUpgrade");
        if (ParticleEffect != null)
        {
            // Passing true also plays child particle systems.
            ParticleEffect.Play(true);
        }
    }

    /// <summary>
    /// Null labels are skipped, so a cell that lacks some of the optional labels still sets up.
    /// </summary>
    private void SafeSetText(UILabel LvText, string p)
    {
        if (LvText != null)
        {
            LvText.text = p;
        }
    }

    /// <summary>The celebrity quests' unlock is free (MarketGuideManager.IsQuestRunning), shown so from the panel opened
    /// for the first quest, before the guide starts the second.</summary>
    MarketStarNpcConf.ItemCount UnlockCost
    {
        get
        {
            ProtoQuest quest = LocalMonitor.cur_quest;
            // A coin,0 cost is returned only while the current quest id starts with the star quest
            // prefix and step _1 is not completed; otherwise the config's unlock cost is used.
            return quest != null && quest.id.StartsWith("QST_FTUE_SuperMarket_StarNpc") && !MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_StarNpc_1")
                ? new MarketStarNpcConf.ItemCount("coin,0") : _config.unlockNeedItemValue;
        }
    }

    public void OnClickUnlock()
    {
        // Guards: a star that is already unlocked, or whose condition is unmet, gets a toaster and
        // spends nothing.
        if (MarketStarNpcManager.instance.isNpcUnlocked(_config.id))
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZUnlocked"), 1.5f);
            return;
        }
        if (!_config.isUnlockConditionAchieved)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("UnlockConditionUnreached"), 1.5f);
            return;
        }

        // On success, the star is unlocked before UpdateState so the refresh sees it, and the blob
        // is saved at once. On failure, the missing amount is reported and the dialog closes.
        UnlockCost.DeductItem(
            (d)=>
            {
                DalsaVan.Singleton<SuperMarketMgr>.Instance.SaveConsumeLog(ConsumeType.Unlock,d.count,1,d.itemID);
                MarketStarNpcManager.instance.setNpcUnlock(_config.id);
                PlayEffect();
                UpdateState();

                MarketHud.Instance.ShowStarNpcUnlock(_config);

                SVGameManager.Instance.SaveUserBlob(true);
                SocialNet.SendUserInfo();

            },"StarNpcUnlock",_config.id,1 ,
            (d)=>{
                SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, d.count,null,false,d.itemID);
                SVUIManager.Instance.CloseDialog(dialog);
            }
            );
    }

    public void OnClickUpgrade()
    {
        // Refused at maxLv. On success, updateNpcLevel applies the xp and doAni hands the refresh
        // to Update, which redraws the level once the bar reaches full.
        if (MarketStarNpcManager.instance.getNpcLevel(_config.id) >= _config.maxLv)
        {
            MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("MaxRelationshipTip"), _config.name), 1.5f);
            return;
        }


        _config.upgradeNeedItemValue.DeductItem(
            (d)=>
            {
                DalsaVan.Singleton<SuperMarketMgr>.Instance.SaveConsumeLog(ConsumeType.Upgrade,d.count,1,d.itemID);

                PlayEffect();
                MarketStarNpcManager.instance.updateNpcLevel(_config.id);
                doAni = true;

                SVGameManager.Instance.SaveUserBlob(true);
                SocialNet.SendUserInfo();
            },"StarNpcUpgrade",_config.id,_config.level,
            (d)=>{
                SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, d.count,null,false,d.itemID);
                SVUIManager.Instance.CloseDialog(dialog);
            }
            );
    }

    /// <summary>
    /// Passes the star id to the waiting callback once, then clears it so it cannot fire twice and
    /// closes the panel; without a callback it does nothing.
    /// </summary>
    void OnClickWork()
    {
        if (MarketStarNpcPanel.instance.EmployeeStarEvt != null)
        {
            MarketStarNpcPanel.instance.EmployeeStarEvt(_config.id);
            MarketStarNpcPanel.instance.EmployeeStarEvt = null;

            MarketStarNpcPanel.instance.OnClose();
        }
    }
}
