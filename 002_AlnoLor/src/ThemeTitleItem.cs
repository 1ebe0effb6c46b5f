/*
 * Sets up one theme title tab with its label, tab id and red dot. On click it stores the tab as
 * the remembered theme tab, clears the dot and passes the theme style to the panel's callback.
 */
using System;
using UnityEngine;

public class ThemeTitleItem : MonoBehaviour
{
    public UILabel themeName;
    public UILabel unSelectThemeName;
    public UITab tab;

    [HideInInspector]
    public string style;
    private bool isUnlock;
    private Action<string> callBack;

    private bool isActiveRedPoint;
    public void SetUp(int _id, string _style, Action<string> _clickCallBack)
    {     
        style = _style;      
        callBack = _clickCallBack;
        themeName.text = unSelectThemeName.text = LanguageConfManager.Instance.GetLanguageStrByKey(_style);
        tab.id = _id;
        tab.onClick = OnClick;

        if (MarketBuildRedPointMgr.CheckActive(BuildTitle.Theme, _id))
        {
            tab.redPoint.alpha = 1f;
            isActiveRedPoint = true;
        }
        else
        {
            tab.redPoint.alpha = 0f;
        }
    }

    public void OnClick()
    {
        MarketBuildPanel.SetSeconddaryTab(2, tab.id);
        
        // Clicked is called only if this item saw the dot set during SetUp. isActiveRedPoint stays
        // true afterwards, but later calls to Clicked return false because the flag is already
        // cleared.
        if (isActiveRedPoint && MarketBuildRedPointMgr.Clicked(BuildTitle.Theme, tab.id))
        {
            tab.redPoint.alpha = 0f;
        }
        
        if (callBack != null)
        {
            callBack(style);
        }       
    }
}
