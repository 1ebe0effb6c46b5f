/*
 * Count picker that lets the player choose a number from 0 to a given total with plus and minus
 * buttons and a slider kept in step, and that hands the chosen count to a callback on confirm.
 * ShowCountSelector must run first, since it sets the total, the starting count (the whole total)
 * and the slider steps.
 */
using UnityEngine;

public class StoreHouseCountSelector : MonoBehaviour {
    public UILabel CountText;
    public UILabel DescText;
    public UISlider CountSlider;
    public Vector3 Offset;
    public Transform moveRoot;
    public RangeFloat OffsetXLimit = new RangeFloat(-440, 420);

    int count;
    System.Action<int> m_call;

    [CNName("删除提示value={amount}件{item}")]
    public string VaultDelete_xDiscardLabel = "xDiscardLabel";

    string m_item;

    int m_totalCount;

    public void Awake()
    {
        CountSlider.onValueChange += onValueChange;
    }

    void onValueChange(float value)
    {
        // Slider value maps to a whole count, e.g. a total of 4 and a value of 0.5 give 2.
        count = Mathf.RoundToInt(value * m_totalCount);
        // The slider is not written back here, because the change came from the slider itself.
        Refresh(false);
    }

    public void OnAdd()
    {
        // The buttons step by one and are clamped to 0 through the total.
        count += 1;
        count = Mathf.Min(m_totalCount, count);
        Refresh();
    }

    public void OnDesc()
    {
        count -= 1;
        count = Mathf.Max(0, count);
        Refresh();
    }

    public void ShowCountSelector(System.Action<int> call, Vector3 atLocPos, int totalCount, string item)
    {
        m_totalCount = totalCount;
        m_item = item;
        count = totalCount;
        this.gameObject.SetActive(true);

        m_call = call;

        var localZ = moveRoot.localPosition.z;

        var pos = atLocPos + Offset;
        pos.z = localZ;
        pos.x = Mathf.Clamp(pos.x, OffsetXLimit.min, OffsetXLimit.max);

        // One step per possible count, 0 through the total, so each slider position is one item.
        CountSlider.numberOfSteps = totalCount + 1;
        Refresh();
    }

    public void HideCountSelector()
    {
        this.gameObject.SetActive(false);
    }

    public void OnConfirm()
    {
        if (m_call != null)
        {
            m_call(count);
        }
        // After the callback the selector hides and the user data is saved and sent.
        HideCountSelector();
        SVGameManager.Instance.SaveUserBlob();
        SocialNet.SendUserInfo();
    }

    void Refresh(bool withSlider = true)
    {
        CountText.text = count.ToString();
        DescText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("xDiscardLabel"), count, m_item);
        if (withSlider)
            CountSlider.sliderValue = count * 1f / m_totalCount;
    }
}
