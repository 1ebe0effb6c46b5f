/*
 * Popup behaviour that offers hot sell, restock and upgrade through callbacks the caller assigns,
 * and publishes itself as the static Instance when it wakes. While it exists the market progress
 * layer stays off: Start raises the progress event with false and OnDestroy raises it with true.
 * It destroys itself when the UI reports an unfrozen state, and restock or upgrade close it after
 * their callback runs.
 */
using UnityEngine;
using System;
using DalsaVan;

public class MarketShelfOpreration : MonoBehaviour
{
    public static MarketShelfOpreration Instance;

    /// <summary>
    /// 加速回调
    /// </summary>
    public Action hotSell;

    /// <summary>
    /// 重置并开启生产回调
    /// </summary>
    public Action restock;

    /// <summary>
    /// 升级回调
    /// </summary>
    public Action upgrade;

    public static Action TanchuangDestroy;

    public static Action TanchuangShow;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SVEngineNotifications.UIFrozen += UIFrozenCallback;
        MarketNotifications.RaiseMarketProgressEvt(false); //关闭隔离层
    }

    private void UIFrozenCallback(bool obj)
    {
        if (!obj)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        hotSell = null;
        restock = null;
        upgrade = null;
        SVEngineNotifications.UIFrozen -= UIFrozenCallback;
        // Runs on every destruction path, so the layer is turned back on however the popup closes.
        MarketNotifications.RaiseMarketProgressEvt(true);  //开启隔离层
    }


    private void OnHotSell()
    {

        // Hot sell leaves the popup open, unlike restock and upgrade.
        if (null != hotSell)
            hotSell();

    }

    private void OnRestock()
    {
        // With no callback set nothing runs and the popup stays open.
        if (null != restock)
        {
            restock();
            Destroy(gameObject);
        }
    }

    private void OnUpgrade()
    {
        if (null != upgrade)
        {
            upgrade();
            Destroy(gameObject);
        }
    }
}
