using UnityEngine;

/// <summary>成就任务一行: an achievement's name, progress toward its next tier, and a collect button while a reached tier is unclaimed.</summary>
public class MarketAchievementItem : MonoBehaviour
{
    public UILabel lblDesc;
    public UILabel lblProcess;
    public GameObject btnCollect;
    private MarketMission mission;

    public void SetUp(MarketMission _mission)
    {
        mission = _mission;
        lblDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey(mission.name);
        lblProcess.text = mission.missonCompleteNum + "/" + mission.targets[Mathf.Min(mission.level, 2)];
        btnCollect.SetActive(mission.ableEarn());
    }

    public void OnclickCollect()
    {
        mission.Earn();
        SetUp(mission);
    }
}
