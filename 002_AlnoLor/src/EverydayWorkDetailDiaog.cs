/*
 * Fills the detail popup for one daily work task: localization keys built from the task id, the
 * done/required count, points earned out of the total, and an icon chosen by the current language.
 * The static instance is set in Awake.
 */
using UnityEngine;

public class EverydayWorkDetailDiaog : MonoBehaviour {

	public UILabel title;
    public UILabel descDetail;
	public UILabel times;
	public UILabel points;
    public UISprite icon;

    public string timesFormat = "{0}/{1}";
    public string pointsFormat = "{0}/{1}";
    public static EverydayWorkDetailDiaog instance;
    public void Awake()
    {
        instance = this;
        Debug.LogError(this.gameObject.name);
    }

    public void Init(EverydayWorkItem item)
    {
        title.GetComponent<LanguageLocalization>().key = "EveryDayWorkItem_" + item.id;
        descDetail.GetComponent<LanguageLocalization>().key = "EveryDayWorkDesc_" + item.id;
        times.text = string.Format(timesFormat, EverydayWorkManager.instance.getTaskDoneTimes(item.id), item.times);
        // Points scale with completions. For example, 2 done of 5 at 10 points each shows "20/50".
        points.text = string.Format(pointsFormat, EverydayWorkManager.instance.getTaskDoneTimes(item.id) * item.point, item.times * item.point);
        // Simplified Chinese uses icon, and every other language uses icon_En. The atlas only
        // changes when one is found for the sprite; otherwise the current atlas is kept.
        if (LanguageMgr.Instance.CurLanguageType == SystemLanguage.ChineseSimplified)
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon);
            if (atlas != null)
                icon.atlas = atlas;
            icon.spriteName = item.icon;
        }
        else
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon_En);
            if (atlas != null)
                icon.atlas = atlas;
            icon.spriteName = item.icon_En;
        }

    }

}
