/*
 * A single selectable tab that switches between its select and deselect objects. A tap goes to the
 * owning TabController once SetParent has linked one, and straight to onClick otherwise. The
 * controller then calls Clicklt, NonClick or AutoClick to run the handlers.
 */
using UnityEngine;
using System;

public class UITab : MonoBehaviour
{
    public int id;
    public GameObject select;
    public GameObject deSelect;
    public UISprite redPoint;
    public UIEventListener clickListener;

    public Action onClick;
    public Action nonClick;
    private TabController parent;

    public void Awake()
    {
        clickListener.onClick += (go) =>
        {
            if (parent != null)
            {
                parent.SetSelectByClick(this);
            }
            else
            {
                if (onClick != null)
                {
                    onClick();
                }
            }
        };

        // Every tab starts deselected, so a controller has to pick a tab before any selection
        // shows.
        SetActive(false);
    }

    public void SetParent(TabController _parent)
    {
        parent = _parent;
    }

    public void SetActive(bool isSelect)
    {
        if (isSelect)
        {
            select.SetActive(true);
            deSelect.SetActive(false);
        }
        else
        {
            select.SetActive(false);
            deSelect.SetActive(true);
        }
    }

    public void AutoClick()
    {
        // Replays the tab's UIButtonMessage by hand, using this object as the target when none is
        // set. When includeChildren is on, it sends to the target and its active descendants, and
        // missing receivers are ignored.
        UIButtonMessage message = clickListener.GetComponent<UIButtonMessage>();
        if (message == null) return;
        if (message.target == null)
        {
            message.target = base.gameObject;
        }
        if (message.includeChildren)
        {
            Transform[] transform = message.target.GetComponentsInChildren<Transform>();
            int i = 0, imax = transform.Length;
            while (i < imax)
            {
                Transform child = transform[i];
                child.gameObject.SendMessage(message.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
                i++;
                continue;
            }
        }
        else
        {
            message.target.SendMessage(message.functionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Clicklt()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
    public void NonClick()
    {
        if (nonClick != null)
        {
            nonClick();
        }
    }
}
