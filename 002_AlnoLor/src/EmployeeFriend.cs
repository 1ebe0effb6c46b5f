/*
 * Shows another player's card, filled by Init from EmployeeFriendInfo, with age and constellation
 * derived from the birthday and prize-level stars taken from config. A friend gets a visit button
 * and anyone else an add-friend button. The static cache of uids whose add request succeeded is
 * shared by every card, so a later card for the same player shows the greyed button and ignores
 * taps. Visiting closes this card and any open employee dialog, starts the visit, and closes the
 * friend market dialog once the visit completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmployeeFriendInfo
{
    public string name;
    public int face;
    public string birthday;
    public int level;
    public long uid;
}

public class EmployeeFriend : MonoBehaviour
{
    public UISprite spriteIcon;
    public UILabel lblName;
    public UILabel lblPriseLevel;
    public UILabel lblAge;
    public UILabel lblXingZuo;
    public GameObject[] market_level;
    /// <summary>
    /// This flag is static, so only the first card woken in the process sends the request in Awake.
    /// </summary>
    static bool isFriendInit = false;

    public UIEventListener btn_addFirend;
    public UIEventListener btn_visit;
    public UIEventListener btn_close;

    public static Dictionary<long, byte> cache = new Dictionary<long, byte>();
    bool isSend = false;
    EmployeeFriendInfo info;

    public UILabel uid;
    void Awake()
    {
        if (!isFriendInit)
        {
            isFriendInit = true;
            AlnoLor.FmRequest.Send(657665u);
        }

        btn_close.onClick += go =>
        {
            SVUIManager.Instance.CloseDialog(gameObject, false, false);
        };

        btn_addFirend.onClick += go =>
        {
            if (isSend)
                return;
            if (cache.ContainsKey(info.uid))
            {
                return;
            }
            if (info == null)
                return;
            AlnoLor.FmRequest.SendWithReconnect(657667u, 657667, (int p) =>
            {
                // Set only in the success callback, so a refused request can be sent again; a
                // second success for the same uid only marks it again.
                isSend = true;
                btn_addFirend.transform.Find("Sprite").GetComponent<UISprite>().color = Color.black;
                SVUIManager.Instance.CloseDialog(gameObject, false, false);
                cache[info.uid] = 1;
            }, null, "lw", info.uid, "AddQuestMsg");
        };

        btn_visit.onClick += go =>
        {
            SVUIManager.Instance.CloseDialog(gameObject, false, false);
            if (EmployeeManager.Instance.Employeeobj != null)
            {
                // The employee dialog is flagged through isVisit before it is closed for the
                // visit.
                EmployeeManager.Instance.Employeeobj.GetComponent<Employee>().isVisit = true;
                var dialog = EmployeeManager.Instance.Employeeobj;
                SVUIManager.Instance.CloseDialog(dialog, false, false);
            }
            // The uid is cast from long to ulong for the visit call; on completion the player's
            // name and face are stored with MarketVisitOthersManager.
            MarketVisitOthersManager.Instance.Visit((ulong)info.uid, VisitFocusArea.Parks, () =>
            {
               MarketVisitOthersManager.Instance.UpdateOthersInofDic((ulong)info.uid, new OthersInfo(info.name,info.face));
               var dialog = MarketHud.Instance.friend_Market;
               if (dialog != null)
               {
                   SVUIManager.Instance.CloseDialog(dialog.gameObject, false, false);
               }
            });
        };
    }

    public void Init(EmployeeFriendInfo info, bool isFriend)
    {
        this.info = info;
        lblName.text = info.name;
        lblAge.text = MarketTools.GetAgeByBirthday(info.birthday).ToString();
        lblXingZuo.text = MarketTools.GetConstellByBirthday(info.birthday);
        MarketIconManager.SetUserIcon(info.face, spriteIcon);
        MarketPriseLevelConf priseConfig = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(info.level);

        if (priseConfig != null)
        {
            // Each star gets the level's icon, and only the first smallLevel stars are shown:
            // smallLevel 3 over five objects shows indices 0–2. A missing config leaves the stars
            // as they were.
            for (int i = 0; i < market_level.Length; i++)
            {
                market_level[i].GetComponent<UISprite>().spriteName = priseConfig.icon;
                market_level[i].SetActive(i < priseConfig.smallLevel);
            }
        }
        btn_visit.gameObject.SetActive(isFriend);
        btn_addFirend.gameObject.SetActive(!isFriend);

        // Re-applies the grey tint for a player already added, since the tint is otherwise set
        // only in the success callback.
        if (!isFriend && cache.ContainsKey(info.uid))
        {
            btn_addFirend.transform.Find("Sprite").GetComponent<UISprite>().color = Color.black;
        }
        uid.text = "UID:" + info.uid;
    }
}
