// Stand-in for the phone's ad SDK, com.games.gp.sdks.ad.AdSDKApi: there are no ads. Asked to show
// one, it answers to the callback object named in the call that none was shown. Only a test's own
// VideoForTests = true gives it a video, which it then reports watched to the end.
using com.unity3d.player;

namespace com.games.gp.sdks.ad
{
    public class AdSDKApi
    {
        const int NoAd = 1;
        const int Video = 1;

        public static bool VideoForTests;

        /// <summary>Answers "result,type,reason,time": not shown, no ad.</summary>
        public static void ShowWithCallbackName(int position, string callbackName)
        {
            int type = position >= 0 ? 0 : 1;
            if (VideoForTests && type == Video)
            {
                UnityPlayer.UnitySendMessage(callbackName, "OnResult", "1," + type + ",0,30");
                return;
            }
            UnityPlayer.UnitySendMessage(callbackName, "OnResult", "0," + type + "," + NoAd + ",0");
        }

        public static bool hasAdType(int type)
        {
            return VideoForTests && type == Video;
        }
    }
}
