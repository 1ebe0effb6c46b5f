// Stand-in for the phone's side of the maker's mail and CD-key service, com.games.gp.sdks.user.UserApi:
// there is no mail server, so no mail waits and the mail dialog shows none (it answers the unread
// count, 0, to the callback object named in the call), and no CD-key is known, so every key is
// refused ({"status":100}, no such key). Each call is logged as "UserApi ...".
using com.unity3d.player;
using UnityEngine;

namespace com.games.gp.sdks.user
{
    public class UserApi
    {
        const int NoSuchKey = 100;

        public static int getNeverReadMailNum()
        {
            return 0;
        }

        public static void showMailDialog(string callbackName)
        {
            Debug.Log("UserApi showMailDialog: no mail to show");
            UnityPlayer.UnitySendMessage(callbackName, "OnMailCountChanged", "0");
        }

        public static void getCDKey(string cdkey, string callbackName)
        {
            Debug.Log("UserApi getCDKey " + cdkey + ": refused, no such key");
            UnityPlayer.UnitySendMessage(callbackName, "OnCDKey", "{\"status\":" + NoSuchKey + "}");
        }
    }
}
