/*
 * One avatar cell in the icon picker. SetUp binds it to a UserIcon and its owning MarketIconPanel,
 * then draws the lock state, selection mark, in-use mark and red-point hint. A click clears the
 * cell's red point and broadcasts the selection through MarketIconManager. Every cell and the
 * panel receive that broadcast, and each cell toggles its own selection mark. An IconUsed
 * broadcast refreshes the in-use mark.
 */
using UnityEngine;
using DalsaVan;

public class MarketIconCell : MonoBehaviour
{
    private MarketIconPanel parent;
    private UserIcon userIcon;

    public UISprite icon;
    public GameObject iconUse;
    public GameObject iconSign;
    public GameObject bgUnlock;
    public GameObject bgLock;

    public GameObject redPoint;

    void Start()
    {
        MarketIconManager.IconSigned += IconSingedCallback;
        MarketIconManager.IconUsed += IconUsedCallback;
    }

    void OnDestroy()
    {
        MarketIconManager.IconSigned -= IconSingedCallback;
        MarketIconManager.IconUsed -= IconUsedCallback;
    }

    private void IconUsedCallback()
    {

        UseEffect();
    }

    /// <summary>
    /// 头像被选中的回调
    /// </summary>
    /// <param name="icon"></param>
    private void IconSingedCallback(UserIcon icon)
    {
        // Only the cell whose id matches the selected icon shows the mark; every other cell hides
        // its own.
        iconSign.SetActive(icon.id == userIcon.id);
    }

    public void SetUp(MarketIconPanel parent, UserIcon iconMsg)
    {
        // Without both arguments, the cell stays unbound and its parent and icon stay null.
        if (parent == null || iconMsg == null)
        {
            return;
        }

        this.parent = parent;
        this.userIcon = iconMsg;
        gameObject.name = "MarketIconCell" + iconMsg.id;
        updateMsg();
    }


    private void updateMsg()
    {
        if (userIcon.unlock)
        {
            icon.SetSprite(userIcon.imageUnlock);

            bgUnlock.SetActive(true);
            bgLock.SetActive(false);
        }
        else
        {
            icon.SetSprite(userIcon.imageLock);

            bgUnlock.SetActive(false);
            bgLock.SetActive(true);
        }

        SignEffect();

        UseEffect();

        RedPointTips();

    }
    //点击 选中
    void OnClick()
    {
        userIcon.redPointTip = false;
        RedPointTips();
        MarketIconManager.RaiseIconSigned(userIcon);
    }

    /// <summary>
    /// 头像 选中
    /// </summary>
    public void SignEffect()
    {
        if (iconSign != null)
        {
            iconSign.SetActive(userIcon.id == parent.curIcon.id);
        }

    }
    /// <summary>
    /// 头像是否被使用
    /// </summary>
    public void UseEffect()
    {
        if (iconUse != null)
        {
            // The in-use icon is the id saved under LtIconId, with 14 used when nothing is saved.
            iconUse.SetActive(userIcon.id == PlayerPrefs.GetInt("LtIconId", 14));
        }

    }

    private void RedPointTips()
    {
        // Locked icons never show a red point, even when their hint flag is set.
        if (userIcon.unlock && userIcon.redPointTip)
        {
            redPoint.SetActive(true);
        }
        else
        {
            redPoint.SetActive(false);
        }
    }
}
