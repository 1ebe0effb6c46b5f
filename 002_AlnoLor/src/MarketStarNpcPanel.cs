/*
 * A dialog that lists a cell for every star NPC in config, or in employee mode only the unlocked
 * ones. Init runs in Start, so IsEmployee has to be set before the first frame. While open, it
 * moves the star incoming notice, the FTUE background and the level-up display to the StarPlayer
 * layer, and OnDestroy moves them back to MarketHud. Cells reach the panel through the static
 * instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketStarNpcPanel : MonoBehaviour
{
    public static MarketStarNpcPanel instance;
    public GameObject cellPrefab;
    public GameObject bg;
    public Camera starCamera;
    
    /// <summary>
    /// In employee mode, cells show a work button instead of upgrades, and the chosen star's id is
    /// passed to EmployeeStarEvt.
    /// </summary>
    public bool IsEmployee;
    public System.Action<int> EmployeeStarEvt;

    public void Awake()
    {
        GMGSDKAssist.ShowCommonDomobVideo(8, null);
        // The prefab stays hidden and serves only as the template that AddCell clones.
        cellPrefab.SetActive(false);
        MarketHud.SetCurHudCamera(GetComponent<SVDialog>());
        instance = this;
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
        Dictionary<int, MarketStarNpcConf>.ValueCollection allNpcs = MarketConfManager.instance.marketStarNpcs.Values;
        foreach (var npc in allNpcs)
        {
            if (IsEmployee)
            {
                if (EmployeeStarIdle(npc.id))
                {
                    AddCell(npc);
                }
            }
            else
            {
                AddCell(npc);
            }
        }

        MarketHud.Instance.SetStarNpcIncommingLayer("StarPlayer");
        UIRoot.instance.ftueBg.layer = LayerMask.NameToLayer("StarPlayer");
        MarketHud.Instance.SetLevelUpShowLayer("StarPlayer");
        LogAnalyticsManager.instance.SendShowPageLog((int)GameLogPageType.MarketStarPageShow);
    }

    private void AddCell(MarketStarNpcConf item)
    {
        MarketStarNpcPanelCell cell = GameObject.Instantiate(cellPrefab).GetComponent<MarketStarNpcPanelCell>();
        // Assigning parent keeps world scale, so the local scale is reset to one after the clone
        // is moved under the template's parent.
        cell.transform.parent = cellPrefab.transform.parent;
        cell.transform.localScale = Vector3.one;
        cell.gameObject.SetActive(true);
        cell.Setup(item);
    }

    public void OnDestroy()
    {
        MarketHud.Instance.SetStarNpcIncommingLayer("MarketHud");
        UIRoot.instance.ftueBg.layer = LayerMask.NameToLayer("MarketHud");
        MarketHud.Instance.SetLevelUpShowLayer("MarketHud");

        if (MarketFTUENotifDialog._instance != null)
            NGUITools.SetLayer(MarketFTUENotifDialog._instance.gameObject, LayerMask.NameToLayer("UI"));
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject);
    }
    public void OnDisable()
    {
        // The HUD tween is reset only when no dialog is queued and the panel is not in employee
        // mode.
        if (!DialogManager.Instance.AnyQueuedDialogs() && !IsEmployee)
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    /// <summary>
    /// Any unlocked star counts as idle here.
    /// </summary>
    public bool EmployeeStarIdle(int starId)
    {
        var isStarUnlocked = MarketStarNpcManager.instance.isNpcUnlocked(starId);

        return isStarUnlocked;
    }
}
