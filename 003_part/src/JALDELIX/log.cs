using System.Collections.Generic;

namespace JALDELIX
{
    /// <summary>The SDK's payment log: each paid charge goes to the analytics upload as a "pay" event.</summary>
    public static class log
    {
        public static void SendPaymentLog(bool isBuyItem, int chargeId, int itemIdFor, int consumePath)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("buyItem", isBuyItem ? 1 : 0);
            args.Add("chargeId", chargeId);
            args.Add("itemId", itemIdFor);
            args.Add("path", consumePath);
            LAnalytics.LogUploader.sendGameLog("pay", __Json.Serialize(args));
        }
    }
}
