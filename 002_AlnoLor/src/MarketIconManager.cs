/*
 * Static event hub for the avatar picker. Each Raise method fires its event only when there is a
 * subscriber. The SetUserIcon overloads paint a sprite with the unlocked image of an icon looked
 * up in MarketConfManager. GetIconRedPointTipNums counts the icons still flagged with a red-point
 * hint.
 */
using UnityEngine;
using System;
using DalsaVan;

public class MarketIconManager : MonoBehaviour
{
    public static event Action<UserIcon> IconSigned;
    public static void RaiseIconSigned(UserIcon userIcon)
    {
        if (IconSigned != null)
        {
            IconSigned(userIcon);
        }
    }

    public static event Action IconUsed;
    public static void RaiseIconUsed()
    {
        if (IconUsed != null)
        {
            IconUsed();
        }
    }

    public static event Action<UserIcon> UnlockIcon;
    public static void RaiseUnlockIcon(UserIcon userIcon)
    {
        if (UnlockIcon != null)
        {
            UnlockIcon(userIcon);
        }
    }


    public static void SetUserIcon(UISprite userIconSprite = null)
    {
        // In visit mode nothing is drawn, and the sprite keeps whatever it showed before.
        if (userIconSprite != null && !MarketHud.isVisitMode)
        {
            var iconType = PlayerPrefs.GetInt("LtIconType", 0);

            // Only icon type 0 draws from the saved id; any other type leaves the sprite
            // untouched.
            if (iconType == 0)
            {
                var iconId = PlayerPrefs.GetInt("LtIconId", 14);
                UserIcon userIcon = MarketConfManager.instance.GetUserIcon(iconId);
                if (userIcon != null)
                {
                    userIconSprite.SetSprite(userIcon.imageUnlock, true, false, false, null);
                }
            }
        }
    }

    public static void SetUserIcon(int iconId, UISprite spriteIcon = null)
    {
        if (spriteIcon != null)
        {
            UserIcon userIcon = MarketConfManager.instance.GetUserIcon(iconId);
            if (userIcon != null)
            {
                spriteIcon.SetSprite(userIcon.imageUnlock, true, false, false, null);
            }
        }
    }

    /// <summary>
    /// 获取头像红点提示数量
    /// </summary>
    public static int GetIconRedPointTipNums()
    {
        var num = 0;

        var iclist = MarketConfManager.instance.userIcons;

        if (iclist != null && iclist.Count > 0)
        {
            for (var i = 0; i < iclist.Count; i++)
            {
                // Free icons always report false here, so they never add to the count.
                if (iclist[i].redPointTip)
                {
                    num++;
                }
            }
        }

        return num;
    }
}  
