using System.Collections.Generic;

/// <summary>
/// Every avatar of the avatar config, by id; null before the config manager exists.
/// </summary>
public class IconManager
{
    public static Dictionary<int, Icon> allIconList
    {
        get
        {
            if (MarketConfManager.instance == null)
            {
                return null;
            }
            Dictionary<int, Icon> icons = new Dictionary<int, Icon>();
            foreach (UserIcon userIcon in MarketConfManager.instance.userIcons)
            {
                icons[userIcon.id] = new Icon(userIcon);
            }
            return icons;
        }
    }
}
