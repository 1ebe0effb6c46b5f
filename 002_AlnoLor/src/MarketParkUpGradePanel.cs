/*
 * Shows the upgrade dialog for a parking space's level, which is capped at 10. SetUp stores the
 * Park, and init looks up the ParkConf for its current level. updateMsg uses that config for the
 * cost and the current/next earn-rate columns, or for a single column at level 10 or more.
 * OnConfirm checks the local balance and asks the server. On success it charges and logs the cost,
 * raises the Park level, reruns init, plays the effect and refreshes the owning MarketParkControl.
 * Awake disperses the HUD tween and OnDestroy resets it.
 */
using System;
using UnityEngine;
using DalsaVan;

public class MarketParkUpGradePanel : MonoBehaviour
{

    public static MarketParkUpGradePanel Instance;

    private Park parkData;
    private ParkConf parkConf;

    public UILabel lblLevel;
    public UILabel lblCost;
    public UISprite iconCost;
    public ParkUpGradeMsg CurMsg;
    public ParkUpGradeMsg NextMsg;
    public GameObject btnUpGrade;
    public GameObject btnMaxLevel;

    public GameObject layoutCurMsg;
    public GameObject layoutJiantou;
    public GameObject layoutNextMsg;

    private MarketParkControl marketParkControl;

    public ParticleSystem ParticleEffect;
    public AudioClip soundLvUp;

    #region mono

    /// <summary>
    /// The single column moves here when the max-level layout hides the current-level column and
    /// the arrow.
    /// </summary>
    private Vector3 nextMsgPos = new Vector3(60, 55, 0);

    void Awake()
    {
        Instance = this;

        MarketHudTween.RaiseTween(HUDTweenType.disperse);
        LogAnalyticsManager.instance.SendShowPageLog(1140, false);
    }

    #endregion

    public void SetUp(Park park)
    {
        if (park != null)
        {
            parkData = park;
            init();
        }
    }

    public void SetUp(Park park,MarketParkControl mpc)
    {
        if (park != null)
        {
            parkData = park;
            marketParkControl = mpc;
            init();
        }
    }

    /// <summary>
    /// Requires parkConf from init. Below level 10 it shows the cost and the current versus next
    /// rate. If no config exists for the next level, the next column keeps its previous text.
    /// </summary>
    private void updateMsg()
    {
        lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), parkData.level);
        if (parkData.level < 10)
        {
            btnUpGrade.SetActive(true);
            btnMaxLevel.SetActive(false);

            lblCost.text = parkConf.upgradeCurrency.amount.ToString();
            iconCost.SetSprite(parkConf.upgradeCurrency.Icon);

            layoutCurMsg.SetActive(true);
            layoutJiantou.SetActive(true);
            layoutNextMsg.SetActive(true);


            CurMsg.lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), parkConf.level);
            // Rounds to the nearest percent: an earnRate of 0.256 gives 25.6 + 0.5 = 26.1,
            // truncated to "26%".
            CurMsg.lblEarn.text = string.Format("{0}%", (int)(parkConf.earnRate * 100 + 0.5f));

            ParkConf nextParkConf = MarketConfManager.instance.GetParkConf(parkData.id, parkData.level+1);
            if (nextParkConf != null)
            {
                NextMsg.lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), nextParkConf.level);
                NextMsg.lblEarn.text = string.Format("{0}%", (int)(nextParkConf.earnRate * 100 + 0.5f));
            }
        }
        else
        {
            // At level 10 or more, only the next column is shown, repositioned and filled from the
            // current config.
            btnUpGrade.SetActive(false);
            btnMaxLevel.SetActive(true);
            layoutCurMsg.SetActive(false);
            layoutJiantou.SetActive(false);
            layoutNextMsg.SetActive(true);

            NextMsg.lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), parkConf.level);
            NextMsg.lblEarn.text = string.Format("{0}%", (int)(parkConf.earnRate * 100 + 0.5f));
            layoutNextMsg.transform.localPosition = nextMsgPos;
        }
    }

    #region 点击

    private void OnConfirm()
    {
        if (parkData.level >= 10)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ParkLevelMaxLevel"));
            return;
        }
        // The balance is checked locally, and currency is removed only after the server reports
        // status 1.
        if (InventoryHelper.Currency.GetCount(parkConf.upgradeCurrency.key) >= parkConf.upgradeCurrency.amount)
        {
            CustomRequest.Instance.UpgradeParkLot(parkData.id.ToString(), (int state, string msg, string resultStr) =>
            {
                if (state == 1)
                {
                    int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1)
                    {
                        return;
                    }
                    if (parkConf.upgradeCurrency.key.Contains("coin"))
                    {
                        DalsaVan.Singleton<SuperMarketMgr>.Instance.carParkChargeCoin += parkConf.upgradeCurrency.amount;
                    }
                    else if (parkConf.upgradeCurrency.key.Contains("key"))
                    {
                        DalsaVan.Singleton<SuperMarketMgr>.Instance.carParkChargeKey += parkConf.upgradeCurrency.amount;
                    }

                    InventoryHelper.Currency.Remove(parkConf.upgradeCurrency.key, parkConf.upgradeCurrency.amount, "UpGradePark");
                    int consumekeyNum = 0;
                    int consumecoinNum = 0;
                    if (parkConf.upgradeCurrency.key == "key")
                    {
                        consumekeyNum = parkConf.upgradeCurrency.amount;
                    }
                    else if (parkConf.upgradeCurrency.key == "coin")
                    {
                        consumecoinNum = parkConf.upgradeCurrency.amount;
                    }
                    // Logs the target level, so a park at level 4 is logged as 5, because the
                    // increment comes after this call.
                    LogAnalyticsManager.instance.SendCarParkingLotLog(55000 + parkConf.id, parkData.level + 1, consumekeyNum, consumecoinNum);
                    MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ParkLevelUpSuccess"));
                    // The level is raised before init so the config lookup and labels use the new
                    // level. parkData is then passed back to the control to redraw the widget.
                    parkData.level += 1;
                    init();
                    PlayEffect();
                    // marketParkControl is set only by the two-argument SetUp.
                    marketParkControl.UpdatePark(parkData);
                }
            });

        }
        else
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty,string.Empty,parkConf.upgradeCurrency.amount, null, false, parkConf.upgradeCurrency.key);
        }
    }

    private void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    #endregion


    /// <summary>
    /// Marked Serializable so Unity can show and assign the two labels of CurMsg and NextMsg in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class ParkUpGradeMsg
    {
        public UILabel lblLevel;
        public UILabel lblEarn;
    }

    private void init()
    {
        if (parkData != null)
        {
            parkConf = MarketConfManager.instance.GetParkConf(parkData.id, parkData.level);
            updateMsg();
        }
    }

    void OnDestroy()
    {
        // Resets the HUD tween unconditionally, pairing with the disperse in Awake.
        MarketHudTween.RaiseReset(HUDTweenType.disperse);
    }

    private void PlayEffect()
    {
        NGUITools.PlaySound(soundLvUp);

        if (ParticleEffect != null)
        {
            // Passing true also plays particle systems on child objects.
            ParticleEffect.Play(true);
        }
        
    }
}
