/*
 * Decides whether debug features are on: a Google build uses GoogleSymble.isDebug, otherwise debug
 * is on only when NearByManager's channel id equals one fixed value.
 */
using UnityEngine;



public class DebugHelp 
{
    public static bool isDebug()
    {
        if (GoogleSymble.isGoogle)
        {
            return GoogleSymble.isDebug;
        }
        else
        {
            if (NearByManager.Instance == null)
            {
                return false;
            }
            else if(!string.IsNullOrEmpty(NearByManager.Instance.ChannelId) &&NearByManager.Instance.ChannelId.Equals("9999999"))
            {
                return true;
            }
            return false;
        }
    }
}
