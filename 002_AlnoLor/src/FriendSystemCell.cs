/*
 * One grid cell for a MarketFriend, used by the friend, invite and search tabs. Setup fills in the
 * name and icon, then shows or hides areas based on the panel's active tab, NPC status and park
 * state. It also numbers non-NPC cells in order. Its buttons open the add-friend dialog, answer an
 * invite, or open a details dialog, each acting on m_param.
 */
using UnityEngine;
using LitJson;

public class FriendSystemCell : GridItemCreatorCellBase<MarketFriend>
{
    public long uid;
    public UILabel nameText;
    public UILabel rankText;
    public UILabel orderText;
    public UILabel questText;
    public UILabel btnText;
    public UISprite headIcon;

    public GameObject rankArea;
    // 公仔商店npc區域
    public GameObject npcArea;

    public GameObject searchFriendArea;
    // 处理好友邀请按钮
    public GameObject handleInviteArea;

    // 允许被访问
    public GameObject allowParkAlert;
    // 已经被访问
    public GameObject alreadyParkAlert;

    public SVDialog friendDetailsDialog;

    public override void GridItemCellSetUp(MarketFriend p)
    {
        base.GridItemCellSetUp(p);

        this.uid = (long)p.uid;

        if (btnText != null)
        {
            btnText.text = LanguageConfManager.Instance.GetLanguageStrByKey("Add friends");
        }

        // 基础信息（名字，头像）
        nameText.text = p.name;

        if (headIcon != null)
        {
            MarketIconManager.SetUserIcon(p.headIcon, headIcon);
        }

        // 处理好友入口（搜索好友 | 好友邀请）
        if (handleInviteArea != null)
        {
            // Invite buttons show only on tab 1 and the add-friend area only on tab 2; on tab 0
            // both are hidden.
            handleInviteArea.SetActive(FriendSystemPanel.ActiveTabel == 1);
        }

        if (searchFriendArea != null)
        {
            searchFriendArea.SetActive(FriendSystemPanel.ActiveTabel == 2);
        }

        // npc和“公仔商店”排名类似好友排名表现状态不同
        if (npcArea != null)
        {
            npcArea.SetActive(p.isNpc);
        }

        if (p.isNpc) // npc和公仔商店
        {
            if (rankArea != null)
            {
                rankArea.SetActive(false);
            }

            // 是否有摆摊 npc没有设置成 0
            if (allowParkAlert != null)
            {
                allowParkAlert.SetActive(false);
            }

            if (alreadyParkAlert != null)
            {
                alreadyParkAlert.SetActive(false);
            }
        }
        else // 好友排行
        {
            // Rank numbers come from a static counter that restarts whenever the frame changes.
            // Cells set up in one frame get 1, 2, 3 in setup order, and NPC cells take no number.
            // With an NPC first and two friends after it, the friends show 1 and 2. A grid set up
            // across several frames restarts at 1 in each frame.
            if (rankFrame != Time.frameCount)
            {
                rankFrame = Time.frameCount;
                rankIndex = 0;
            }

            ++rankIndex;

            if (rankText != null)
            {
                rankText.text = rankIndex.ToString();
            }

            if (allowParkAlert != null && alreadyParkAlert != null)
            {
                // parkState 0 hides both alerts, 1 shows the allow alert, and 2 shows the
                // already-visited alert. Any other value leaves both alerts as they were.
                if (p.parkState == 0)
                {
                    allowParkAlert.SetActive(false);
                    alreadyParkAlert.SetActive(false);
                }
                else if (p.parkState == 1)
                {
                    allowParkAlert.SetActive(true);
                    alreadyParkAlert.SetActive(false);
                }
                else if (p.parkState == 2)
                {
                    allowParkAlert.SetActive(false);
                    alreadyParkAlert.SetActive(true);
                }
            }
        }

        // 请求添加好友的消息
        if (questText != null)
        {
            // Invites that carry the default key are shown in the player's language; any other
            // text is shown exactly as sent.
            if (p.questMsg == FriendSystemManager.ADD_QUEST_MSG_KEY)
            {
                questText.text = LanguageConfManager.Instance.GetLanguageStrByKey(p.questMsg);
            }
            else
            {
                questText.text = p.questMsg;
            }
        }
    }

    /// <summary>
    /// The success callback only relabels this cell's button; the friend lists are not touched
    /// here.
    /// </summary>
    public void OnAddFriendButtonClicked()
    {
        FriendQuestMessage friendQuestMessage = FriendQuestMessage.OpenPanel();
        friendQuestMessage.Init(m_param, delegate ()
        {
            btnText.text = LanguageConfManager.Instance.GetLanguageStrByKey("addFriendSuccBtn");
        });
    }

    /// <summary>
    /// Accept sends 1 and refuse sends 0 for the same friend uid; both replies go to
    /// DisposeHandleFriendRequest.
    /// </summary>
    public void OnInviteAccepteClicked()
    {
        // 同意
        CustomRequest.Instance.HandleFriendRequest(m_param.uid.ToString(), 1, DisposeHandleFriendRequest);
    }

    public void OnInviteRefuseClicked()
    {
        // 拒绝
        CustomRequest.Instance.HandleFriendRequest(m_param.uid.ToString(), 0, DisposeHandleFriendRequest);
    }

    public void DisposeHandleFriendRequest(int state, string msg, string resultStr)
    {
        if (1 == state)
        {
            var resultDataStatus = (int)JsonMapper.ToObject(resultStr)["status"];

            if (1 != resultDataStatus)
            {
                return;
            }

            // Only a JSON status of 1 asks the invite tab to reload its data; any other answer
            // changes nothing.
            FriendInviteContent.instance.UpdateDate();
        }
    }

    /// <summary>
    /// Opens the friendDetailsDialog prefab and, if the opened object has a FriendDetails
    /// component, passes the cell's friend to it.
    /// </summary>
    public void OnFriendDetails()
    {
        GameObject go = SVUIManager.Instance.OpenDialog(friendDetailsDialog);

        FriendDetails fd = go.GetComponent<FriendDetails>();

        if (fd != null)
        {
            fd.SetUp(m_param);
        }
    }

    /// <summary>
    /// Shared by every cell: the frame of the last rank reset and the last number given out in it.
    /// </summary>
    static int rankFrame = -1;
    static int rankIndex = 0;
}
