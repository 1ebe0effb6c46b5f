/*
 * Runs the HUD shown while visiting another player's market. Init takes the visited player's data
 * and fills in the icon, name, level, praise stars and add-friend button state. The add-friend
 * result comes back through DisposeSendAddFriendMsg, which either swaps the add button for the
 * sent one or shows a toast. Start publishes the instance through a static field, and destroying
 * the dialog calls MarketHud.Instance.OnBack.
 */
using UnityEngine;

public class VisiteHudDialog : MonoBehaviour {

    public UISprite spriteIcon;
    public UILabel lblName;
    public UILabel lblMarketLevel;
    public GameObject[] market_level;
    public GameObject btnAdd;
    public GameObject btnSent;

    public static VisiteHudDialog instance = null;

    private UserInfo_VisitHud userInfo;

    public void Init(UserInfo_VisitHud data)
    {
        // Null data is ignored, so the previously shown fields stay on screen.
        if (data == null) return;
        userInfo = data;
        updateUserInfo();
    }
    void Awake()
    {
        // The request is skipped once the friend list holds any entry.
        if (FriendSystemManager.FriendList.Count == 0)
        {
            AlnoLor.FmRequest.Send(657665u);
        }
    }

    void Start()
    {

        instance = this;
        SVDialog dialog = this.GetComponent<SVDialog>();
        if (dialog != null)
        {
            dialog.IgnoreOpen = true;
        }
    }

    void updateUserInfo()
    {
        MarketIconManager.SetUserIcon(userInfo.icon, spriteIcon);
        lblName.text = userInfo.name;
        lblMarketLevel.text = userInfo.marketLevel.ToString();

        // The praise value becomes a level, and the level becomes a config whose icon and
        // smallLevel drive the star objects. A null config leaves the stars untouched.
        int priseLevel = MarketConfManager.instance.GetPriseLevel(userInfo.marketPrise);
        MarketPriseLevelConf levelConf = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(priseLevel);
        if (levelConf != null)
        {
            for (int i = 0; i < market_level.Length; i++)
            {
                UISprite sprite = market_level[i].GetComponent<UISprite>();
                sprite.spriteName = levelConf.icon;
                // Only the first smallLevel objects show. For example, smallLevel 3 with five
                // objects shows indices 0 to 2 and hides 3 and 4. Each object must carry a
                // UISprite.
                market_level[i].SetActive(i < levelConf.smallLevel);
            }
        }

        // A friend sees neither button, and anyone else sees only the add button. The sent button
        // appears only after a successful request.
        if (FriendSystemManager.isFriend(userInfo.uid))
        {
            btnAdd.SetActive(false);
            btnSent.SetActive(false);
        }
        else
        {
            btnAdd.SetActive(true);
            btnSent.SetActive(false);
        }
  
    }
    void OnFriend()
    {
        FriendSystemManager.OpendFriendDialog();
    }
    void BackHome()
    {
        MarketNotifications.RaiseVisitMarketPark(false);
        SVUIManager.Instance.CloseDialog(this.gameObject, false, true);
    }

    void OnDestroy()
    {
        MarketHud.Instance.OnBack();
    }
    void OnAddFriend()
    {
        CustomRequest.Instance.SendAddFriendMsg(userInfo.uid.ToString(), DisposeSendAddFriendMsg);
    }
    public void DisposeSendAddFriendMsg(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            // Besides state 1, the JSON status must also be 1; otherwise the buttons stay as they
            // are and no toast is shown.
            int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
                return;
            LtLog.Error("OnSendSuccess" + userInfo.uid);
            btnAdd.SetActive(false);
            btnSent.SetActive(true);
        }
        else
        {
            switch (state)
            {
                case (int)CustomRequest.RequestResult.FriendRequests:
                    {
                        ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_WaitAgree"));
                        break;
                    }
                // Both full-list results show the same friend-limit message, and any other state
                // shows a generic failure.
                case (int)CustomRequest.RequestResult.FriendToMax:
                    {
                        ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_FriendNumLimit"));
                        break;
                    }
                case (int)CustomRequest.RequestResult.WeFriendFull:
                    {
                        ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("S_FriendNumLimit"));
                        break;
                    }
                default:
                    {
                        ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("OperateFail"));
                        break;
                    }
            }
        }
    }
}
/// <summary>
/// Plain data for one visited player, set by the constructor and read by updateUserInfo.
/// </summary>
public class UserInfo_VisitHud{
    public ulong uid;
    public int icon;
    public string name;
    public int marketPrise;
    public int marketLevel;
    public UserInfo_VisitHud(ulong uid, int icon, string name, int marketPrise, int marketLevel)
    {
        this.uid = uid;
        this.icon = icon;
        this.name = name;
        this.marketPrise = marketPrise;
        this.marketLevel = marketLevel;
    }
}
