/*
 * Fills a friend's profile popup from a MarketFriend and carries out its visit and delete actions.
 * SetUp must be called first, because it stores the friend that updateMsg, OnVisit and OnDelete
 * all read; a null argument leaves the previous friend and labels untouched. Visiting hands
 * control to the visit manager, and this popup and the friend panel close only when the visit
 * callback runs. Deleting asks for confirmation and calls the server. On success it removes the
 * friend from the shared FriendList and raises the delete event.
 */
using System;
using LTNet;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class FriendDetails : MonoBehaviour
{
    private MarketFriend marketFriend;

    public UISprite spriteIcon;
    public UILabel lblName;
    public UILabel lblNo;
    public UILabel lblNoTitle;
    public UILabel lblPriseLevel;
    public UILabel lblAge;
    public UILabel lblXingZuo;
    public GameObject[] market_level;

    public GameObject btnDelete;
    public GameObject btnVisit;

    public void SetUp(MarketFriend marketFriend)
    {
        if(marketFriend == null)
        {
            return;
        }
        this.marketFriend = marketFriend;
        updateMsg();
        LogAnalyticsManager.instance.SendShowPageLog(1051, false);
    }
    private void updateMsg()
    {
        MarketIconManager.SetUserIcon(marketFriend.headIcon, spriteIcon);
        lblName.text = marketFriend.name;
        // NPC friends have the number label and its title hidden, and further down only the visit
        // button is shown for them, never the delete button.
        if(marketFriend.isNpc)
        {
            lblNo.gameObject.SetActive(false);
            lblNoTitle.gameObject.SetActive(false);
        }
        else
        {
            lblNo.gameObject.SetActive(true);
            lblNoTitle.gameObject.SetActive(true);
            lblNo.text = marketFriend.uid.ToString();
        }
        
        lblAge.text = MarketTools.GetAgeByBirthday(marketFriend.birthday).ToString();
        lblXingZuo.text = MarketTools.GetConstellByBirthday(marketFriend.birthday);

        lblPriseLevel.text = marketFriend.marketLevel.ToString();
        // The conf for marketLevel supplies one icon name that every level marker uses. Only the
        // first smallLevel markers are shown: with smallLevel 3 and five markers, indices 0 to 2
        // show and 3 and 4 hide. Without a conf, the markers keep their previous state.
        MarketPriseLevelConf conf = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(marketFriend.marketLevel);
        if (conf != null)
        {
            for (int i = 0; i < market_level.Length; i++)
            {
                market_level[i].GetComponent<UISprite>().spriteName = conf.icon;
                market_level[i].SetActive(i < conf.smallLevel ? true : false);
            }
        }

        if(marketFriend.isNpc)
        {
            btnDelete.SetActive(false);
            btnVisit.SetActive(true);            
        }
        else
        {
            btnDelete.SetActive(true);
            btnVisit.SetActive(true);            
        }
    }


    private void OnVisit()
    {
        var currentFriend = MarketHud.Instance.friend_Market;

        // The visit is refused when a friend's market is already open and this friend's uid
        // matches the FriendUid held by ParkSystemManager; a toast is shown for 1.5 seconds
        // instead.
        if (currentFriend != null && marketFriend.uid == DalsaVan.Singleton<ParkSystemManager>.Instance.FriendUid)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("InOthersMarket"), 1.5f);
            return;
        }
                
        // The visit collider is disabled before the request so repeated taps cannot start a second
        // visit. Nothing in this class turns it back on, and the popup closes in the callback.
        btnVisit.GetComponent<BoxCollider>().enabled = false;

        // The completion callback records the visited friend's name and icon. It then destroys the
        // previously open market, captured before the call, after 1.5 seconds and closes this
        // popup and the friend panel.
        MarketVisitOthersManager.Instance.Visit(marketFriend.uid, VisitFocusArea.Parks, () =>
        {
            MarketVisitOthersManager.Instance.UpdateOthersInofDic(marketFriend.uid, new OthersInfo(marketFriend.name, marketFriend.headIcon));            
            if (currentFriend != null)
            {
                currentFriend.DestroyMarket(1.5f);
            }
            OnClose();            
            SVUIManager.Instance.CloseDialog(FriendSystemPanel.instance.gameObject);            
        });
    }

    private void OnDelete()
    {
        SVGenericMultifunctionDialog dialog = null;
        // The button labels are ordered cancel first, then OK, to match the callback array built
        // below.
        dialog = SVGenericMultifunctionDialog.Open(string.Empty, LanguageConfManager.Instance.GetLanguageStrByKey("DeleteFriendAlert"), new string[]{  LanguageConfManager.Instance.GetLanguageStrByKey("XCancel"),
                                                                        LanguageConfManager.Instance.GetLanguageStrByKey("OK")});
        Action Ok = () =>
        {
            // The request is sent only if the uid is still a friend. A failed transport state, or
            // a status other than 1, leaves the dialog open.
            if (FriendSystemManager.isFriend(marketFriend.uid))
            {
                CustomRequest.Instance.DeleteFriend(marketFriend.uid.ToString(), delegate(int state, string msg, string resultStr)
                {
                    if (state == 1)
                    {
                        int status = (int)JsonMapper.ToObject(resultStr)["status"];
                        if (status != 1)
                            return;
                        SVUIManager.Instance.CloseDialog(dialog.gameObject);
                        OnClose();

                        // If the friend is no longer in the list, Find returns null and
                        // Remove(null) simply returns false. The delete event is raised after the
                        // list is updated.
                        MarketFriend friend = FriendSystemManager.FriendList.Find((MarketFriend f) => { return f.uid == marketFriend.uid; });
                        FriendSystemManager.FriendList.Remove(friend);
                        FriendSystemManager.RaiseDeleteFriend();
                    }
                });
            }
        };

        Action Cancel = () =>
        {
            SVUIManager.Instance.CloseDialog(dialog.gameObject);
        };

        // Automatic dismissal is turned off so that OK can keep the dialog open while the request
        // runs; tapping outside the dialog acts as Cancel.
        dialog.DismissOnAnyButton = false;
        dialog.DismissOnFocusOutside = false;

        Action[] buttonCallbacks = { Cancel, Ok };        
        dialog.SetButtonCallbacks(buttonCallbacks);
        dialog.SetOutOfBoundsCallback(Cancel);        
    }

    private void OnClose()
    {
        SVUIManager.Instance.CloseDialog(base.gameObject);
    }
    

}
