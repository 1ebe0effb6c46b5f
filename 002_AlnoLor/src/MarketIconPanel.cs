/*
 * Defines UserIcon, an avatar entry loaded from XML whose unlock and red-point flags are kept in
 * the inventory flag store. Also defines MarketIconPanel, the dialog that lists avatars for the
 * saved gender and previews the selected one. Awake sets curIcon to the saved icon, Start fills
 * the grid with MarketIconCell children and draws the preview, and an IconSigned broadcast from a
 * clicked cell replaces curIcon. OnUseIcon saves an unlocked icon, notifies the cells and sends
 * the user data out.
 */
using UnityEngine;
using System.Collections.Generic;
using DalsaVan;

public class UserIcon
{
    public int id;
    public int gender;//性别
    public string imageLock;
    public string imageUnlock;
    public bool free;
    public string desc;

    /// <summary>
    /// Free icons are always unlocked. Other icons read the flag "userIcon" plus id, and only a
    /// stored 1 counts as unlocked.
    /// </summary>
    public bool unlock
    {
        get
        {
            if (free)
            {
                return true;
            }

            return InventoryHelper.GetFlag("userIcon" + id).Equals(1);
        }

        set
        {
            InventoryHelper.SetFlag("userIcon" + id, value ? 1 : 0);
        }
    }


    /// <summary>
    /// Free icons never carry a hint: the getter returns false and the setter ignores writes.
    /// </summary>
    public bool redPointTip
    {
        get
        {
            if (free)
            {
                return false;
            }

            return InventoryHelper.GetFlag("iconRedPointTip" + id).Equals(1);
        }

        set
        {
            if (!free)
            {
                InventoryHelper.SetFlag("iconRedPointTip" + id, value ? 1 : 0);
            }
        }
    }


    public static UserIcon Load(XMLNode node)
    {
        UserIcon userIcon = new UserIcon();
        userIcon.id = System.Convert.ToInt32(node.GetValue("@id"));
        userIcon.gender = System.Convert.ToInt32(node.GetValue("@gender"));
        userIcon.imageLock = node.GetValue("@imageLock");
        userIcon.imageUnlock = node.GetValue("@imageUnlock");
        // free is true only when the attribute converts to exactly 1.
        userIcon.free = System.Convert.ToInt32(node.GetValue("@free")).Equals(1);
        userIcon.desc = node.GetValue("@desc");
        return userIcon;
    }
}


public class MarketIconPanel : MonoBehaviour
{
    public GameObject iconCell;
    public GameObject iconContainer;

    [HideInInspector]
    public UserIcon curIcon;

    public GameObject scrollHitZone;

    //icon 展示
    public UISprite icon;
    public UILabel lblIconDesc;

    public GameObject iconCheck;
    public GameObject btnUse;
    public GameObject btnUnUse;

    /// <summary>
    /// Set in Awake so curIcon already exists when init builds the cells, whose SignEffect compares
    /// against it.
    /// </summary>
    void Awake()
    {
        initCurIcon();
    }

    void Start()
    {
        init();
        updateMsg();

        MarketIconManager.IconSigned += IconSingedCallback;
    }

    void OnDestroy()
    {
        MarketIconManager.IconSigned -= IconSingedCallback;
    }


    private void init()
    {
        List<UserIcon> iconlist = null;
        int sex;

        // A LtSex value of 0, or no saved value, selects the boy list; any other value selects the
        // girl list.
        sex = PlayerPrefs.GetInt("LtSex", 0);

        if (sex == 0)
        {
            //男头像
            iconlist = MarketConfManager.instance.userIconsBoy;
        }
        else
        {
            //女头像
            iconlist = MarketConfManager.instance.userIconGirl;
        }

        if (iconlist != null && iconlist.Count > 0)
        {
            for (int i = 0; i < iconlist.Count; i++)
            {
                GameObject gb = NGUITools.AddChild(iconContainer, iconCell);

                MarketIconCell mic = gb.GetComponent<MarketIconCell>();
                if (mic != null)
                {
                    mic.SetUp(this, iconlist[i]);
                }

                // Forwarding cell input to scrollHitZone lets drags that start on a cell scroll
                // the list.
                UIForwardEvents ufe = gb.GetComponent<UIForwardEvents>();
                if (ufe != null)
                {
                    ufe.target = scrollHitZone;
                }

            }

            // Grid layout and scroll reset run only when at least one cell was added.
            MarketTools.GridReposition(iconContainer);
            MarketTools.DraggablePanelReset(iconContainer);
        }


    }

    private void updateMsg()
    {
        if (curIcon != null)
        {
            icon.SetSprite(curIcon.imageUnlock, true, false, false, null);
            lblIconDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey("IconDesc_" + curIcon.id);
            btnUse.SetActive(curIcon.unlock);
            btnUnUse.SetActive(!curIcon.unlock);
        }

        setIconCheck();

    }

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }

    private void initCurIcon()
    {
        var iconId = PlayerPrefs.GetInt("LtIconId", 14);
        curIcon = MarketConfManager.instance.GetUserIcon(iconId);
    }

    void OnUseIcon()
    {
        // Locked icons are not saved; instead, the ZCurIconLock text shows as a toast for 1.5
        // seconds.
        if (curIcon.unlock)
        {
            // SetInt must come before RaiseIconUsed, because each cell's UseEffect reads LtIconId
            // back to decide which cell shows the in-use mark.
            PlayerPrefs.SetInt("LtIconId", curIcon.id);
            PlayerPrefs.Save();

            MarketIconManager.RaiseIconUsed();
            setIconCheck();

            SVGameManager.Instance.SaveUserBlob(true);
            SocialNet.SendUserInfo();
        }
        else
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZCurIconLock"), 1.5f);
        }
    }

    /// <summary>
    /// 头像被签收  回调
    /// </summary>
    /// <param name="icon"></param>
    private void IconSingedCallback(UserIcon icon)
    {
        if (icon == null)
        {
            return;
        }
        this.curIcon = icon;
        updateMsg();
    }

    /// <summary>
    /// 设置选中
    /// </summary>
    private void setIconCheck()
    {
        if (curIcon != null && iconCheck != null)
        {
            // The check shows only when the previewed icon is the one in use, so previewing any
            // other icon hides it.
            iconCheck.SetActive(curIcon.id == PlayerPrefs.GetInt("LtIconId", 14));
        }
    }
}
