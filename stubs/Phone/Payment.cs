// Stand-in for the phone's billing, com.games.gp.sdks.pay.Payment: no store and no money. Every
// charge answers unpaid to the callback object named in the call, unless a test has set
// PayForTests; then it answers paid and the product is owned (a monthly one counts as valid).
// Charges keeps each charge it was asked for (its pay data), so a test can see it arrived.
// Unfinished holds orders paid but not delivered (none unless a test's own call adds one); as the
// store starts (setProducts) it reports them, once, to the game's "GMGSDK" object (OnMissOrder).
using System;
using System.Collections.Generic;
using com.unity3d.player;

namespace com.games.gp.sdks.pay
{
    public class Payment
    {
        /// <summary>Only tests set this: charges are then paid.</summary>
        public static bool PayForTests;

        public static readonly List<string> Charges = new List<string>();

        /// <summary>Paid orders not yet delivered: charge id to count. Only tests add to it.</summary>
        public static readonly Dictionary<string, int> Unfinished = new Dictionary<string, int>();

        static readonly List<string> products = new List<string>();
        static readonly HashSet<string> ownedMonthly = new HashSet<string>();

        public static void setProducts(string[] singles, string[] monthlies)
        {
            products.Clear();
            products.AddRange(singles);
            products.AddRange(monthlies);
            UnityPlayer.UnitySendMessage("GMGSDK", "OnMissOrder", MiniJSON.Json.Serialize(Unfinished));
            Unfinished.Clear();
        }

        public static void Buy(string payData, bool isMonthly, string callbackName)
        {
            Charges.Add(payData);
            Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(payData);
            string cId = (string)data["cId"];
            if (!products.Contains((string)data["code"]))
            {
                UnityPlayer.UnitySendMessage(callbackName, "OnFail", cId + "|unknown product");
                return;
            }
            if (!PayForTests)
            {
                UnityPlayer.UnitySendMessage(callbackName, "OnFail", cId + "|unpaid");
                return;
            }
            if (isMonthly)
                ownedMonthly.Add(cId);
            UnityPlayer.UnitySendMessage(callbackName, "OnSuccess", cId);
        }

        /// <summary>Answers the charge ids of the list that are owned monthly products, joined by '|'.</summary>
        public static void CheckMulMonthValidate(string payDatas, string callbackName)
        {
            List<string> valid = new List<string>();
            foreach (object item in (List<object>)MiniJSON.Json.Deserialize(payDatas))
            {
                string cId = (string)((Dictionary<string, object>)item)["cId"];
                if (ownedMonthly.Contains(cId))
                    valid.Add(cId);
            }
            UnityPlayer.UnitySendMessage(callbackName, "OnSuccess", string.Join("|", valid));
        }
    }
}
