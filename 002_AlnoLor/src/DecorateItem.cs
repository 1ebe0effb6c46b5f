/*
 * Runs one placed market decoration. It can be long-pressed into a placement mode, dragged between
 * the containers of its kind, and then confirmed, cancelled or sent back to storage. Populate must
 * run first: it stores the config and the start container, sets the icon scale and position, and
 * then sizes the box collider from that scale. Update turns an 0.8 s press into placement mode and
 * creates a DecoratePlacement whose buttons call back into OnCheck, OnCancel and OnBackStorage.
 * Market notifications keep items in step, so entering placement on one item cancels placement on
 * any other. Editor mode disables the collider, and editor moves hide the item that sits in the
 * edited container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecorateItem : MonoBehaviour
{
    [HideInInspector] public MarketDecorateConf decorateConf;
    public UISprite icon;
    /// <summary>
    /// Container index the item is in now; it changes while dragging and is what OnCheck saves.
    /// </summary>
    private int curContainerID;
    /// <summary>
    /// Container index when placement began; OnCancel returns here and OnCheck clears the saved
    /// data here.
    /// </summary>
    private int m_StartContainerID;
    /// <summary>
    /// Last container the item was moved into; Move reparents only when the nearest container
    /// differs from it.
    /// </summary>
    private int m_PrevContainerID;
    private BoxCollider boxCollider;
    public GameObject placementPrefab;
    public GameObject placementContainer;
    private DecoratePlacement m_CurPlacement;
    private MarketDragBg marketDragBg;
    private UIForwardEvents uiForwardEvents;

    private void Start()
    {
        // Each subscription here is removed in OnDestroy so a destroyed item gets no further
        // callbacks.
        MarketNotifications.EnterPlacement += EnterPlacementCallback;
        MarketNotifications.DecorateEditorMode += EditorModeCallback;
        MarketNotifications.EditorMove += EditorMoveCallback;

        //订阅事件
        if (uiForwardEvents == null)
        {
            // Press, click and drag are forwarded to the decoration setting object so the
            // background still responds when the touch lands on this item; placement mode sets the
            // target to null to stop this.
            uiForwardEvents = gameObject.AddComponent<UIForwardEvents>();
            uiForwardEvents.target = MarketDecorationSetting.Instance.gameObject;
            uiForwardEvents.onPress = true;
            uiForwardEvents.onClick = true;
            uiForwardEvents.onDrag = true;
        }
    }

    private void EnterPlacementCallback(bool isEnter, DecorateItem item)
    {
        // Any placement raised for a different item cancels this one's open placement, so at most
        // one item is in placement at a time. The false event raised when this item's own
        // placement is destroyed is ignored because item equals this.
        if (item != this)
        {
            if (this.m_CurPlacement != null)
            {
                OnCancel();
            }
        }
    }

    private void OnDestroy()
    {
        MarketNotifications.DecorateEditorMode -= EditorModeCallback;
        MarketNotifications.EditorMove -= EditorMoveCallback;
        MarketNotifications.EnterPlacement -= EnterPlacementCallback;
    }

    private void EditorModeCallback(bool editorMode)
    {
        if (boxCollider != null)
        {
            // The collider is off during editor mode so this item can't take touches then.
            boxCollider.enabled = editorMode ? false : true;
        }

        if (!editorMode)
        {
            gameObject.SetActive(true);
        }
    }

    private void EditorMoveCallback(int containerID)
    {
        // The item hides only when it is the same kind as the decoration being edited and sits in
        // the edited container; every other item is shown again.
        if (decorateConf.kind == MarketDecorationSetting.Instance.m_DecorateConf.kind && containerID == curContainerID)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Populate(MarketDecorateConf conf, int containerID)
    {
        // A null config is ignored, leaving the item unpopulated.
        if (conf != null)
        {
            this.decorateConf = conf;
            this.curContainerID = containerID;
            // All three container fields start equal, so no move is pending and a cancel returns
            // here.
            this.m_PrevContainerID = containerID;
            this.m_StartContainerID = containerID;
            updateMsg();
            initBoxCollider();
        }
    }

    private void updateMsg()
    {
        icon.spriteName = decorateConf.icon;

        // Wall and Guajian items get their scale from the container's direction: direction 1 uses
        // the plain vector, and any other value uses GetVector with true. Floor and Baijian always
        // use the plain vector.
        if (decorateConf.kind == (int)DecorateType.Wall || decorateConf.kind == (int)DecorateType.Guajian)
        {
            if (MarketDecorationSetting.Instance.GetDirByContainerID(this.curContainerID,
                (DecorateType)decorateConf.kind) == 1)
            {
                icon.transform.localScale = MarketDecorationSetting.Instance.GetVector(decorateConf.localScale);
            }
            else
            {
                icon.transform.localScale = MarketDecorationSetting.Instance.GetVector(decorateConf.localScale, true);
            }

        }
        else if (decorateConf.kind == (int)DecorateType.Floor || decorateConf.kind == (int)DecorateType.Baijian)
        {
            icon.transform.localScale = MarketDecorationSetting.Instance.GetVector(decorateConf.localScale);
        }

        // This also resets the local position from config, so after a move reparents the item it
        // ends at the configured offset, not at zero.
        transform.localPosition = MarketDecorationSetting.Instance.GetVector(decorateConf.localPosition);
    }

    private bool isMoveBg = false;

    private void OnDrag(Vector2 delta)
    {
        // Any drag marks the press as a background move, which stops Update from counting it as a
        // long press.
        isMoveBg = true;
        if (PlacementMode)
        {
            if (decorateConf.kind == (int)DecorateType.Floor)
            {
                Move(MarketDecorationSetting.Instance.arrFloorContainer);
            }
            else if (decorateConf.kind == (int)DecorateType.Wall)
            {
                Move(MarketDecorationSetting.Instance.arrWallContainer);
            }
            else if (decorateConf.kind == (int)DecorateType.Guajian)
            {
                Move(MarketDecorationSetting.Instance.arrGuaContainer);
            }
            else if (decorateConf.kind == (int)DecorateType.Baijian)
            {
                Move(MarketDecorationSetting.Instance.arrBaiContainer);
            }
        }
    }

    /// <summary>
    /// Finds the container nearest the touch point and moves the item into it. Only hits on
    /// colliders named Floor, Wall, Guajian or BaiJian (Clone) count.
    /// </summary>
    private void Move(GameObject[] arrContainers)
    {
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
        // Only colliders on the "UI" layer are hit, along the ray through the current touch
        // position.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer("UI"));

        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.name.Equals("Floor(Clone)") ||
                hit.collider.name.Equals("Wall(Clone)") ||
                hit.collider.name.Equals("Guajian(Clone)") ||
                hit.collider.name.Equals("BaiJian(Clone)")
               )
            {
                List<float> arrDis = new List<float>();
                // The hit point and every container position are taken into this item's local
                // space before distances are measured.
                Vector3 point = transform.worldToLocalMatrix.MultiplyPoint(hit.point);

                for (int i = 0; i < arrContainers.Length; i++)
                {
                    Vector3 v3 = transform.worldToLocalMatrix.MultiplyPoint(arrContainers[i].transform.position);
                    float dis = Vector3.Distance(point, v3);
                    arrDis.Add(dis);
                }

                // The value is used as an index into arrContainers, so arrDis must keep the same
                // order as the array.
                curContainerID = MarketDecorationSetting.Instance.GetListMinValue(arrDis);

                if (curContainerID != m_PrevContainerID)
                {
                    transform.parent = arrContainers[curContainerID].transform;
                    transform.localPosition = Vector3.zero;
                    this.m_PrevContainerID = curContainerID;
                    // The placement confirm button is active only when this item is the only child
                    // of its new container; a container that already holds a decoration shows the
                    // inactive button.
                    m_CurPlacement.UpdateMsg(transform.parent.childCount == 1);
                    updateMsg();
                }
            }
        }
    }

    private bool isPress = false;

    private void OnPress(bool press)
    {
        this.isPress = press;

        // Releasing the press clears the drag flag so the next press can count toward a long
        // press.
        if (!press)
        {
            isMoveBg = false;
        }
    }

    private float _timer = 0f;
    /// <summary>
    /// At 60 fps, about 48 frames of holding (0.8 / 0.0167) enter placement mode.
    /// </summary>
    private float HoldSeconds = 0.8f;
    private bool PlacementMode = false;

    private void Update()
    {
        // No timing happens while already in placement mode or while the press is a drag.
        if (PlacementMode)
            return;
        if (isMoveBg)
            return;

        if (isPress)
        {
            _timer += Time.deltaTime;

            if (_timer >= HoldSeconds)
            {
                // The timer is reset and the flag set first, so one hold creates exactly one
                // placement panel.
                _timer = 0;
                PlacementMode = true;

                GameObject go = NGUITools.AddChild(placementContainer, placementPrefab);
                m_CurPlacement = go.GetComponent<DecoratePlacement>();

                if (m_CurPlacement != null)
                {
                    this.m_CurPlacement.SetUp(this, OnCheck, OnCancel, OnBackStorage);
                }

                // Raising the event tells other items to cancel their own placements.
                MarketNotifications.RaiseEnterPlacement(true, this);
                SetBoxColliderSize(true);

                // Drags stop going to the decoration setting object, so they move this item
                // instead of the background.
                uiForwardEvents.target = null;
            }
        }
        else
        {
            // Releasing before 0.8 s discards the held time.
            _timer = 0;
        }
    }

    /// <summary>
    /// Commits the move by clearing the saved data at the start container and saving this config's
    /// id at the current one. It then makes the current container the new start. DecoratePlacement
    /// destroys its own panel after this call.
    /// </summary>
    private void OnCheck()
    {
        SetBoxColliderSize(false);

        MarketDecorationSetting.Instance.ClearDecorateData((DecorateType)decorateConf.kind, m_StartContainerID);

        MarketDecorationSetting.Instance.SaveDecorateData((DecorateType)decorateConf.kind, curContainerID,
            GetComponent<DecorateItem>().decorateConf.id);

        m_StartContainerID = curContainerID;
        m_PrevContainerID = curContainerID;
        PlacementMode = false;

        uiForwardEvents.target = MarketDecorationSetting.Instance.gameObject;
    }

    /// <summary>
    /// Puts the item back in its start container under the matching container array for its kind
    /// and resets its position from config. The placement panel is destroyed here because cancel
    /// doesn't destroy it on its own side.
    /// </summary>
    private void OnCancel()
    {
        SetBoxColliderSize(false);

        m_PrevContainerID = m_StartContainerID;
        curContainerID = m_StartContainerID;
        PlacementMode = false;

        uiForwardEvents.target = MarketDecorationSetting.Instance.gameObject;

        UnityEngine.Object.DestroyImmediate(m_CurPlacement.gameObject);

        switch ((DecorateType)decorateConf.kind)
        {
            case DecorateType.Floor:
                transform.parent = MarketDecorationSetting.Instance.arrFloorContainer[m_StartContainerID].transform;
                break;
            case DecorateType.Wall:
                transform.parent = MarketDecorationSetting.Instance.arrWallContainer[m_StartContainerID].transform;
                break;
            case DecorateType.Guajian:
                transform.parent = MarketDecorationSetting.Instance.arrGuaContainer[m_StartContainerID].transform;
                break;
            case DecorateType.Baijian:
                transform.parent = MarketDecorationSetting.Instance.arrBaiContainer[m_StartContainerID].transform;
                break;
        }

        transform.localPosition = MarketDecorationSetting.Instance.GetVector(decorateConf.localPosition);
    }

    private void OnBackStorage()
    {
        // The config and the container it was saved in go to SuperMarketMgr, and then this object
        // is destroyed at once.
        SuperMarketMgr.Instance.DecorateBackStorage(decorateConf, m_StartContainerID);
        UnityEngine.Object.DestroyImmediate(this.gameObject);
    }

    /// <summary>
    /// Must run after updateMsg, because non-Guajian sizes are copied from the icon's scale.
    /// </summary>
    private void initBoxCollider()
    {
        if (boxCollider == null)
        {
            boxCollider = gameObject.GetComponent<BoxCollider>();
        }

        // In visit mode the collider is disabled and the saved size stays zero.
        if (MarketHud.isVisitMode)
        {
            boxCollider.enabled = false;
        }
        else
        {
            if (decorateConf.kind == (int)DecorateType.Guajian)
            {
                // Guajian items always get a fixed 50 by 80 collider.
                boxCollider.size = new Vector3(50, 80, 0);
            }
            else
            {
                boxCollider.size = icon.transform.localScale;
            }

            // The normal size is stored so SetBoxColliderSize can restore it after placement mode.
            boxColliderSize_old = boxCollider.size;
        }
    }

    private Vector3 boxColliderSize_old = Vector3.zero;
    /// <summary>
    /// During placement the collider grows to 400 by 400 and moves to z -10, so drags that leave
    /// the icon still reach this item.
    /// </summary>
    private Vector3 boxColliderSize_new = new Vector3(400, 400, 1);
    private Vector3 boxColliderCenter_old = Vector3.zero;
    private Vector3 boxColliderCenter_new = new Vector3(0, 0, -10);

    private void SetBoxColliderSize(bool placement)
    {
        if (placement)
        {
            boxCollider.size = boxColliderSize_new;
            boxCollider.center = boxColliderCenter_new;
        }
        else
        {
            boxCollider.size = boxColliderSize_old;
            boxCollider.center = boxColliderCenter_old;
        }
    }
}
