/*
 * Shows one reward with an icon resolved from its item key, the amount, and a claimed marker read
 * from EpicGiftManager. Setup prepares a claimable slot that forwards drag events to a given
 * object, while SetupForShow prepares a display-only slot with reward id 0. OnGot opens the
 * purchase window for a gold reward while gold is locked; otherwise it claims the reward if it is
 * not yet claimed.
 */
using UnityEngine;
using DalsaVan;
using System;

public class EpicAwardItem : MonoBehaviour {
    public UISprite itemIcon;
    public UILabel itemCount;
    public UISprite gotObj;
    public int rewardId;
    public bool isGold;
    public GameObject effect;

    string itemKey;
    int count;

    public void Setup(string key, int count, int rewardId, GameObject dragObj = null)
    {
        this.itemKey = key;  
        this.count = count;
        this.rewardId =rewardId;    
        var forwardEvent = this.GetComponent<UIForwardEvents>();
        if (forwardEvent != null)
        {
            forwardEvent.target = dragObj;
        }
        // Hides the marker first; Refresh then shows it again if the reward is already claimed.
        if(this.gotObj!=null)
        {
            gotObj.gameObject.SetActive(false);
        }
       
              
        Refresh();
    }

    public void SetupForShow(MarketReward reward)
    {
        this.itemKey = reward.item;
        this.count = reward.amount;
        // Id 0 marks a display-only reward, which OnGot never claims.
        this.rewardId = 0;
        if (this.gotObj != null)
        {
            gotObj.gameObject.SetActive(false);
        }

        Refresh();
    }

    void Refresh()
    {
        // Keys with an underscore are prefix_id. star_12 shows the head icon of star NPC 12 while
        // it is locked and the first comma-separated entry of its unlock config once unlocked,
        // while theme and decorate look up their configured image or icon by id. Any other prefix
        // leaves the icon unchanged.
        if(itemKey.Split('_').Length> 1 && itemKey.Split('_')[1]!=null)
        {
            if (itemKey.Split('_')[0].Equals("star"))
            {
                MarketStarNpcConf npcConf = MarketConfManager.instance.GetStarNpc(int.Parse(itemKey.Split('_')[1]));
                string[] splits =npcConf.unlockNeedItemConfig.Split(',');
                if (!MarketStarNpcManager.instance.isNpcUnlocked(int.Parse(itemKey.Split('_')[1])))
                {
                    itemIcon.SetSprite(npcConf.headIcon);
                }
                else
                {
                    itemIcon.SetSprite(splits[0]);
                }                
            }

            if (itemKey.Split('_')[0].Equals("theme"))
            {
                var conf = MarketConfManager.instance.marketshelveDecorateDic[int.Parse(itemKey.Split('_')[1])];
                itemIcon.SetSprite(conf.image);
            }

            if (itemKey.Split('_')[0].Equals("decorate"))
            {
                foreach(var v in MarketConfManager.instance.marketDecorates)
                {                   
                    if(v.id== int.Parse(itemKey.Split('_')[1]))
                    {                    
                        itemIcon.SetSprite(v.icon);
                        break;
                    }
                }
             
            }
        }
        else
        {
            // A plain number is a goods id that uses its localized icon, left unchanged if no
            // config exists; any other key, such as coin, is itself the sprite name.
            int id;       
            if (int.TryParse(itemKey,out id))
            {
               MarketGoodConf conf= MarketConfManager.instance.GetGoodDataById(id);
                if(conf!=null)
                {
                    itemIcon.SetSprite(conf.IconForCurrentLanguage());
                }
               
            }
            else
            {
                itemIcon.SetSprite(itemKey);
            }
        }
       
        itemCount.text = count.ToString();

        if (this.gotObj != null)
        {
            // Checked again on every refresh, against gold or normal rewards according to isGold.
            gotObj.gameObject.SetActive(EpicGiftManager.instance.CheckIsEarn(rewardId, isGold));
        }
    }

    public void ShowEffect(bool on)
    {
        if (effect != null)
        {
            effect.SetActive(on);
        }
    }

    public void OnGot()
    {
        if (isGold && !EpicGiftManager.instance.isUnLock)
        {
            SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"), false);
            return;
        }
        if (rewardId != 0 && !EpicGiftManager.instance.CheckIsEarn(rewardId, isGold))
        {
            EpicGiftManager.instance.EarnReward(rewardId, false, isGold);
        }
    }

    public void SetGot()
    {
        // Turns the marker on directly, without asking EpicGiftManager.
        if (this.gotObj != null && !this.gotObj.gameObject.activeSelf)
        {
            this.gotObj.gameObject.SetActive(true);
        }
    }


}
