/*
 * Confirmation dialog for setting decorations in one step: the static opener loads the prefab, and
 * SetUp fills in the title, the description, the item icon and the total price. The stored
 * callback runs only from OnConfirm, while OnClose just dismisses the dialog.
 */
using UnityEngine;

public class DecorationConfirmDialog : MonoBehaviour
{
    public UILabel DescTexttitle;
    public UILabel DescTextdis;
    public UISprite CostIcon;
    public UISprite ItemSp;

    private static string DecorationConfirmDialogPrefabPath = "uiprefabfolder/DecorationConfirmDialog";
    public UILabel CostCount;

    public static DecorationConfirmDialog instance;

    int coin;
    System.Action conformCallback;


    public static void ShowDecorationConfirmDialog(int need, MarketDecorateConf m_DecorateConf, System.Action onPay)
    {
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(DecorationConfirmDialogPrefabPath));
        MarketHud.SetCurHudCamera(go.GetComponent<SVDialog>());
        // instance is set in the opened prefab's Awake, so SetUp has to come after OpenDialog.
        instance.SetUp(need, m_DecorateConf, onPay);
    }

    public void Awake()
    {
        instance = this;
    }

    public void SetUp(int need, MarketDecorateConf m_DecorateConf, System.Action onPay)
    {
        conformCallback = onPay;
        // Total price is count times unit cost, e.g. 4 pieces at 25 each gives 100; no currency is
        // checked or taken here.
        coin = need * m_DecorateConf.cost.amount;

        string g = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DecorationConfirmDesc"));
        DescTexttitle.text = g;

        string desc = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DecorationConfirmDesc1"), need, m_DecorateConf.name);
        DescTextdis.text = desc;
        CostCount.text = coin.ToString();

        ItemSp.atlas = SVUIManager.Instance.GetAtlasForSpriteName(m_DecorateConf.icon);
        ItemSp.spriteName = m_DecorateConf.icon;

        CostIcon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(m_DecorateConf.cost.key);
        CostIcon.spriteName = m_DecorateConf.cost.key;
    }

    public void OnConfirm()
    {
        // The dialog is closed and the click logged before the callback runs; the callback must
        // have been stored by SetUp first.
        OnClose();
        GameCenter.Instance.SendPageTypeLog(2, ((int)eClickLogType.DecorationConfirmBtn).ToString(), "装饰一键设置", string.Empty);//装饰：一键翻新确认
        conformCallback();
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
