/*
 * Drives the shop-worker dialog for both the player's own shop and a visited shop. HudInit,
 * ApplyWork and ViewWork set the worker info, ids, a countdown and a Status, and the OnDeclare
 * handler added in Awake calls ViewChange so each state change redraws panels, buttons and labels.
 * Update counts RemainTime down and, at zero, returns work or idle to idle with the current
 * cooldown, and visit_work to visit_idle. The buttons request help through a hidden world chat
 * message, pay keys to skip the request cooldown, or start work at the visited shop through a
 * server request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;
public class Employee : MonoBehaviour
{
    /// <summary>
    /// Worker and reward data for the running work; ViewChange, the head click and the visit_work
    /// countdown read it.
    /// </summary>
    private ShopWorkInfo info;

    /// <summary>
    /// Seconds left on the countdown shown on the buttons: the work time while someone works, or
    /// the help-request cooldown when idle on the own shop.
    /// </summary>
    private double RemainTime;
    public static double Interval = 3600;//打工持续时间(s)

    private int ShopId;
    private long UserId;
    /// <summary>
    /// Only OnDestroy reads this flag, to decide whether a work state belongs to the own shop.
    /// </summary>
    public bool isVisit = false;

    BindableProperty<Status> status = new BindableProperty<Status>();
    public UIEventListener Btn_Close;

    public GameObject HomeWork;
    public GameObject HomeUnWork;
    public GameObject VisitWork;
    public GameObject VisitUnWork;

    public UILabel CoinGet;
    public UILabel PointGet;
    public UILabel CoinAddition;
    public UILabel PointAddition;
    public UILabel ApplyHelp;
    public UILabel StartWork;
    public UISprite Head;
    public UISprite None;
    public UILabel Name;

    public UIEventListener Btn_ApplyHelp;
    public UIEventListener Btn_Work;

    public SVDialog starNpcDialog;

    public void Awake()
    {
        // Registers this dialog with EmployeeManager while it is open; OnDestroy clears the
        // reference.
        EmployeeManager.Instance.Employeeobj = this.gameObject;
        // Disperses the market HUD while the dialog is open; OnDestroy resets it only for own-shop
        // states.
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
        Btn_Close.onClick += (delegate(GameObject go)
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        });
        Head.GetComponent<UIEventListener>().onClick += (delegate(GameObject go)
        {
            // A profile opens only when a worker is shown, and never for the player's own account.
            if (status.Value == Status.idle || status.Value == Status.visit_idle)
            {
                return;
            }
            if (info == null)
            {
                return;
            }

            EmployeeFriendInfo fInfo = new EmployeeFriendInfo()
            {
                level = info.WorkerLevel,
                birthday = info.WorkerBirthday,
                name = info.WorkerName,
                face = info.WorkerFace,
                uid = info.WorkerUid,
            };
            if (fInfo.uid == (long)SocialNet.UserID)
            {
                return;
            }
            // The uid is cast to ulong to compare it against the friend list entries.
            bool isZhiYou = FriendSystemManager.FriendList.Find(obj => obj.uid == (ulong)info.WorkerUid) != null;
            SVDialog dialogPrefab = Resources.Load<SVDialog>("prefab_res/Resources/supermarket/EmployeeFriend");
            SVDialog d = SVUIManager.Instance.OpenDialog(dialogPrefab).GetComponent<SVDialog>();
            d.GetComponent<EmployeeFriend>().Init(fInfo, isZhiYou);
        });

        Btn_ApplyHelp.onClick += (delegate(GameObject go)
        {
            // Help can only be requested from the own shop with no worker.
            if (status.Value != Status.idle)
            {
                return;
            }
            // While the cooldown runs, the player is offered to skip it for 5 keys instead of
            // sending a request.
            if (EmployeeManager.Instance.coolingOff.Value > 0)
            {
                // Button order matches the callback array: Cancel first, then OK (pay the keys).
                SVGenericMultifunctionDialog mulDialog = SVGenericMultifunctionDialog.Open("", LanguageConfManager.Instance.GetLanguageStrByKey("TradeAd"),
                    new string[] { LanguageConfManager.Instance.GetLanguageStrByKey("XCancel"), LanguageConfManager.Instance.GetLanguageStrByKey("OK") });
                Action callBack = new Action(delegate()
                {
                    SVInventory inventory = InventoryHelper.Currency;
                    int cost = 5;
                    int amount = inventory.GetCount("key");
                    if (amount >= cost)
                    {
                        inventory.Remove("key", cost, "tradeAD");
                        EmployeeManager.Instance.coolingOff.Value = 0;
                        // A small positive RemainTime makes the next Update frames reach zero and
                        // call HudInit(null, ...), which rereads the now-zero cooldown, whitens
                        // the button and stays idle.
                        RemainTime = 0.1;
                    }
                    else
                    {
                        SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", cost, null, true, "key");
                    }
                });
                Action cancel = new Action(delegate()
                {
                    SVUIManager.Instance.CloseDialog(mulDialog.gameObject);
                });
                mulDialog.ShowCloseButton = true;
                mulDialog.DismissOnAnyButton = true;
                mulDialog.DismissOnFocusOutside = true;
                mulDialog.SetButtonCallbacks(new Action[] { cancel, callBack });
                if (cancel != null)
                {
                    mulDialog.SetOutOfBoundsCallback(cancel);
                }
            }
            else
            {
                // The request travels as a hidden world chat message with this user's id and the
                // shop id, e.g. [Hide][Employee][args=SendWorkApply|42|3] for user 42 and shop 3.
                NewChatManager.Instance.playerChatMsg.msg = "[Hide][Employee][args=SendWorkApply|" + SocialNet.UserID + "|" + ShopId + "]";
                NewChatManager.Instance.playerChatMsg.srcIcon = string.Empty;
                NewChatManager.Instance.playerChatMsg.vip = PlayerPrefs.GetInt("LtVip", 0);
                NewChatManager.Instance.playerChatMsg.date = SVTime.getServerTime().Date;
                CustomRequest.Instance.SendWorldMsg(NewChatManager.Instance.playerChatMsg, (int state, string msg2, string resultStr) =>
                {
                    // Only a transport state of 1 with a JSON status of 1 counts as sent; any
                    // other result is dropped without a message.
                    if (state == 1)
                    {
                        int status = (int)JsonMapper.ToObject(resultStr)["status"];
                        if (status != 1)
                        {
                            return;
                        }

                        ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("AnnounceInfoSuccess"));
                        EpicGiftManager.instance.RecordTask(27, 0);
                        // Starts the 600-second request cooldown that HudInit later loads into
                        // RemainTime.
                        EmployeeManager.Instance.coolingOff.Value = 600;
                        Action<int, string, string> cResult = ((int state1, string msg1, string resultStrN) =>
                        {
                            if (state1 == 1)
                            {
                                int statusN = (int)JsonMapper.ToObject(resultStrN)["status"];
                                if (statusN != 1)
                                {
                                    return;
                                }
                                
                                string rMessages = JsonMapper.ToObject(resultStrN)["data"]["msg"].ToJson();
                                List<ChatMsg> ltml = JsonMapper.ToObject<List<ChatMsg>>(rMessages);
                                foreach (ChatMsg msg in ltml)
                                {
                                    ChatManager.Instance.AddWorldChat(msg);
                                }
                            }
                        });
                        // After a successful send, fetches the latest world messages and appends
                        // each one to the world chat.
                        CustomRequest.Instance.ReceiveWorldMsg(cResult);
                    }
                });

                // The dialog closes as soon as the send is issued, without waiting for the reply.
                SVUIManager.Instance.CloseDialog(gameObject);
            }
        });

        Btn_Work.onClick += (delegate(GameObject go)
        {
            // Starting work is only offered in a visited shop with no worker, and not while
            // EmployeeManager still counts down the player's own work.
            if (status.Value != Status.visit_idle)
            {
                return;
            }

            if (EmployeeManager.Instance.remainTime > 0)
            {
                ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("YouAreBusy"));
                return;
            }

            CustomRequest.Instance.StartWork(UserId.ToString(), ShopId.ToString(), (int state, string msg, string resultStr) =>
            {
                if (state == 1)
                {
                    int status = (int)JsonMapper.ToObject(resultStr)["status"];
                    if (status != 1)
                    {
                        return;
                    }
                    LtLog.Info("开始打工：" + SocialNet.UserID.ToString() + "-->" + UserId + "  " + ShopId);

                    // The work record's numbers arrive as strings and are parsed here; the
                    // response's friendId becomes Capitalist.
                    string workJson = JsonMapper.ToObject(resultStr)["data"]["work"].ToJson();
                    Work workInfo = JsonMapper.ToObject<Work>(workJson);
                    ShopWorkInfo sInfo = new ShopWorkInfo()
                    {
                        CoinAddition = int.Parse(workInfo.coinUp),
                        CoinAward = int.Parse(workInfo.coin),
                        PointAddition = int.Parse(workInfo.spUp),
                        PointAward = int.Parse(workInfo.sp),
                        WorkerUid = long.Parse(workInfo.uid),
                        WorkerName = workInfo.name,
                        WorkerFace = workInfo.face,
                        WorkerLevel = workInfo.level,
                        WorkerBirthday = workInfo.birthday,
                        ShopId = int.Parse(workInfo.id),
                        WorkTime = int.Parse(workInfo.time),
                        Capitalist = long.Parse((string)JsonMapper.ToObject(resultStr)["data"]["friendId"])
                    };
                    // Turns the absolute end time into milliseconds left: now is server time in
                    // seconds since the epoch shifted to local time, so an endTime 1000 s after
                    // now gives EndTime 1,000,000.
                    DateTime mdate = SVTime.getServerTime();
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));      //  当地时区
                    long nowSeconds = (long)(mdate - startTime).TotalSeconds;
                    sInfo.EndTime = (workInfo.endTime - nowSeconds) * 1000;
                    EmployeeManager.Instance.EmployeeUpdate(sInfo);
                    EpicGiftManager.instance.RecordTask(30);
                    LogAnalyticsManager.instance.SendShowPageLog(12);
                }
                else if (state == 90)
                {
                    ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_AlreadyWorker"));
                }
                else
                {
                    ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("DaGongFail"));
                }
            });
            Debug.LogError(UserId + "  " + ShopId);

            // Closes immediately; the toasters and EmployeeUpdate run later from the callback.
            SVUIManager.Instance.CloseDialog(gameObject);
        });

        status.OnDeclare += delegate(Employee.Status newVal)
        {
            ViewChange(newVal);
        };
    }

    /// <summary>
    /// Head shows in work states and None in idle ones, each of the four panels matches one status,
    /// and home states show Btn_ApplyHelp while visit states show Btn_Work. info must be non-null
    /// for work and visit_work, since the name, icon and percentages come from it.
    /// </summary>
    void ViewChange(Status status)
    {
        bool idle = status == Status.idle || status == Status.visit_idle;
        Head.gameObject.SetActive(!idle);
        None.gameObject.SetActive(idle);
        HomeWork.SetActive(status == Status.work);
        HomeUnWork.SetActive(status == Status.idle);
        VisitWork.SetActive(status == Status.visit_work);
        VisitUnWork.SetActive(status == Status.visit_idle);

        idle = status == Status.visit_work || status == Status.visit_idle;
        Btn_ApplyHelp.gameObject.SetActive(!idle);
        Btn_Work.gameObject.SetActive(idle);

        // Captions appear only in their idle state; Update overwrites both labels with the
        // countdown while RemainTime is positive.
        ApplyHelp.text = status == Status.idle ? LanguageConfManager.Instance.GetLanguageStrByKey("ApplyForWork") : string.Empty;
        StartWork.text = status == Status.visit_idle ? LanguageConfManager.Instance.GetLanguageStrByKey("WorkNow") : string.Empty;

        if (status == Status.work)
        {
            CoinAddition.text = info.CoinAddition + "%";
            PointAddition.text = info.PointAddition + "%";
        }

        if (status == Status.idle || status == Status.visit_idle)
        {
            Name.text = LanguageConfManager.Instance.GetLanguageStrByKey("WorkerIdle");
        }
        else
        {
            Name.text = info.WorkerName;
            MarketIconManager.SetUserIcon(info.WorkerFace, Head);
        }
    }

    /// <summary>
    /// Only own-shop states undo the HUD disperse started in Awake.
    /// </summary>
    public void OnDestroy()
    {
        if ((status.Value == Status.work && !isVisit) || status.Value == Status.idle)
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
        EmployeeManager.Instance.Employeeobj = null;
    }

    /// <summary>
    /// Shows a visited shop with no worker; the ids are kept for the start-work request.
    /// </summary>
    public void ApplyWork(long UserId, int ShopId)
    {
        status.Value = Status.visit_idle;
        this.UserId = UserId;
        this.ShopId = ShopId;
    }

    /// <summary>
    /// The shown reward is the elapsed share of Interval: 900 s left of 3600 gives rate 0.75, so a
    /// CoinAward of 200 shows 150.
    /// </summary>
    public void ViewWork(ShopWorkInfo info, double remainTime, long UserId, int ShopId)
    {
        // info is set before status so the visit_work redraw can read the worker's name and face.
        this.info = info;
        RemainTime = remainTime;
        float rate = (float)(1 - (RemainTime / Interval));
        CoinGet.text = Mathf.FloorToInt(info.CoinAward * rate).ToString();
        PointGet.text = Mathf.FloorToInt(info.PointAward * rate).ToString();

        status.Value = Status.visit_work;
        this.UserId = UserId;
        this.ShopId = ShopId;
    }
    /// <summary>
    /// Non-null info means work is running (work, or visit_work in visit mode) with RemainTime as
    /// countdown; null means no worker, giving idle with the cooldown as countdown on the own shop,
    /// or visit_idle when visiting.
    /// </summary>
    public void HudInit(ShopWorkInfo info, double RemainTime, int id)
    {
        this.info = info;
        ShopId = id;
        if (info != null)
        {
            this.RemainTime = RemainTime;
            CoinAddition.text = info.CoinAddition + "%";
            PointAddition.text = info.PointAddition + "%";

            status.Value = (MarketHud.isVisitMode) ? Employee.Status.visit_work : Employee.Status.work;
        }
        else
        {
            if (!MarketHud.isVisitMode)
            {
                this.RemainTime = EmployeeManager.Instance.coolingOff.Value;
                // The inner sprite turns black while the cooldown runs and white once it is zero.
                Btn_ApplyHelp.transform.Find("Btn_ApplyHelp").GetComponent<UISprite>().color = (this.RemainTime > 0) ? Color.black : Color.white;
                status.Value = Status.idle;
            }
            else
            {
                status.Value = Status.visit_idle;
            }

        }


    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens per frame once RemainTime is zero or below.
        if (RemainTime > 0)
        {
            RemainTime -= Time.deltaTime;
            // Splits whole seconds into hours, minutes and seconds: 3725.4 s gives 1, 2 and 5,
            // shown as 01:02:05 on both labels.
            int h = (int)RemainTime / 3600;
            int m = ((int)RemainTime % 3600) / 60;
            int s = (int)RemainTime - (h * 3600) - (m * 60);
            string timeStr = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
            ApplyHelp.text = timeStr;
            StartWork.text = timeStr;
            if (status.Value == Status.visit_work)
            {
                // In visit_work the shown rewards grow with elapsed time at the same rate as in
                // ViewWork.
                float rate = (float)(1 - RemainTime / Interval);
                CoinGet.text = Mathf.FloorToInt(info.CoinAward * rate).ToString();
                PointGet.text = Mathf.FloorToInt(info.PointAward * rate).ToString();
            }
            // At expiry, work and idle fall back to HudInit(null, ...), and visit_work becomes
            // visit_idle; visit_idle has no transition.
            if (RemainTime <= 0)
            {
                if (status.Value == Status.work)
                {
                    HudInit(null, 0, ShopId);
                }
                else if (status.Value == Status.idle)
                {
                    HudInit(null, 0, ShopId);
                }
                else if (status.Value == Status.visit_work)
                {
                    ApplyWork(UserId, ShopId);
                }

            }
        }
    }
    /// <summary>
    /// work and idle are the own shop with and without a worker; visit_work and visit_idle are the
    /// same for a visited shop.
    /// </summary>
    public enum Status
    {
        work,
        visit_work,
        idle,
        visit_idle
    }
}
