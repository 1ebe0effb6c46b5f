// Stand-in for the phone's ad SDK, com.games.gp.sdks.ad.AdSDKApi: there are no ads. Asked to show
// one, it answers to the callback object named in the call that none was shown.
using com.unity3d.player;

namespace com.games.gp.sdks.ad
{
    public class AdSDKApi
    {
        const int NoAd = 1;

        /// <summary>Answers "result,type,reason,time": not shown, no ad.</summary>
        public static void ShowWithCallbackName(int position, string callbackName)
        {
            int type = position >= 0 ? 0 : 1;
            UnityPlayer.UnitySendMessage(callbackName, "OnResult", "0," + type + "," + NoAd + ",0");
        }

        public static bool hasAdType(int type)
        {
            return false;
        }
    }
}
