/*
 * Groups the UITab children of its transform so that only one of them shows as selected. Tabs are
 * collected in Awake or through AddTab, which links each tab back to this controller. A tap
 * returns through SetSelectByClick, while SetDefault and SetSelect(int) choose a tab from code by
 * list position or by id. Selection first updates every tab's look. Unless only the state is
 * wanted, it then fires the click handlers on the chosen tab and the non-click handlers on the
 * rest.
 */
using System.Collections.Generic;
using UnityEngine;


public class TabController: MonoBehaviour
{
    [HideInInspector]
    public List<UITab> childTabs;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Only direct children are scanned and tabs already in the list are skipped, so calling
        // Init again adds only new children.
        for (int i = 0; i < base.transform.childCount; i++)
        {
            UITab tab = base.transform.GetChild(i).GetComponent<UITab>();
            if (tab != null && !childTabs.Contains(tab))
            {
                AddTab(tab);
            }
        }
    }

    public void Refresh()
    {
        Init();
        Scan();
    }


    public void SetSelectByClick(UITab tab, bool onlyState = false)
    {
        SetSelect(tab, true, onlyState);
    }

    public void SetDefault(int index = 0, bool onlyShowState = false)
    {
        UITab defaultTab = GetTabByIndex(index);
        if (defaultTab != null)
        {
            SetSelect(defaultTab,false, onlyShowState);
        }
    }

    public void SetSelect(int id, bool onlyShowState = false)
    {
        UITab defaultTab = GetTabById(id);
        if (defaultTab != null)
        {
            SetSelect(defaultTab, false, onlyShowState);
        }
    }

    public void SetSelect(UITab tab, bool isClick, bool onlyShowState = false)
    {
        if (tab != null)
        {
            for (int i = 0; i < childTabs.Count; i++)
            {
                if (childTabs[i] != null)
                {
                    // This loop matches tabs by reference, while the handler loop below matches by
                    // id, so every tab sharing the chosen id receives the click handlers.
                    if (tab == childTabs[i])
                    {
                        childTabs[i].SetActive(true);
                    }
                    else
                    {
                        childTabs[i].SetActive(false);
                    }
                }
            }

            if (!onlyShowState)
            {
                for (int i = 0; i < childTabs.Count; i++)
                {
                    LtLog.Info("TabId:" + i);
                    if (childTabs[i] != null)
                    {
                        if (tab.id == childTabs[i].id)
                        {
                            childTabs[i].Clicklt();
                            // Tabs chosen from code also get AutoClick; taps that arrive through
                            // SetSelectByClick do not.
                            if (!isClick)
                            {
                                childTabs[i].AutoClick();
                            }
                        }
                        else
                        {
                            childTabs[i].NonClick();
                        }
                    }
                }
            }
        }
    }


    public UITab GetTabByIndex(int index)
    {
        UITab tab = null;
        // Returns null for a negative or out-of-range position.
        if (index >= 0 && childTabs.Count > index)
        {
            tab = childTabs[index];
        }
        return tab;
    }

    public UITab GetTabById(int id)
    {
        UITab tab = null;
        for (int i = 0; i < childTabs.Count; i++)
        {
            // The first tab with a matching id wins; the method returns null when none matches.
            if (childTabs[i].id == id)
            {
                tab = childTabs[i];
                break;
            }
        }
        return tab;
    }
    

    public void AddTab(UITab tab)
    {
        if (!childTabs.Contains(tab))
        {
            childTabs.Add(tab);
            tab.SetParent(this);
            Scan();
        }
    }

    public void RemoveTab(UITab tab)
    {
        if (childTabs.Contains(tab))
        {
            childTabs.Remove(tab);
            Scan();
        }
    }

    public void Scan()
    {
        // The loop walks backwards so that removals do not shift entries still to be checked. It
        // drops tabs whose objects were destroyed, since Unity's null comparison reports those as
        // null.
        for (int i = childTabs.Count - 1; i >= 0; i--)
        {
            if (childTabs[i] == null)
            {
                childTabs.Remove(childTabs[i]);
            }
        }
    }
}
