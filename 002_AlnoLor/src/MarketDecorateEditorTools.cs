using System;
using UnityEngine;

/// <summary>
/// 装饰编辑工具: the cursor shown over a decoration slot while placing. Its buttons place one,
/// place all or cancel; closing it raises actClose.
/// </summary>
public class MarketDecorateEditorTools : MonoBehaviour
{
    public static MarketDecorateEditorTools instance;

    public UILabel nameLabel;
    public UILabel countLabel;

    public event Action actClose;

    MarketDecorateConf conf;
    Action setAll, setOne, cancel;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void SetUp(MarketDecorateConf conf, int containerId, Action setAllAction, Action setOneAction, Action cancelAction)
    {
        this.conf = conf;
        setAll = setAllAction;
        setOne = setOneAction;
        cancel = cancelAction;
        UpdateMsg();
    }

    /// <summary>Shows the decoration and how many are left in the box.</summary>
    public void UpdateMsg()
    {
        if (conf == null) return;
        if (nameLabel != null) nameLabel.text = conf.name;
        if (countLabel != null) countLabel.text = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(conf.id).ToString();
    }

    public void OnSetOne()
    {
        if (setOne != null) setOne();
    }

    public void OnSetAll()
    {
        if (setAll != null) setAll();
    }

    public void OnCancel()
    {
        Action c = cancel;
        Close();
        if (c != null) c();
    }

    public void Close()
    {
        Action closed = actClose;
        actClose = null;
        if (closed != null) closed();
        Destroy(gameObject);
    }
}
