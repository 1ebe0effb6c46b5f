/*
 * Shows and hides a single modal network spinner. Open closes any spinner already showing, loads
 * the NetTip dialog prefab from Resources and opens it through SVUIManager. It keeps the dialog's
 * NewNetTip component in a static field, and Close removes that dialog and clears the field. Both
 * do nothing while SVUIManager.Instance is null. The file also holds HttpRequestSuffix, the
 * request paths appended to CustomRequest.ip, and plain record classes whose public fields LitJson
 * maps to and from JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class NewNetTip : MonoBehaviour
{
    /// <summary>
    /// The one live spinner; it is null whenever none is open, which is also what makes Close a
    /// no-op.
    /// </summary>
    private static NewNetTip instance;
    public GameObject spinnerSun;

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public static void ShowSpinner(bool enable)
    {
        // Assumes a spinner is open; with instance null this throws NullReferenceException.
        instance.spinnerSun.SetActive(enable);
    }

    public static void Close()
    {
        LtLog.Info("圈圈消失了");
        ViewNetState(false);
    }

    public static void Open()
    {
        ViewNetState(true);
    }


    static void ViewNetState(bool show)
    {
        if (show && SVUIManager.Instance != null)
        {
            // Closing the previous dialog first keeps at most one spinner on screen, even when
            // Open is called twice in a row.
            if (instance != null) SVUIManager.Instance.CloseDialog(instance.gameObject);
            // The prefab is loaded from Resources on every Open, not cached.
            var netTipPrefab = Resources.Load<SVDialog>("ui-prefabs-f2m/NetTip");
            GameObject NetTipObj = SVUIManager.Instance.OpenDialog(netTipPrefab);
            // The prefab must carry a NewNetTip component, or instance becomes null and the next
            // line throws.
            instance = NetTipObj.GetComponent<NewNetTip>();
            ShowSpinner(true);
        }
        else if (instance != null && SVUIManager.Instance != null)
        {
            // Runs only for Close, with a spinner open and the UI manager present. Open without a
            // UI manager falls through both branches and changes nothing.
            SVUIManager.Instance.CloseDialog(instance.gameObject);
            instance = null;
        }
    }

    public void OnDisable()
    {
        LtLog.Info("在disable调用的消失了!圈圈");
    }
}

public class HttpRequestSuffix
{
    /// <summary>
    /// Each suffix is joined to CustomRequest.ip as ip/suffix, e.g. {ip}/farm/getArchive.
    /// </summary>
    public static string UploadUserInfo = "farm/setArchiveNew";
    public static string DownloadUserInfo = "farm/getArchive";

    //朋友
    public static string Friend_GetFriendList = "dreammarket/friendList";
    public static string Friend_GetRecommendPlayers = "dreammarket/friendRecommend";
    public static string Friend_GetFriendsInviteList = "dreammarket/friendInvite";
    public static string Friend_SendFriendRequest = "dreammarket/friendAdd";
    public static string Friend_HandleFriendRequest = "dreammarket/friendInviteResult";
    public static string Friend_SearchFriend = "dreammarket/friendSearch";
    public static string Friend_VisitFriend = "dreammarket/friendVisit";
    public static string Friend_DeleteFriend = "dreammarket/friendDel";

    //消息
    public static string Msg_ReceiveWorldMsg = "farm/receiveMsg";
    public static string Msg_SendWorldMsg = "farm/sendMsgMarket";

    //打工
    public static string Emp_GetWorkInfo = "dreammarket/workInfo";
    public static string Emp_StartWork = "dreammarket/startWorkFriend";
    public static string Emp_EndWork = "dreammarket/endWorkFriend";

    //邮件
    public static string Mail_GetMails = "dreammarket/getMails";
    public static string Mail_RemoveMail = "dreammarket/rmMail";

    //卡车
    public static string Car_IncreaseGarageCapacity = "dreammarket/addCarCountLimit";
    public static string Car_GetParkLots = "dreammarket/parkLots";
    public static string Car_GetCats = "dreammarket/cars";
    public static string Car_ParkCar = "dreammarket/parkCar";
    public static string Car_EndPark = "dreammarket/endPark";
    public static string Car_BuyCar = "dreammarket/buyCar";
    public static string Car_SaleCar = "dreammarket/cellCars";
    public static string Car_PleaseLeaveCar = "dreammarket/pleaseLeaveCar";
    public static string Car_UpgradeParkLot = "dreammarket/upgradeParkLot";
    public static string Car_UnLockParkLot = "dreammarket/unLockParkLot";
    public static string Car_ParkCarEarnings = "dreammarket/parkCarEarnings";
    public static string Car_LeaveCarEarnings = "dreammarket/leaveCarEarnings";

    //排行
    public static string Rank_UpdateMarketLevel = "dreammarket/updateMarket";
    public static string Rank_UpdateMarketMoney = "dreammarket/updateMarketMoney";
    public static string Rank_RankView = "dreammarket/rankView";

    //心跳
    public static string Heart_HeartBeat = "farm/heart";
}

//玩家信息
public class UserInfo
{
    /// <summary>
    /// Serialized by JsonMapper in CustomRequest.UploadUserInfo as the role object, so these field
    /// names are the JSON keys.
    /// </summary>
    public string id;//id  1000055(范围是)  腾讯id
    public string name;//名称
    public int level;//等级
    public int icon;//头像
    public int vip;//VIP等级
    public int sex;//性别
    public int face;//头像
    public string birthday; //生日
    public string skill;//小偷
    public int coin;//金币  (0)
    public int key;//钥匙
    public string channel_id;
}

public class FriendNew
{
    /// <summary>
    /// JsonExpandTools registers string-to-ulong and long-to-ulong importers, the JSON forms in
    /// which this id can be read into a ulong.
    /// </summary>
    public ulong joyId;//忍者id  100300
    public int gender;//性别
    public string name;//名称
    public int icon;//头像
    public int level;//等级
    public string content;
    public bool isNpc;
    public string birthday; //生日
    public byte freeParkLot;//免费车位数
}

public class Work
{
    public string id;//id  1000055(范围是)  腾讯id
    public string time;//职业时长
    public string coinUp;
    public string spUp;
    public string coin;
    public string sp;
    public string uid;
    public string name;
    public int face;
    public int level;
    public string birthday; //生日
    /// <summary>
    /// The int-to-long importer lets small JSON integers fill this long field.
    /// </summary>
    public long endTime;
}


//邮件
public class MailMsg
{
    public string id;
    public string title;//标题
    public string content;//内容
    public Dictionary<string, object> value;//奖励
    public byte type;
    public long createTime;//时间
}

public class TruckSpace
{
    public int id;//车位id
    public int level;//车位等级
    public int carId;//车id
    public long joyId;//玩家id
    public long parkTime;//停车时间, 单位是秒
    public bool unlock;//是否已解锁
}

public class CarNew
{
    public string id;//车辆Id
    public string level;//车辆等级
    public string name;//车名
    public string preEarn;//每秒收益
    public string time;//分钟
    public long buyTime;
    public bool use;
    public string uid;
    public long parkTime;
    public string lotId;
    public int lotLevel;
}


//排行信息
public class RankItem
{
    public int rank;
    public string score;//市场等级和市场资金
    public string name;//市场名称
    public ulong id;
    public int level;
}
