/*
 * Shows a clickable reward bubble over a market house and grants the house's output when clicked.
 * MarketHouseControl creates it and calls init with itself, the house data and a callback. Start
 * loops an idle animation at random intervals. A click outside decorate mode first sends a
 * heartbeat, and only a successful status moves on to ShowAward. ShowAward flies the reward,
 * updates the prise mission, runs the callback and destroys the bubble.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LTFamily;
using LitJson;

public class MarketHouseBubble : MonoBehaviour
{
    private MarketHouseControl parent;
    private MarketHouseData data;
    private Action onclickCallback;
    public UISprite icon;
    private string animName = "HouseBubble";
    public Animation anim;

    public Transform OverrideFlyFromPos;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(BubbleAnimDelay());
    }

    /// <summary>
    /// init must run before any click, because ShowAward reads the output from parent.
    /// </summary>
    public void init(MarketHouseControl parent, MarketHouseData houseData, Action callback)
    {
        this.parent = parent;
        data = houseData;
        onclickCallback = callback;
        updateMsg();
    }

    private void updateMsg()
    {
    }

    void OnClick()
    {

        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate)
        {
            return;
        }
        FamilyNetTip.Open();
        // The heartbeat must succeed before any reward is given. The network tip closes either
        // way, and on failure the bubble stays and the ConnectFail toast appears.
        CustomRequest.Instance.HeartBeat((state, msg, resultStr) =>
        {
            FamilyNetTip.Close();
            if (state == CustomRequestDefine.REQUEST_STATUS_SUCCESS)
            {
                JsonData jd = JsonMapper.ToObject(resultStr);
                // Both the request state and the JSON "status" field must equal their success
                // values.
                int status = (int)jd["status"];
                if (status == CustomRequestDefine.REQUEST_RESULT_SUCCESS)
                {
                    ShowAward();
                    EpicGiftManager.instance.RecordTask(RequstType.receiveMarketHousePrize);
                }
                else
                {
                    ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ConnectFail"));
                }
            }
            else
            {
                ToasterHelper.ShowInfoToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ConnectFail"));
            }
        });
    }

    private void ShowAward()
    {
        // The amount comes from the house's elapsed production time at the moment of the click.
        var outputList = parent.GethouseOutput();
        if (outputList != null && outputList.Count > 0)
        {
            Vector3 overrideFlyFrom = Vector3.zero;
            if(OverrideFlyFromPos != null)
            {
                overrideFlyFrom = OverrideFlyFromPos.position;
            }
            // Prise is added only when the doober reaches its target, not at the click.
            Action callback = () =>
            {
                SuperMarketMgr.AddPrise(outputList[0].amount, true);
            };
            DooberReward(MarketResourceType.PRISE, this.transform, "market_prise", outputList[0].amount, doorAmount: 1, reachCallback: callback);

            var mission = RandomMissionManager.instance.dailyMissionDatas.Find(v => v.missionType == RandomMission.RandomMissionType.PriseMission);
            if (mission != null)
            {
                // Mission progress rises by the full amount, for example 40 for an output of 40.
                mission.completeNum += outputList[0].amount;
            }
        }
        // The callback runs even when the output list is empty, so the house still restarts its
        // production timer.
        if (onclickCallback != null)
        {
            onclickCallback();
        }
        // The bubble is destroyed immediately so it cannot be clicked again in the same frame.
        GameObject.DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Spawns the doober at startPoint's x and y with z set to 0. It turns addInventory and
    /// grantImmediately off and passes reachCallback, which is where ShowAward adds the prise.
    /// </summary>
    public void DooberReward(MarketResourceType resorceType, Transform startPoint, string item, int amount, int doorAmount = 1, int index = 0, Action reachCallback = null)
    {
        GameObject passObj = SVUIManager.Instance.CreateMyDoober(item, amount, new Vector3(startPoint.position.x, startPoint.position.y, 0), 0, false, doorAmount, index, false);
        MyDoober myD = passObj.GetComponent<MyDoober>();
        myD.pauseTime = 0;
        myD.sourceTran = startPoint;
        myD.enableDooberSize = true;
        myD.addInventory = false;
        myD.grantImmediately = false;
        myD.ReachOutCallback = reachCallback;
        myD.sysLanguage = LanguageMgr.Instance.CurLanguageType;
    }

    /// <summary>
    /// A random 0–3 s delay keeps bubbles out of step with each other. Each cycle plays once, waits
    /// 5–7 s, then starts a new run of itself.
    /// </summary>
    private IEnumerator BubbleAnimDelay()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 3f));
        anim.CrossFade(animName);
        anim[animName].wrapMode = WrapMode.Once;
        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 7f));
        StartCoroutine(BubbleAnimDelay());
    }
}
