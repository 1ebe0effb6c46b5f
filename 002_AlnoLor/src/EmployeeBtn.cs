/*
 * Drives one shop's employee badge, which shows a worker's head and an hh:mm:ss countdown, or an
 * add icon when the slot is empty. SetInfo loads or clears the worker and restarts the clock, and
 * Update counts it down each frame. On expiry outside visit mode, Update asks the server to end
 * the work, passes the reward count to EmployeeManager and empties the badge. A click opens the
 * employee dialog in one of three modes, chosen by visit mode and whether the slot is taken.
 */
using UnityEngine;
using System;

public class EmployeeBtn : MonoBehaviour
{
    public UIEventListener listener;
    public UISprite Head;
    public UILabel TimeRemain;
    public ShopWorkInfo info;
    public GameObject TimeObj;
    public GameObject Add;
    public int id;
    bool _run;
    bool visit;
    double RemainTime;
    DateTime time;

    void Awake()
    {
        if (listener == null)
        {
            listener = GetComponent<UIEventListener>();
        }
        gameObject.SetActive(true);
        // Clicks are ignored while decorating. In the player's own market the dialog gets the full
        // worker info. When visiting, an empty slot opens it through ApplyWork with the friend's
        // uid and a taken slot through ViewWork.
        listener.onClick += (go) =>
        {
            var mode = SuperMarket.Instance.curDecorateMode;
            if (mode == DecorateMode.Decorate)
            {
                return;
            }
            var dialog = Resources.Load<SVDialog>("prefab_res/Resources/supermarket/EmployeeHud");
            if (!MarketHud.isVisitMode)
            {
                SVUIManager.Instance.OpenDialog(dialog, false).GetComponent<Employee>().HudInit(info, RemainTime, id);
            }
            else
            {
                if (info == null)
                {
                    SVUIManager.Instance.OpenDialog(dialog, false).GetComponent<Employee>().ApplyWork((long)DalsaVan.Singleton<ParkSystemManager>.Instance.FriendUid, id);
                }
                else
                {
                    SVUIManager.Instance.OpenDialog(dialog, false).GetComponent<Employee>().ViewWork(info, RemainTime, (long)DalsaVan.Singleton<ParkSystemManager>.Instance.FriendUid, id);
                }
            }
        };
        _run = false;
        Head.gameObject.SetActive(false);
        TimeObj.SetActive(false);
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause && _run)
        {
            // EndTime holds the milliseconds left when SetInfo ran, so the remainder is rebuilt
            // from wall-clock time since then: EndTime 90000 after 30 s away gives (90000 − 30000)
            // / 1000 = 60 s.
            RemainTime = (info.EndTime - (DateTime.Now - time).TotalMilliseconds) / 1000d;
        }
    }

    public void SetInfo(ShopWorkInfo info, int id, bool visit)
    {
        Head.gameObject.SetActive(info != null);
        TimeObj.SetActive(info != null);
        _run = info != null;
        this.id = id;
        this.info = info;
        if (info != null)
        {
            RemainTime = info.EndTime / 1000d;
        }
        Add.SetActive(info == null);
        this.visit = visit;
        if (info != null)
        {
            MarketIconManager.SetUserIcon(info.WorkerFace, Head);
        }
        // OnApplicationPause uses this stamp to rebuild the countdown after a pause.
        time = DateTime.Now;
    }

    void Update()
    {
        if (!_run) return;
        RemainTime -= Time.deltaTime;
        // The int cast applies before the division: RemainTime 3725.4 gives 1 h, 125 / 60 = 2 min
        // and 3725 − 3600 − 120 = 5 s, shown as 01:02:05.
        int hour = (int)RemainTime / 3600;
        int min = (int)RemainTime % 3600 / 60;
        int sec = (int)RemainTime - hour * 3600 - min * 60;
        string str = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
        TimeRemain.text = str;

        if (RemainTime <= 0)
        {
            if (!visit)
            {
                CustomRequest.Instance.EndWork(info.WorkerUid.ToString(), "0", (state, msg, resultStr) =>
               {
                   if (state == 1)
                   {
                       var status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                       if (status != 1)
                       {
                           return;
                       }
                       var uid = (long)LitJson.JsonMapper.ToObject(resultStr)["data"]["workUid"];
                       var shopid = (int)LitJson.JsonMapper.ToObject(resultStr)["data"]["workShopId"];
                       var count = (int)LitJson.JsonMapper.ToObject(resultStr)["data"]["workedReward"]["shopWorkCount"][shopid];
                       ShopAwardInfo awardInfo = new ShopAwardInfo() { WorkerId = uid, ShopId = shopid, Count = count };
                       EmployeeManager.Instance.AwardUpdate(awardInfo);
                       EmployeeManager.Instance.remainTime = -1;
                   }
               });
            }
            // Clearing the slot stops _run, so the end request is sent once per expiry.
            SetInfo(null, id, visit);
        }
    }
}
