/*
 * Acts as the single entry point the game uses for its server calls. Awake publishes the component
 * as Instance, creates the shared paramList and picks app_id from the platform flags. Start then
 * caches the saved player id and channel, so both must have run before any request method is used.
 * Almost every public method clears paramList, fills it with the call's fields and hands the same
 * values, plus the caller's (state, message, body) callback, to one of the ArchiveApi,
 * MarketFriendApi, MsgApi, WorkApi, MailApi, CarApi or RankApi singletons. SendRequest is the one
 * direct path: it builds a form from GetForm plus extra fields and posts it in the Post coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using System;
using FarmLib;

public class CustomRequest : MonoBehaviour
{

	/// <summary>
	/// Set to this component in Awake, so it stays null until that runs; if more than one instance
	/// awakes, the last one wins.
	/// </summary>
	public static CustomRequest Instance;

	// The state a request's callback gets: SUCCESS when the server answered with status 1,
	// the server's status code otherwise (RequestResult), FAIL when no answer came.
	public enum HttpState { FAIL = 0, SUCCESS = 1 }
	public enum RequestResult { FriendToMax = 24, WeFriendFull = 25, FriendRequests = 94 }
	// 请求地址
	public static string ip = "http://gameserver.example";
    /// <summary>
    /// Cached once in Start from the PlayerPrefs key LtAddressKey, or an empty string when the key
    /// is absent. GetForm sends this cached copy as guid, so a later change to the saved id is not
    /// picked up there, unlike GetUserInfo, which rereads PlayerPrefs.
    /// </summary>
    private string uId;
	/// <summary>
	/// Copied from GameCenter.ChannelId in Start and sent as channel_id by GetForm.
	/// </summary>
	private string channelId;

	/// <summary>
	/// Shared scratch dictionary created in Awake. Each method clears it before adding its keys,
	/// because Dictionary.Add throws on a key left over from the previous call, so it only ever
	/// holds the fields of the latest call.
	/// </summary>
	private Dictionary<string, string> paramList;

	/// <summary>
	/// Sent as a decimal string with every StartWork call, for example 3 becomes "3"; being a
	/// public serialized field, a value set in the inspector replaces this default.
	/// </summary>
	public int workTime = 3; //3 hours by default
	/// <summary>
	/// Stays null unless one of the platform flags checked in Awake is set.
	/// </summary>
	private string app_id;

	public void Awake()
	{
		Instance = this;
		paramList = new Dictionary<string, string>();
		// The domestic Android check runs second, so if both flags are true its id wins.
		if (GoogleSymble.isGoogle)
		{
			app_id = "YOUR_GOOGLE_APP_ID";
		}
		if (GameCenter.isAndroidDomestic)
		{
			app_id = "YOUR_DOMESTIC_APP_ID";
		}
	}

	public void Start()
	{
		uId = PlayerPrefs.GetString("LtAddressKey", string.Empty);
		channelId = GameCenter.ChannelId;
	}

	public void Dispose_ConnectFail()
	{
		// Shows the localized ConnectFail text as a toast; having no parameters, it fits the
		// DisposeFail argument of SendRequest.
		ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ConnectFail"));
	}

    /// <summary>
    /// not for api
    /// </summary>
    /// <returns></returns>
	public WWWForm GetForm()
	{
		// Builds the base form every direct request carries: fixed unlock and signing fields, the
		// app id chosen in Awake, and the channel and guid cached in Start, so Awake and Start
		// must have run first.
		WWWForm form = new WWWForm();
		form.AddField("unlock", "1");
		form.AddField("singing", "YOUR_SIGNING_KEY");
		form.AddField("app_id", app_id);
		form.AddField("channel_id", channelId);
		form.AddField("guid", uId);
		return form;
	}

    /// <summary>
    /// not for api
    /// </summary>
    /// <returns></returns>
	public UserInfo GetUserInfo()
	{
        // Reads the saved id, icon, vip and sex fresh from PlayerPrefs on each call, falling back
        // to the defaults shown when a key is missing (icon and face both come from LtIconId).
        // Name, level, birthday, skill data and the coin and key counts come from the live game
        // managers.
        UserInfo user = new UserInfo
        {
            id = PlayerPrefs.GetString("LtAddressKey", string.Empty),
            name = GameRegister.getPlayerName(),
            level = DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel,
            icon = PlayerPrefs.GetInt("LtIconId", 14),
            vip = PlayerPrefs.GetInt("LtVip", 0),
            sex = PlayerPrefs.GetInt("LtSex", 1),
            face = PlayerPrefs.GetInt("LtIconId", 14),
            birthday = GameRegister.PlayerBirthday,
            skill = MarketSkillManager.Instance.GetSkillData,
            coin = InventoryHelper.Currency.GetCount("coin"),
            key = InventoryHelper.Currency.GetCount("key"),
            channel_id = GameCenter.ChannelId
        };
        return user;      
	}

    /// <summary>
    /// not for api
    /// </summary>
    /// <param name="url"></param>
    /// <param name="form"></param>
    /// <param name="DisposeSuccess"></param>
    /// <param name="DisposeFail"></param>
    /// <returns></returns>
	IEnumerator Post(string url, WWWForm form, Action<string> DisposeSuccess = null, Action DisposeFail = null)
	{
		// Posts the form and keeps the whole response body in memory through
		// DownloadHandlerBuffer; the 15-second timeout makes a stalled request end with an error.
		UnityWebRequest uwRequest = UnityWebRequest.Post(url, form);
		uwRequest.downloadHandler = new DownloadHandlerBuffer();
		uwRequest.timeout = 15;
		// Suspends the coroutine until the request finishes or times out.
		yield return uwRequest.Send();
        // The family net tip is closed whatever the outcome, and before either callback runs.
        LTFamily.FamilyNetTip.Close();
		// Any non-empty error string goes to DisposeFail and the body is dropped; otherwise the
		// raw body text goes to DisposeSuccess. Either callback may be null.
		if (!string.IsNullOrEmpty(uwRequest.error))
		{
			if (DisposeFail != null)
				DisposeFail();
		}
		else
		{
			if (DisposeSuccess != null)
				DisposeSuccess(uwRequest.downloadHandler.text);
		}
	}

	public void SendRequest(string urlSuffix, Action<string> DisposeSuccess, Dictionary<string, string> paramList = null, Action DisposeFail = null)
	{
        // Joins server address and suffix with a slash, e.g. the suffix farm/heart gives
        // {ip}/farm/heart; a suffix starting with a slash would produce a double slash.
        string url = string.Format("{0}/{1}", ip, urlSuffix);
		WWWForm form = GetForm();
		// This parameter hides the field of the same name. Its pairs are added after the base
		// fields from GetForm, and null means only the base fields are sent.
		if (paramList != null)
		{
			foreach (var item in paramList)
			{
				form.AddField(item.Key, item.Value);
			}
		}
		// The post runs as a coroutine on this component, so the method returns at once and the
		// callbacks fire on a later frame; StartCoroutine needs this GameObject to be active.
		StartCoroutine(Post(url, form, DisposeSuccess, DisposeFail));
	}

    /// <summary>
    /// datas = empire data and shopping data
    /// </summary>
    public void UploadUserInfo(Action<int, string, string> DisposeSuccess)
    {
        UserInfo user = GetUserInfo();
        // With no saved id, or the id "0", the method returns without ever calling the callback,
        // so callers get no answer at all in that case.
        if (string.IsNullOrEmpty(user.id) || user.id.Equals("0"))
        {
            return;
        }
        // Loads the locally stored MarketRecord blob synchronously, before the JSON is assembled.
        SVBlobIO svBlobIO = new SVBlobIO("MarketRecord", true);
        svBlobIO.ReadContentsFromLocalStorageImmediate(true);
        string datas;
        // The blob's text is added only when it has compressed contents. It is inserted unquoted,
        // so Contents must already be JSON.
        if (svBlobIO.CompressedContents != null)
        {
            string s = svBlobIO.Contents;
            // Doubled braces are literal braces in string.Format, so the result reads {"role":
            // <user json>,"memory":<blob json>}.
            datas = string.Format(@"{{""role"": {0},""memory"":{1}}}", JsonMapper.ToJson(user), s);
        }
        else
        {
            // Without a stored blob the payload is just {"role": <user json>}.
            datas = string.Format(@"{{""role"": {0}}}", JsonMapper.ToJson(user));         
        }

        LtLog.Info(datas);
        paramList.Clear();
        paramList.Add("data", datas);
        ArchiveApi.Instance.SetArchiveNew(datas, DisposeSuccess);
    }

    /// <summary>
    /// get player data from server
    /// using when:
    /// start trade with a player
    /// </summary>
    /// <param name="id"></param>
    /// <param name="archiveType"></param>
    /// <param name="DisposeSuccess"></param>
    /// <param name="DisposeFail"></param>
    public void DownloadUserInfo(string id, string archiveType, Action<int, string, string> DisposeSuccess, Action DisposeFail = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("unlock", "1");
        form.AddField("singing", "YOUR_SIGNING_KEY");
        form.AddField("app_id", app_id);
        form.AddField("channel_id", channelId);
        form.AddField("guid", id);
        form.AddField("archive_type", archiveType);
        string url = string.Format("{0}/{1}", ip, HttpRequestSuffix.DownloadUserInfo);
        // Shows the network spinner before the request is handed off; NewNetTip.Close is what
        // removes it.
        NewNetTip.Open();
        ArchiveApi.Instance.GetTargetArchive(id, archiveType, DisposeSuccess);
    }

    /// <summary>
    /// get a list of playerinfo
    /// using when:
    /// logged in
    /// </summary>
    /// <param name="DisposeSuccess"></param>
	public void GetFriendList(Action<int, string, string> DisposeSuccess)
	{
        // Pass-through: no fields are sent from here, and the callback goes unchanged to
        // MarketFriendApi.
        MarketFriendApi.Instance.FriendList(DisposeSuccess);
    }

    /// <summary>
    /// get a list of random playerinfo
    /// using when:
    /// number of friends below certain amount
    /// opening recommended friend list
    /// </summary>
    /// <param name="DisposeSuccess"></param>
	public void GetRecommendPlayers(Action<int, string, string> DisposeSuccess)
	{
        MarketFriendApi.Instance.FriendRecommend(DisposeSuccess);
    }

    /// <summary>
    /// get a list of playerinfo
    /// using when:
    /// friend list up
    /// you received a friend request/somebody wants to be your friend
    /// you accepted a friend request
    /// </summary>
    /// <param name="DisposeSuccess"></param>
	public void GetFriendsInviteList(Action<int, string, string> DisposeSuccess)
	{
        MarketFriendApi.Instance.FriendInvite(DisposeSuccess);
    }

    /// <summary>
    /// instantly send a friend request
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="DisposeSuccess"></param>
	public void SendAddFriendMsg(string fId, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("fJoyId", fId);
        // The request content is always the fixed key AddQuestMsg, never user-entered text.
        paramList.Add("content", "AddQuestMsg");
        MarketFriendApi.Instance.AddFriend(fId, "AddQuestMsg", DisposeSuccess);
    }

    /// <summary>
    /// handle a add friend request
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="type"></param>
    /// <param name="DisposeSuccess"></param>
	public void HandleFriendRequest(string fId, int type, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        // An empty or null fId is left out of paramList, yet it is still passed as is to
        // FriendInviteResult.
        if (!string.IsNullOrEmpty(fId))
        {
            paramList.Add("fJoyId", fId);
        }

        // The type code travels as its decimal string, e.g. 2 becomes "2".
        paramList.Add("type", type.ToString());
        MarketFriendApi.Instance.FriendInviteResult(fId, type.ToString(), DisposeSuccess);
    }

    /// <summary>
    /// instantly search your friend
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="DisposeSuccess"></param>
	public void SearchFriend(string fId, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("fJoyId", fId);
        MarketFriendApi.Instance.FriendSearch(fId, DisposeSuccess);
    }

    /// <summary>
    /// instantly visit a friend
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="isNpc"></param>
    /// <param name="DisposeSuccess"></param>
    public void VisitFriend(string fId, int isNpc, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("fJoyId", fId);
        // isNpc travels as a decimal string, e.g. 1 becomes "1".
        paramList.Add("isNpc", isNpc.ToString());
        MarketFriendApi.Instance.FriendVisit(fId, isNpc.ToString(), DisposeSuccess);
    }

    /// <summary>
    /// delete friend
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="DisposeSuccess"></param>
    public void DeleteFriend(string fId, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("fJoyId", fId);
        MarketFriendApi.Instance.DelFriend(fId, DisposeSuccess);
    }
	
    //消息
    /// <summary>
    /// send world chat msg
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="DisposeSuccess"></param>
    public void SendWorldMsg(ChatMsg msg, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("chat_id", "world");
        // The message is serialized by JsonMapper twice, once for paramList and once for the call,
        // so both carry the same JSON text.
        paramList.Add("data", JsonMapper.ToJson(msg));
        MsgApi.Instance.SendMsgMarket("world", JsonMapper.ToJson(msg), DisposeSuccess);
    }

    /// <summary>
    /// poll world chat msg
    /// </summary>
    /// <param name="DisposeSuccess"></param>
    public void ReceiveWorldMsg(Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("chat_id", "world");
        // The player's curPriseLevel is read at call time and sent as a string along with the
        // fixed world channel.
        paramList.Add("level", DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel.ToString());
        MsgApi.Instance.ReceiveMsg("world", DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel.ToString(), DisposeSuccess);
    }

    /// <summary>
    /// get employee info
    /// using when:
    /// logged in
    /// employye changed
    /// info expired
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="DisposeSuccess"></param>
    public void GetWorkInfo(string fId, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("friendId", fId);
        WorkApi.Instance.WorkInfo(fId, DisposeSuccess);
    }

    /// <summary>
    /// for messages to appear in announcement board
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="shopId"></param>
    /// <param name="DisposeSuccess"></param>
    public void StartWork(string fId, string shopId, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("friendId", fId);
        paramList.Add("shopId", shopId);
        // The duration comes from the workTime field, not from a parameter.
        paramList.Add("workTime", workTime.ToString());
        WorkApi.Instance.StartWorkFriend(fId, shopId, workTime.ToString(), DisposeSuccess);
    }

    /// <summary>
    /// for messages to appear in announcement board
    /// </summary>
    /// <param name="fId"></param>
    /// <param name="worker"></param>
    /// <param name="DisposeSuccess"></param>
    public void EndWork(string fId, string worker, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("friendId", fId);
        paramList.Add("worker", worker);
        WorkApi.Instance.EndWorkFriend(fId, worker, DisposeSuccess);
    }

    /// <summary>
    /// get mails
    /// using when:
    /// game started
    /// red notification popop
    /// </summary>
    /// <param name="DisposeSuccess"></param>
    public void GetMails(Action<int, string, string> DisposeSuccess)
    {
        MailApi.Instance.GetMails(DisposeSuccess);
    }

    /// <summary>
    /// delete mail
    /// using when:
    /// click delete mail button
    /// </summary>
    /// <param name="mailIds"></param>
    /// <param name="DisposeSuccess"></param>
    public void RemoveMail(string mailIds, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        // mailIds is passed through as one string; this method neither splits nor checks it.
        paramList.Add("mailIds", mailIds);
        MailApi.Instance.RmMail(mailIds, DisposeSuccess);
    }
	

	#region Car

	/// <summary>
	/// office cat increases garage capacity		
	/// </summary>
	/// <param name="DisposeSuccess"></param>
	public void IncreaseGarageCapacity(Action<int, string, string> DisposeSuccess)
	{
        WWWForm form = new WWWForm();
        form.AddField("unlock", "1");
        form.AddField("singing", "YOUR_SIGNING_KEY");
        form.AddField("app_id", app_id);
        form.AddField("channel_id", channelId);
        string url = string.Format("{0}/{1}", ip, HttpRequestSuffix.Car_IncreaseGarageCapacity);
        CarApi.Instance.AddCarCountLimit(DisposeSuccess);
    }

	/// <summary>
	/// get player truck/parking lot info
	/// </summary>
	/// <param name="uId"></param>
	/// <param name="DisposeSuccess"></param>
	public void GetParkLots(string uId, Action<int, string, string> DisposeSuccess)
	{
        WWWForm form = new WWWForm();
        form.AddField("unlock", "1");
        form.AddField("singing", "YOUR_SIGNING_KEY");
        form.AddField("app_id", app_id);
        form.AddField("channel_id", channelId);
        string url = string.Format("{0}/{1}", ip, HttpRequestSuffix.Car_GetParkLots);
        // The uId parameter hides the field of the same name, so the id the caller passes, not the
        // cached player id, is sent to ParkLots.
        CarApi.Instance.ParkLots(uId, DisposeSuccess);
    }

	/// <summary>
	/// get player cars info
	/// </summary>
	/// <param name="guId"></param>
	/// <param name="DisposeSuccess"></param>
	public void GetCars(string guId, Action<int, string, string> DisposeSuccess)
	{
        WWWForm form = new WWWForm();
        form.AddField("unlock", "1");
        form.AddField("singing", "YOUR_SIGNING_KEY");
        form.AddField("app_id", app_id);
        form.AddField("channel_id", channelId);
        form.AddField("guid", guId);
        string url = string.Format("{0}/{1}", ip, HttpRequestSuffix.Car_GetCats);
        CarApi.Instance.Cars(DisposeSuccess);
    }

	/// <summary>
	/// park a car in target lot
	/// </summary>
	/// <param name="target_uid"></param>
	/// <param name="carId"></param>
	/// <param name="buyTime"></param>
	/// <param name="pos"></param>
	/// <param name="DisposeSuccess"></param>
	public void ParkCar(string target_uid, string carId, string buyTime, string pos, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("target_uid", target_uid);
        paramList.Add("carId", carId);
        paramList.Add("buyTime", buyTime);
        paramList.Add("pos", pos);
        CarApi.Instance.ParkCar(target_uid, carId, buyTime, pos, DisposeSuccess);
    }

	/// <summary>
	/// end the earning process of the parked car, and calculate earning based on how long the car has been parked
	/// </summary>
	/// <param name="target_uid"></param>
	/// <param name="carId"></param>
	/// <param name="buyTime"></param>
	/// <param name="pos"></param>
	/// <param name="earns"></param>
	/// <param name="DisposeSuccess"></param>
	public void EndPark(string target_uid, string carId, string buyTime, string pos, string earns,Action<int, string, string> DisposeSuccess)
	{

		paramList.Clear ();
		paramList.Add ("target_uid", target_uid);
		paramList.Add ("carId", carId);
        paramList.Add("buyTime", buyTime);
		paramList.Add ("pos", pos);
		// The earnings value is stored under the key num; PleaseLeaveCar uses the same key for its
		// buff value.
		paramList.Add ("num", earns);
        CarApi.Instance.EndPark(target_uid, carId, buyTime, pos, earns, DisposeSuccess);
    }

	/// <summary>
	/// buy a car online
	/// </summary>
	/// <param name="carId"></param>
	/// <param name="DisposeSuccess"></param>
	public void BuyCar(string carId, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("carId", carId);
        CarApi.Instance.BuyCar(carId, DisposeSuccess);
    }

	/// <summary>
	/// sale a car, delete it from list
	/// </summary>
	/// <param name="carId"></param>
	/// <param name="buyTime"></param>
	/// <param name="DisposeSuccess"></param>
	public void SaleCar(string carId, string buyTime, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("carId", carId);
        paramList.Add("buyTime", buyTime);
        CarApi.Instance.CellCars(carId, buyTime, DisposeSuccess);
    }

	/// <summary>
	/// pleace Car to leave current position(on the map, so that player can park him somewhere else)
	/// </summary>
	/// <param name="target_uid"></param>
	/// <param name="carId"></param>
	/// <param name="buyTime"></param>
	/// <param name="pos"></param>
	/// <param name="carEarn_Buff"></param>
	/// <param name="DisposeSuccess"></param>
	public void PleaseLeaveCar(string target_uid, string carId, string buyTime, string pos, string carEarn_Buff, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("target_uid", target_uid);
        paramList.Add("carId", carId);
        paramList.Add("buyTime", buyTime);
        paramList.Add("pos", pos);
        paramList.Add("num", carEarn_Buff);
        CarApi.Instance.PleaseLeaveCar(target_uid, carId, buyTime, pos, carEarn_Buff, DisposeSuccess);
    }

	/// <summary>
	/// upgrade the parking lot to a different level, the parking lot must 
	/// be in the "unlocked" state prior to this action
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="DisposeSuccess"></param>
	public void UpgradeParkLot(string pos, Action<int, string, string> DisposeSuccess)
	{
		paramList.Clear();
		paramList.Add("pos", pos);
        // The unlocked-state precondition in the summary is not checked on this side.
        CarApi.Instance.UpgradeParkLot(pos, DisposeSuccess);
    }
	

	/// <summary>
	/// unlock a locked parking lot
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="DisposeSuccess"></param>
	public void UnlockParkLot(string pos, Action<int, string, string> DisposeSuccess)
	{
		paramList.Clear();
		paramList.Add("pos", pos);
        CarApi.Instance.UnLockParkLot(pos, DisposeSuccess);
    }

	#endregion

	/// <summary>
	/// update player market level
	/// using after:
	/// marketLv levels up
	/// </summary>
	/// <param name="marketLevel"></param>
	/// <param name="DisposeSuccess"></param>
	public void UpdateMarketLevel(string marketLevel, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("market", marketLevel);
        RankApi.Instance.UpdateMarket(marketLevel, DisposeSuccess);
    }

	/// <summary>
	/// update player money level
	/// using when:
	/// market money amount is updated
	/// </summary>
	/// <param name="money"></param>
	/// <param name="DisposeSuccess"></param>
	public void UpdateMarketMoney(string money, Action<int, string, string> DisposeSuccess)
	{
        paramList.Clear();
        paramList.Add("money", money);
        RankApi.Instance.UpdateMarketMoney(money, DisposeSuccess);
    }

    /// <summary>
    /// rank
    /// type=1 : commercial ranking
    /// type=2 : money ranking
    /// </summary>
    /// <param name="type"></param>
    /// <param name="DisposeSuccess"></param>
    public void RankView(string type, Action<int, string, string> DisposeSuccess)
    {
        paramList.Clear();
        paramList.Add("type", type);
        RankApi.Instance.RankView(type, DisposeSuccess);
    }

    /// <summary>
    /// heartbeat, syncs the server time on success
    /// </summary>
    /// <param name="DisposeSuccess"></param>
    public void HeartBeat(Action<int, string, string> DisposeSuccess)
    {
        // Wraps the caller's callback with a step that syncs the game clock from the response.
        Action<int, string, string> success = (int state, string msg, string resultStr) =>
        {
            // Only state 1 is handled; the body's own status field is then checked as well.
            if (state == 1)
            {
                // Parses the body to read status; a body that is not valid JSON makes ToObject
                // throw.
                var status = (int)JsonMapper.ToObject(resultStr)["status"];
                if (status != 1)
                {
                    return;
                }
                // currentTime is expected as a JSON number, which ToJson turns into its digits. A
                // JSON string would keep its quotes and make long.Parse throw.
                var timeStr = JsonMapper.ToObject(resultStr)["data"]["currentTime"].ToJson();
                // Seconds become milliseconds, e.g. currentTime 12345 gives 12345000.
                var timeStamp = long.Parse(timeStr) * 1000;
                SVTime.setServerTime(timeStamp);
                // The same millisecond value is set on SVTime first and then announced, so
                // listeners see the clock already updated.
                SVGameNotifications.RaiseGetServerTime(timeStamp);
            }
        };
        // Delegate combination keeps the caller's handler first and runs the sync after it; if the
        // caller passed null, only the sync runs.
        DisposeSuccess += success;
        MailApi.Instance.Heart(DisposeSuccess);
    }
}
