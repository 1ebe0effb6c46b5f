using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SDK's facade for the game: the store's totals and monthly check (through PaymentSDK), the
/// player's account (a local guest), local push reminders, and the SDK's logs (to LAnalytics).
/// </summary>
public static class GMGSDK
{
    /// <summary>Raised with the store's unfinished orders (a JSON object of item id to count).</summary>
    public static event Action<string> OnGMGMissOrderEvent;

    /// <summary>The phone's store, as it starts, reports its unfinished orders to GMGSDKCallback.</summary>
    internal static void RaiseMissOrder(string orders)
    {
        if (OnGMGMissOrderEvent != null)
            OnGMGMissOrderEvent(orders);
    }

    /// <summary>Raised with the SDK server's package list and switches.</summary>
    public static event Action<string> OnGotPackageListDataEvent;

    public static readonly User user = new User();

    /// <summary>The game's side of the SDK's calls back (the mail count), joined at init.</summary>
    internal static SDKCallback callback;

    static AndroidJavaClass mUserJava;
    static GMGSDKCallback mReceiver;

    /// <summary>The phone's mail and CD-key service; its answers come to the GMGSDKCallback object.</summary>
    static AndroidJavaClass userJava
    {
        get
        {
            if (mUserJava == null)
                mUserJava = new AndroidJavaClass("com.games.gp.sdks.user.UserApi");
            if (mReceiver == null)
                mReceiver = UnityEngine.Object.FindObjectOfType<GMGSDKCallback>();
            if (mReceiver == null)
            {
                GameObject go = new GameObject(GMGSDKCallback.ObjectName);
                UnityEngine.Object.DontDestroyOnLoad(go);
                mReceiver = go.AddComponent<GMGSDKCallback>();
            }
            return mUserJava;
        }
    }

    /// <summary>Starts the SDK with the game's callbacks.</summary>
    public static void init(SDKCallback sdkCallback)
    {
        callback = sdkCallback;
    }

    /// <summary>All money this device has paid in the store.</summary>
    public static float TotalPay
    {
        get { return PaymentSDK.getInstance.payment.TotalPay; }
    }

    public static void CheckMonthValidate(int chargeId, Action<bool> callback)
    {
        PaymentSDK.getInstance.payment.CheckMonthValidate(chargeId, callback);
    }

    /// <summary>Sets a reminder sec seconds from now; callback gets its id, or -1 when none was set.</summary>
    public static void sendPushDelay(string title, string msg, int sec, Action<int> callback)
    {
        callback(LT.Zdk.LTLocalNotifications.Schedule(title, msg, DateTime.Now.AddSeconds(sec)));
    }

    /// <summary>Sets a reminder at the time; callback gets its id, or -1 when none was set.</summary>
    public static void sendPushAtTime(string title, string msg, DateTime time, Action<int> callback)
    {
        callback(LT.Zdk.LTLocalNotifications.Schedule(title, msg, time));
    }

    /// <summary>There is no Facebook account on this phone, so nothing is shared.</summary>
    public static void ShareFacebookDynmic(Action<bool> callback)
    {
        if (callback != null)
            callback(false);
    }

    /// <summary>Opens the game's page in the Google Play store.</summary>
    public static void jumpToGP()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public static void SendGameOverLog(bool isGame, int coins, int diamonds, int allCoins, int allDiamonds, int level)
    {
        Log("gameover", "coins", coins, "diamonds", diamonds, "allCoins", allCoins, "allDiamonds", allDiamonds, "level", level);
    }

    public static void SendConsumeLog(bool isGame, int amount, int isCoin, int itemId, int distance)
    {
        Log("consume", "amount", amount, "isCoin", isCoin, "itemId", itemId, "distance", distance);
    }

    public static void SendPageLog(bool isGame, string from, string to, string message)
    {
        Log("page", "from", from, "to", to, "message", message);
    }

    static void Log(string eventName, params object[] pairs)
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        for (int i = 0; i < pairs.Length; i += 2)
            args.Add((string)pairs[i], pairs[i + 1]);
        LAnalytics.LogUploader.sendGameLog(eventName, __Json.Serialize(args));
    }

    /// <summary>
    /// The player's account: a local guest, its id made once and kept in PlayerPrefs. Mail and CD
    /// keys go to the phone's service (com.games.gp.sdks.user.UserApi); the ad page server is not
    /// reachable from here.
    /// </summary>
    public class User
    {
        const string UidKey = "GMGSDK_GuestUid";
        const string NameKey = "GMGSDK_GuestName";

        public string getUid()
        {
            string uid = PlayerPrefs.GetString(UidKey, string.Empty);
            if (uid == string.Empty)
            {
                uid = new System.Random().Next(100000000, int.MaxValue).ToString();
                PlayerPrefs.SetString(UidKey, uid);
                PlayerPrefs.Save();
            }
            return uid;
        }

        /// <summary>Asks the phone's service to redeem the key; callback gets its answer ({"status":n}).</summary>
        public void getCDKey(string cdkey, Action<string, List<GRewardItem>> callback)
        {
            GMGSDKCallback.cdkeyCallbacks.Enqueue(callback);
            userJava.CallStatic("getCDKey", cdkey, GMGSDKCallback.ObjectName);
        }

        public void showMailDialog()
        {
            userJava.CallStatic("showMailDialog", GMGSDKCallback.ObjectName);
        }

        public int getNeverReadMailNum()
        {
            return userJava.CallStatic<int>("getNeverReadMailNum");
        }

        public void getAdPage()
        {
            Debug.Log("GMGSDK: no ad page server, no page to show");
        }

        /// <summary>The guest's nickname, as updateUserInfo last kept it.</summary>
        public string getNickname()
        {
            return PlayerPrefs.GetString(NameKey, string.Empty);
        }

        /// <summary>Keeps the guest's nickname on the phone.</summary>
        public void updateUserInfo(string nickname, string phone, Action<bool, string> callback)
        {
            PlayerPrefs.SetString(NameKey, nickname);
            PlayerPrefs.Save();
            if (callback != null)
                callback(true, nickname);
        }
    }
}
