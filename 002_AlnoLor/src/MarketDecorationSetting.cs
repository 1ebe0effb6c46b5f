/*
 * Places decoration prefabs into per-kind slot containers of the market scene (kinds 0 to 3 use
 * the floor, wall, gua and bai container arrays) and records each placement in SuperMarketMgr's
 * load-data list. At Start it rebuilds the saved placements and, outside visit mode, subscribes to
 * MarketNotifications. A selection event stores the chosen config, picks a starting container and
 * spawns an editor tool there; taps on the background move that tool to the nearest container, and
 * the tool's apply-one, apply-all and cancel callbacks call back into this class. Placing takes an
 * owned copy or buys one unless onlyDecorateInBox forbids buying, returns any replaced item to
 * stock, then advances to the next container. m_DecorateConf, curDecorateContainerID,
 * m_prevDecorateContainerID and m_EditorObj are shared by all these steps, so a selection must set
 * m_DecorateConf before the others run.
 */
using SvGame;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

//装饰
public class MarketDecorationSetting : MonoBehaviour {
    #region single instance

    /// <summary>
    /// Assigned only in Awake when not in visit mode, so while visiting another player's market
    /// this instance does not register itself here.
    /// </summary>
    public static MarketDecorationSetting Instance = null;
    #endregion

    #region public
    /// <summary>
    /// 装饰物是否可以操作
    /// </summary>
    public bool useDecorate = true;
    /// <summary>
    /// Config of the decoration currently being placed; it stays null until a selection callback
    /// runs, and OnClick and EditorModeCallback return early while it is null.
    /// </summary>
    [HideInInspector]
    public MarketDecorateConf m_DecorateConf;
    /// <summary>
    /// Shelf skin chosen by the shelf selection callback; SwitchShelfSkin reads its id and cost, so
    /// that callback must have run first.
    /// </summary>
    public MarketShelveDecorateConf m_tShelveDecorateConf;
    /// <summary>
    /// Static flag: while true, placement only uses copies already owned and never spends currency;
    /// EditorModeCallback resets it to false when editor mode is switched off.
    /// </summary>
    public static bool onlyDecorateInBox;
    /// <summary>
    /// The spawned editor tool instance; FingerSet creates a new one through DecorateEditor only
    /// while this is null, otherwise it just moves it.
    /// </summary>
    GameObject m_EditorObj;
    [HideInInspector]
    public int curDecorateContainerID = 0;
    /// <summary>
    /// Container the editor tool was last moved to; FingerSet compares against it so a tap on the
    /// same container does not reposition the tool or raise EditorMove again.
    /// </summary>
    int m_prevDecorateContainerID;

    /// <summary>
    /// Set to true when a shelf skin is selected.
    /// </summary>
    public BindableProperty<bool> isEditor = new BindableProperty<bool>() { Value = false };

    #endregion

    #region private

    private static Action actionDelegateOne;
    private static Action actionDelegateAll;
    #endregion
    #region floor
    /// <summary>
    /// Array position is the container ID: saved records and the level config's ID lists index
    /// straight into these arrays, so their order must match the config.
    /// </summary>
    public GameObject[] arrFloorContainer;
    public GameObject floorPrefab;
    public MarketDecorateEditorTools FloorEditorTools;
    public GameObject EditorFloorContainer;
    #endregion
    #region wall
    public GameObject[] arrWallContainer;
    public GameObject wallPrefab;
    public MarketDecorateEditorTools WallEditorTools;
    public GameObject EditorWallContainer;
    #endregion

    #region gua
    public GameObject[] arrGuaContainer;
    public GameObject guaJianPrefab;
    public MarketDecorateEditorTools GuaEditorTools;
    public GameObject EditorGuaContainer;
    #endregion

    #region bai
    public GameObject[] arrBaiContainer;
    public GameObject baiJianPrefab;
    public MarketDecorateEditorTools BaiEditorTools;
    public GameObject EditorBaiContainer;
    #endregion

    /// <summary>
    /// One marker from ablePlacePrefab is spawned per bai container at startup; the parent is shown
    /// only while a kind-3 item is being edited or placed.
    /// </summary>
    public GameObject ablePlacePrefab;
    public GameObject ablePlaceContainer;

    /// <summary>
    /// In visit mode Instance is left untouched, and Start and OnDestroy skip the notification
    /// hooks under the same condition.
    /// </summary>
    void Awake()
    {
        if(!MarketHud.isVisitMode)
        {
            Instance = this;
        }
    }

    void Start()
    {
        if (useDecorate)
        {
            // Markers are built before restoring, and both steps run only when useDecorate is
            // true, so with it off the scene keeps whatever children the containers already have.
            initPlacementArea();
            // Every DecorateType value is passed to RestoreDecorations, which keeps only the
            // records whose ContainerId divided by 1000 equals that value plus one.
            DecorateType[] all_kinds = (DecorateType[])Enum.GetValues(typeof(DecorateType));
            foreach(DecorateType dtype in all_kinds)
                RestoreDecorations(dtype);
        }

        if(!MarketHud.isVisitMode) {
            // The two MarketDecorateSelectCallback overloads are told apart by C# overload
            // resolution against each event's delegate type, so the same name serves both the
            // decoration and the shelf selection events.
            MarketNotifications.MarketDecorateSelect += MarketDecorateSelectCallback;
            MarketNotifications.DecorateEditorMode += EditorModeCallback;
            MarketNotifications.EnterPlacement += EnterPlaceCallback;
            MarketNotifications.MarketShelfDecorateSelect += MarketDecorateSelectCallback;
        }
    }

    /// <summary>
    /// Shelf-skin selection: stores the skin, raises the editor flag and adds the EditExit prefab
    /// as a child of the UI manager's root object.
    /// </summary>
    void MarketDecorateSelectCallback(MarketShelveDecorateConf conf)
    {
        m_tShelveDecorateConf = conf;
        isEditor.Value = true;
        GameObject prefab = Resources.Load<GameObject>("prefab_res/Resources/supermarket/EditExit");
        NGUITools.AddChild(SVUIManager.Instance.gameObject, prefab);
    }

    /// <summary>
    /// Applies the skin with the given id to a shelf by setting sprite names on named children;
    /// kind decides which children exist and how many entries of conf.components are read (3 for
    /// kinds 1, 3 and 4, 2 for kinds 2 and 5). An unknown id returns without change, and any other
    /// kind changes nothing.
    /// </summary>
    public void MarketDecorateShelfChange(Transform shelf, int kind,int id)
    {
        Dictionary<int, MarketShelveDecorateConf> shelveDics = MarketConfManager.instance.marketshelveDecorateDic;
        if (!shelveDics.ContainsKey(id)) return;
        MarketShelveDecorateConf conf = shelveDics[id];
        switch(kind)
        {
            // Example: kind 1 maps components[0], [1] and [2] to Guizi, bingxiangjia and Boli in
            // that order, so the config array order must follow the child order used here.
            case 1:
                shelf.Find("Guizi").GetComponent<UISprite>().spriteName = conf.components[0];
                shelf.Find("bingxiangjia").GetComponent<UISprite>().spriteName = conf.components[1];
                shelf.Find("Boli").GetComponent<UISprite>().spriteName = conf.components[2];
                break;
            case 2:
                shelf.Find("Guizi").GetComponent<UISprite>().spriteName = conf.components[0];
                shelf.Find("Boli").GetComponent<UISprite>().spriteName = conf.components[1];
                break;
            case 3:
                shelf.Find("Huojia").GetComponent<UISprite>().spriteName = conf.components[0];
                shelf.Find("Boli").GetComponent<UISprite>().spriteName = conf.components[1];
                shelf.Find("geban").GetComponent<UISprite>().spriteName = conf.components[2];
                break;
            case 4:
                shelf.Find("Huojia").GetComponent<UISprite>().spriteName = conf.components[0];
                shelf.Find("Boli").GetComponent<UISprite>().spriteName = conf.components[1];
                shelf.Find("geban").GetComponent<UISprite>().spriteName = conf.components[2];
                break;
            case 5:
                shelf.Find("Shuiguo").GetComponent<UISprite>().spriteName = conf.components[0];
                shelf.Find("ShuiguoBg").GetComponent<UISprite>().spriteName = conf.components[1];
                break;
        }    
    }

    /// <summary>
    /// Unsubscribes under the same visit-mode test that Start used to subscribe.
    /// </summary>
    void OnDestroy()
    {
        if(!MarketHud.isVisitMode) {
            MarketNotifications.MarketDecorateSelect -= MarketDecorateSelectCallback;
            MarketNotifications.DecorateEditorMode -= EditorModeCallback;
            MarketNotifications.EnterPlacement -= EnterPlaceCallback;
            MarketNotifications.MarketShelfDecorateSelect -= MarketDecorateSelectCallback;
        }
    }

    /// <summary>
    /// Decoration selection: stores the config first, because GetNextContainerID reads
    /// m_DecorateConf.kind, then chooses the starting container and opens the editor with the
    /// apply-all, apply-one and cancel callbacks.
    /// </summary>
    void MarketDecorateSelectCallback(MarketDecorateConf conf)
    {
        m_DecorateConf = conf;
        // Container IDs allowed at the current market level for this kind; the search starts from
        // the first of them.
        List<int> ConIdArry = MarketConfManager.instance.GetContainerIdByMarketLevel((int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel, m_DecorateConf.kind);
        switch (conf.kind)
        {
            case 0:
                // Example: if the level list is [3,4,5], container 3 already holds this decoration
                // and 4 is empty, the result is 4; when the search returns -1 (nothing left to
                // change) container 0 is used instead.
                curDecorateContainerID = GetNextContainerID(ConIdArry[0], arrFloorContainer) >= 0 ? GetNextContainerID(ConIdArry[0],arrFloorContainer) : 0;
                break;
           case 1:
                curDecorateContainerID =  GetNextContainerID(ConIdArry[0], arrWallContainer)>= 0 ? GetNextContainerID(ConIdArry[0], arrWallContainer) : 0;
                break;
            case 2:
                curDecorateContainerID = GetNextContainerID(ConIdArry[0], arrGuaContainer) >= 0 ? GetNextContainerID(ConIdArry[0], arrGuaContainer) : 0;
                break;
            case 3:
                curDecorateContainerID = GetNextContainerID(ConIdArry[0], arrBaiContainer) >= 0 ? GetNextContainerID(ConIdArry[0], arrBaiContainer) : 0;
                break;
        }
        // The cancel callback only switches editor mode off through the notification; the tool is
        // expected to close itself.
        DecorateEditor(conf, setDecorationAll, setDecorationOne, () =>
        {
            MarketNotifications.RaiseDecorateEditorMode(false, false);
        });
    }

    /// <summary>
    /// Spawns the editor tool for conf.kind under that kind's editor parent, places it in front of
    /// the current container, announces the move and hands the tool the config, container and
    /// callbacks before panning the camera to it.
    /// </summary>
    public void DecorateEditor(MarketDecorateConf conf = null, Action setAllAction = null, Action setOneAction = null, Action cancelAction = null)
    {
        switch (conf.kind)
        {
            case 0:
                m_EditorObj = NGUITools.AddChild(EditorFloorContainer, FloorEditorTools.gameObject);
                // Subtracting (0,0,400) puts the tool at the container's local x and y with z
                // lowered by 400, e.g. a container at (120,-40,0) gives (120,-40,-400).
                m_EditorObj.transform.localPosition = arrFloorContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
                m_EditorObj.name = "EditorTools_Floor";
                break;
            case 1:
                m_EditorObj = NGUITools.AddChild(EditorWallContainer, WallEditorTools.gameObject);
                m_EditorObj.transform.localPosition = arrWallContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
                m_EditorObj.name = "EditorTools_Wall";
                break;
           case 2:
                m_EditorObj = NGUITools.AddChild(EditorGuaContainer, GuaEditorTools.gameObject);
                m_EditorObj.transform.localPosition = arrGuaContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
                m_EditorObj.name = "EditorTools_Gua";
                break;
            case 3:
                m_EditorObj = NGUITools.AddChild(EditorBaiContainer, BaiEditorTools.gameObject);
                m_EditorObj.transform.localPosition = arrBaiContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
                m_EditorObj.name = "EditorTools_Bai";
                break;
        }

        // Recording the container as previous right after announcing it keeps FingerSet from
        // re-announcing the same container on the next tap.
        MarketNotifications.RaiseEditorMove(curDecorateContainerID);
        m_prevDecorateContainerID = curDecorateContainerID;

        MarketDecorateEditorTools deoEditor = m_EditorObj.GetComponent<MarketDecorateEditorTools>();
        if(deoEditor != null)
        {
            deoEditor.SetUp(conf, curDecorateContainerID, setAllAction, setOneAction, cancelAction);
        }
        CameraFollow(m_EditorObj);
    }

    /// <summary>
    /// Tap handler for this object's collider: works only when a decoration is selected and the
    /// market is in Decorate mode, then finds where the touch ray crosses the background.
    /// </summary>
    void OnClick()
    {
        if (m_DecorateConf == null)
            return;

        if (SuperMarket.Instance.curDecorateMode != DecorateMode.Decorate)
            return;
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
        // Casts through everything on the UI layer and looks for the collider named Bg; the first
        // Bg hit decides the tap and the break ends the loop.
        RaycastHit[] hitInfos = Physics.RaycastAll(ray, float.PositiveInfinity, 1 << LayerMask.NameToLayer("UI"));
        foreach (RaycastHit hit in hitInfos)
        {
            if (hit.collider.name.Equals("Bg"))
            {
                List<float> listDistances = new List<float>();
                // The hit point is brought into this object's local space so it can be compared
                // with container positions that FingerSet converts the same way.
                Vector3 localPos = transform.worldToLocalMatrix.MultiplyPoint (hit.point); 
                    if (m_DecorateConf.kind == 0)
                    {
                        FingerSet(arrFloorContainer, floorPrefab,localPos,listDistances);
                        break;
                    }
                    else if (m_DecorateConf.kind == 1)
                    {
                        FingerSet(arrWallContainer, wallPrefab, localPos, listDistances);
                        break;
                    }
                else  if (m_DecorateConf.kind == 2)
                {
                    FingerSet(arrGuaContainer, guaJianPrefab, localPos, listDistances);
                    break;
                }
                else  if (m_DecorateConf.kind == 3)
                {
                    FingerSet(arrBaiContainer, baiJianPrefab, localPos, listDistances);
                    break;
                }
            }
        
        }

    }
    /// <summary>
    /// Measures the distance from the tapped local point to every container of the array, takes the
    /// nearest one as the current container, and either opens the editor there (first tap) or moves
    /// the existing tool when the nearest container changed.
    /// </summary>
    void FingerSet(GameObject[] arrContainer,GameObject prefab,Vector3 localpos,List<float> lstDis=null)
    {
                for (int i = 0; i < arrContainer.Length; i++)
                {
                    // Each container's world position is converted with this object's matrix so
                    // both points share one space regardless of how the containers are nested.
                    Vector3 v = transform.worldToLocalMatrix.MultiplyPoint(arrContainer[i].transform.position);
                    float d = Vector3.Distance(localpos, v);
                    lstDis.Add(d);
                }
                // Example: distances [120, 35, 80] give index 1; with equal minima the first one
                // wins because IndexOf returns the first match.
                curDecorateContainerID = GetListMinValue(lstDis);
                if (m_EditorObj == null)
                {
                    DecorateEditor(m_DecorateConf, setDecorationAll, setDecorationOne, () =>
                {
                    MarketNotifications.RaiseDecorateEditorMode(false, false);
                });
                }
                else
                {
                    if (curDecorateContainerID != m_prevDecorateContainerID)
                    {
                        m_EditorObj.transform.localPosition = arrContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
                        m_EditorObj.GetComponent<MarketDecorateEditorTools>().UpdateMsg();
                        m_prevDecorateContainerID = curDecorateContainerID;
                        MarketNotifications.RaiseEditorMove(curDecorateContainerID);
                        // Camera pan uses the 0.5 second default and does not lock onto the tool.
                        CameraFollow(m_EditorObj, 0.5f, false);
                    }
                }
    }
   
    //切换货架
    public bool SwitchShelfSkin(MarketShelf shelf) {
        int kind = shelf.shelfOffer.type;
        Dictionary<int, MarketShelveDecorateConf> shelveDics = MarketConfManager.instance.marketshelveDecorateDic;
        MarketShelveNumData num = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(m_tShelveDecorateConf.id);
        bool flag=false;
         // SubNum decides whether an owned copy was used; only when it returns false is currency
         // considered.
         flag= num.SubNum();
         if (!flag && !onlyDecorateInBox)
        {
            string key = m_tShelveDecorateConf.cost.key;
            int consume = m_tShelveDecorateConf.cost.amount;
            if (InventoryHelper.Currency.GetCount(key) >= consume)
            {
                InventoryHelper.Currency.Remove(key, consume);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.CountForDecorate(key, consume);
                flag = true;
            }
            else
            {
                // Not enough currency: asks for more of the cost's currency key and leaves flag
                // false, so nothing else changes.
                SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", m_tShelveDecorateConf.cost.amount, null, false, m_tShelveDecorateConf.cost.key);
            }
        }
        // When the shelf type has no entry in the skin dictionary, the new skin is still paid for
        // and true is returned, but no count goes back to the box and no change event is raised.
        if (flag && shelveDics.ContainsKey(kind))
        {
            MarketShelveNumData cur_num = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(kind);
            cur_num.AddNum();
            MarketNotifications.RaiseMarketShelfDecorateInBox(shelveDics[kind]);
            MarketNotifications.RaiseMarketShelfDecorateChange(m_tShelveDecorateConf);
        }
        return flag;
    }
    /// <summary>
    /// Apply-one callback: uses an owned copy when the stock count is above zero, otherwise closes
    /// the editor in box-only mode, or buys one copy if the currency covers the cost.
    /// </summary>
    void setDecorationOne()
    {
        //获取物品数量
        if (DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(m_DecorateConf.id) > 0)
        {
            // DecorateAccount counts one more placement of this config in both the owned and the
            // bought path.
            m_DecorateConf.DecorateAccount++;
            DecorationOne();
        }
        else
        {
            //buy one
            if(onlyDecorateInBox)
            {
                MarketNotifications.RaiseDecorateEditorMode(false,false);
                MarketDecorateEditorTools.instance.Close();
                CameraFollow(gameObject);
                return;
            }
            if (InventoryHelper.Currency.GetCount(m_DecorateConf.cost.key) >= m_DecorateConf.cost.amount)
            {
                // The purchase is added to stock before DecorationOne runs, and DecorationOne
                // removes one copy again, so a bought copy goes straight from the box to the
                // container.
                InventoryHelper.Currency.Remove(m_DecorateConf.cost.key, m_DecorateConf.cost.amount, "BuyFloor");
                int cost_diamond = 0;
                int cost_coin = 0;
                // Only the currency keys "key" and "coin" are split out for the analytics log; any
                // other key is logged with zero for both amounts.
                if (m_DecorateConf.cost.key == "key")
                {
                    cost_diamond = m_DecorateConf.cost.amount;
                }
                else if(m_DecorateConf.cost.key == "coin")
                {
                    cost_coin = m_DecorateConf.cost.amount;
                }
                // Logged item id is 10000 plus the decoration id, with quantity 1.
                LogAnalyticsManager.instance.SendBuyDecorationLog(10000 + m_DecorateConf.id, 1, cost_diamond, cost_coin);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.CountForDecorate(m_DecorateConf.cost.key, m_DecorateConf.cost.amount);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(m_DecorateConf.id, 1);
                MarketNotifications.RaiseMarketDecorateInBox(m_DecorateConf);
                DecorationOne();
                m_DecorateConf.DecorateAccount++;
                EpicGiftManager.instance.RecordTask(GameStat.StatTypes.NewDecorationPurchaseTimes, 0);
                // After a purchase the user blob is saved and user info is sent; the owned-copy
                // path does neither.
                SVGameManager.Instance.SaveUserBlob();
                SocialNet.SendUserInfo();
            }
            else
            {
                SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", m_DecorateConf.cost.amount, null, false, m_DecorateConf.cost.key);
            }
        }
    }

    /// <summary>
    /// Picks the container array and prefab for the selected kind; kinds outside 0 to 3 do nothing.
    /// </summary>
    void DecorationOne()
    {
        if (m_DecorateConf.kind == 0)
        {
            DecorationOne(arrFloorContainer, floorPrefab);
        }
        else if(m_DecorateConf.kind == 1)
        {
            DecorationOne(arrWallContainer, wallPrefab);
        }
        else if(m_DecorateConf.kind == 2)
        {
            DecorationOne(arrGuaContainer, guaJianPrefab);
        }
        else if(m_DecorateConf.kind == 3)
        {
            DecorationOne(arrBaiContainer, baiJianPrefab);
        }
        
    }

    /// <summary>
    /// Replaces the decoration in the current container: existing children go back into stock with
    /// an in-box event, one copy of the selected decoration leaves stock, the prefab is spawned and
    /// populated, and the placement is saved. The editor then moves to the next target container,
    /// or closes and pans back to this object when none remains.
    /// </summary>
    void DecorationOne(GameObject[] arrContainer, GameObject prefab)
    {
        //清除原有装饰
        if (arrContainer[curDecorateContainerID].transform.childCount !=0)
        {
            for (int i = 0; i < arrContainer[curDecorateContainerID].transform.childCount; i++)
            {
                GameObject obj = arrContainer[curDecorateContainerID].transform.GetChild(i).gameObject;
                DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(obj.GetComponent<DecorateItem>().decorateConf.id, 1);
                MarketNotifications.RaiseMarketDecorateInBox(obj.GetComponent<DecorateItem>().decorateConf);
                DestroyImmediate(obj);
            }
        }
        // Stock is reduced here, after old items were returned, so the stock count of a decoration
        // replaced by itself ends unchanged.
        DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(m_DecorateConf.id, 1);

        GameObject go = NGUITools.AddChild(arrContainer[curDecorateContainerID], prefab);
        DecorateItem decItem = go.GetComponent<DecorateItem>();
        if (decItem != null)
        {
            decItem.Populate(m_DecorateConf, curDecorateContainerID);
        }
        SaveDecorateData((DecorateType)m_DecorateConf.kind, curDecorateContainerID, m_DecorateConf.id);

        // Searched after placing, so the just-filled container is no longer a candidate unless it
        // holds a different decoration.
        int nextID = GetNextContainerID(curDecorateContainerID, arrContainer);
        if (nextID >= 0)
        {
            curDecorateContainerID = nextID;
            m_prevDecorateContainerID = curDecorateContainerID;
            m_EditorObj.transform.localPosition = arrContainer[curDecorateContainerID].transform.localPosition - new Vector3(0, 0, 400);
            m_EditorObj.GetComponent<MarketDecorateEditorTools>().UpdateMsg();
            MarketNotifications.RaiseEditorMove(curDecorateContainerID);
			CameraFollow(m_EditorObj, 0.5f, false);
        }
        else
        {
            MarketNotifications.RaiseDecorateEditorMode(false, false);
            MarketDecorateEditorTools.instance.Close();
            CameraFollow(gameObject);
        }
    }
    /// <summary>
    /// Apply-all callback: dispatches on the selected kind to fill every container that does not
    /// already show this decoration.
    /// </summary>
    public void setDecorationAll()
    {
        if (m_DecorateConf.kind == 0)
        {
            DecorationAll(arrFloorContainer, floorPrefab);
        }
        else if (m_DecorateConf.kind == 1)
        {
            DecorationAll(arrWallContainer, wallPrefab);
        }
        else if (m_DecorateConf.kind == 2)
        {
            DecorationAll(arrGuaContainer, guaJianPrefab);
        }
        else if (m_DecorateConf.kind == 3)
        {
            DecorationAll(arrBaiContainer, baiJianPrefab);
        }
       

    }

    /// <summary>
    /// Targets are the containers that are empty or hold a different decoration. If stock covers
    /// all of them, each is filled from stock. Otherwise box-only mode places just the owned copies
    /// starting at the current container, and normal mode offers to buy the shortfall through a
    /// confirmation dialog.
    /// </summary>
    void DecorationAll(GameObject[] arrContainers, GameObject prefab)
    {
        List<int> lstContainerID = GetContainer(m_DecorateConf.id, arrContainers);
        int curSum = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetDecorateCount(m_DecorateConf.id);
        if (curSum >= lstContainerID.Count)
        {
            // Example: 4 targets and 5 owned copies fill all 4 and leave 1 in stock.
            m_DecorateConf.DecorateAccount += lstContainerID.Count;
            for (int i = 0; i < lstContainerID.Count; i++)
            {
                if (arrContainers[lstContainerID[i]].transform.childCount !=0)
                {
                    // Only the first child of a container is returned to stock and destroyed
                    // before the new prefab is added.
                    GameObject obj = arrContainers[lstContainerID[i]].transform.GetChild(0).gameObject;
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(obj.GetComponent<DecorateItem>().decorateConf.id, 1);
                    MarketNotifications.RaiseMarketDecorateInBox(obj.GetComponent<DecorateItem>().decorateConf);
                    DestroyImmediate(obj);
                }
                GameObject go = NGUITools.AddChild(arrContainers[lstContainerID[i]], prefab);
                go.GetComponent<DecorateItem>().Populate(m_DecorateConf, lstContainerID[i]);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(m_DecorateConf.id, 1);

                SaveDecorateData((DecorateType)m_DecorateConf.kind, lstContainerID[i], m_DecorateConf.id); 
            }
            MarketNotifications.RaiseDecorateEditorMode(false, false);
            MarketDecorateEditorTools.instance.Close();
        }
        else
        {
            //不足
            if (onlyDecorateInBox)
            {
                // With no copies owned in box-only mode there is nothing to place, so the editor
                // is just closed.
                if (curSum <= 0)
                {
                    MarketNotifications.RaiseDecorateEditorMode(false, false);
                    MarketDecorateEditorTools.instance.Close();
                    return;
                }
                // Example: 5 targets and 2 owned copies place 2, the current container first and
                // then one more found by GetNextContainerID.
                m_DecorateConf.DecorateAccount += curSum;
                //clear_current
                if (arrContainers[curDecorateContainerID].transform.childCount != 0)
                {
                    GameObject obj = arrContainers[curDecorateContainerID].transform.GetChild(0).gameObject;
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(obj.GetComponent<DecorateItem>().decorateConf.id, 1);
                    MarketNotifications.RaiseMarketDecorateInBox(obj.GetComponent<DecorateItem>().decorateConf);
                    DestroyImmediate(obj);
                }
                GameObject go1 = NGUITools.AddChild(arrContainers[curDecorateContainerID], prefab);
                go1.GetComponent<DecorateItem>().Populate(m_DecorateConf, curDecorateContainerID);
                DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(m_DecorateConf.id, 1);

                SaveDecorateData((DecorateType)m_DecorateConf.kind, curDecorateContainerID, m_DecorateConf.id);
                //clear next
                for (int i = 1; i < curSum; i++)
                {
                    // Each step searches from the container just filled, which now holds this
                    // decoration, so the search moves on to another empty or differently decorated
                    // one.
                    int nextID = GetNextContainerID(curDecorateContainerID, arrContainers);
                    curDecorateContainerID = nextID;
                    if (arrContainers[curDecorateContainerID].transform.childCount != 0)
                    {
                        GameObject obj = arrContainers[curDecorateContainerID].transform.GetChild(0).gameObject;
                        DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(obj.GetComponent<DecorateItem>().decorateConf.id, 1);
                        MarketNotifications.RaiseMarketDecorateInBox(obj.GetComponent<DecorateItem>().decorateConf);
                        DestroyImmediate(obj);
                    }
                    GameObject go2 = NGUITools.AddChild(arrContainers[curDecorateContainerID], prefab);
                    go2.GetComponent<DecorateItem>().Populate(m_DecorateConf, curDecorateContainerID);
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(m_DecorateConf.id, 1);
                    SaveDecorateData((DecorateType)m_DecorateConf.kind, curDecorateContainerID, m_DecorateConf.id);
                }
                MarketNotifications.RaiseDecorateEditorMode(false, false);
                MarketDecorateEditorTools.instance.Close();
                return;
            }

            // Number of copies to buy; the currency check covers need times the unit cost, e.g. 6
            // targets, 2 owned and a cost of 50 give need 4 and 200 currency.
            int need = lstContainerID.Count - curSum;
            if (InventoryHelper.Currency.GetCount(m_DecorateConf.cost.key) >= need* m_DecorateConf.cost.amount)
            {
                // Runs only if the player confirms the dialog; need, curSum and the target list
                // are captured now, while m_DecorateConf is read as a field when the lambda runs.
                Action deleg = () =>
                {
                    int cost_diamond = 0;
                    int cost_coin = 0;
                    if (m_DecorateConf.cost.key == "coin")
                    {
                        cost_coin = m_DecorateConf.cost.amount * need;
                    }
                    else if (m_DecorateConf.cost.key == "key")
                    {
                        cost_diamond = m_DecorateConf.cost.amount * need;
                    }
                    InventoryHelper.Currency.Remove(m_DecorateConf.cost.key, need * m_DecorateConf.cost.amount, "DecorationAll");
                    LogAnalyticsManager.instance.SendBuyDecorationLog(10000 + m_DecorateConf.id,need, cost_diamond, cost_coin);
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.CountForDecorate(m_DecorateConf.cost.key, need * m_DecorateConf.cost.amount);
                    // All owned copies are taken out of stock in one call, and the bought ones
                    // never enter stock, so every target is filled without per-item stock removal.
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.RemoveDecorate(m_DecorateConf.id, curSum);
                    m_DecorateConf.DecorateAccount += lstContainerID.Count;
                    for (int i = 0; i < lstContainerID.Count; i++)
                    {
                        if (arrContainers[lstContainerID[i]].transform.childCount != 0)
                        {
                            GameObject obj = arrContainers[lstContainerID[i]].transform.GetChild(0).gameObject;
                            DalsaVan.Singleton<SuperMarketMgr>.Instance.AddDecorate(obj.GetComponent<DecorateItem>().decorateConf.id, 1);
                            MarketNotifications.RaiseMarketDecorateInBox(obj.GetComponent<DecorateItem>().decorateConf);
                            DestroyImmediate(obj);
                        }
                        GameObject go = NGUITools.AddChild(arrContainers[lstContainerID[i]], prefab);
                        go.GetComponent<DecorateItem>().Populate(m_DecorateConf, lstContainerID[i]);
                        SaveDecorateData((DecorateType)m_DecorateConf.kind, lstContainerID[i],m_DecorateConf.id);
                    }
                    EpicGiftManager.instance.RecordTask(GameStat.StatTypes.NewDecorationPurchaseTimes, 0);
                    MarketNotifications.RaiseDecorateEditorMode(false, false);
                    MarketDecorateEditorTools.instance.Close();
                    SVGameManager.Instance.SaveUserBlob();
                    SocialNet.SendUserInfo();
                };

                // Nothing is charged or placed until the dialog invokes deleg.
                DecorationConfirmDialog.ShowDecorationConfirmDialog(need, m_DecorateConf, deleg);
            }
            else
            {
                SVEngineNotifications.RaiseNeedMorePremiumCurrency("", "", need * m_DecorateConf.cost.amount, null, false, m_DecorateConf.cost.key);
            }
        }
    }

    /// <summary>
    /// Removes every decoration object from all four container arrays and clears the manager's
    /// placement records and count data. Destroy is deferred to the end of the frame, so childCount
    /// stays constant while each inner loop runs and every child is visited.
    /// </summary>
    public void ClearAllDecoration()
    {
        for (int i = 0; i < arrFloorContainer.Length; i++)
        {
            for (int j = 0; j < arrFloorContainer[i].transform.childCount; j++)
            {
                Destroy(arrFloorContainer[i].transform.GetChild(j).gameObject);
            }
        }

        for (int i = 0; i < arrWallContainer.Length; i++)
        {
            for (int j = 0; j < arrWallContainer[i].transform.childCount; j++)
            {
                Destroy(arrWallContainer[i].transform.GetChild(j).gameObject);
            }
        }

        for (int i = 0; i < arrGuaContainer.Length; i++)
        {
            for (int j = 0; j < arrGuaContainer[i].transform.childCount; j++)
            {
                Destroy(arrGuaContainer[i].transform.GetChild(j).gameObject);
            }
        }

        for (int i = 0; i < arrBaiContainer.Length; i++)
        {
            for (int j = 0; j < arrBaiContainer[i].transform.childCount; j++)
            {
                Destroy(arrBaiContainer[i].transform.GetChild(j).gameObject);
            }
        }

        DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateLoadDatas.Clear();
        DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateNumDatas.Clear();
    }

    /// <summary>
    /// Stores or updates one placement record. The key packs the type and the container as (type +
    /// 1) * 1000 + container, e.g. type value 1 and container 7 give 2007; RestoreDecorations
    /// splits it again with / 1000 and % 1000, so container indices must stay below 1000.
    /// </summary>
    public void SaveDecorateData(DecorateType type, int containerId, int decorateId)
    {
        int ContainerId = ((int)type + 1)*1000 + containerId;
        List<MarketDeoLoadData> lstloadData = DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateLoadDatas;
        MarketDeoLoadData new_loadData = new MarketDeoLoadData(ContainerId, decorateId);
        if (lstloadData.Count == 0)
        {
            DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateLoadDatas.Add(new_loadData);
        }
        else
        {
            for (int i = 0; i < lstloadData.Count; i++)
            {
                // An existing record for the same key only has its decoration id replaced, so each
                // container keeps at most one record written through this method.
                if (lstloadData[i].ContainerId == new_loadData.ContainerId)
                {
                    lstloadData[i].DecorateId = new_loadData.DecorateId;
                    return;
                }
            }
            lstloadData.Add(new_loadData);
        }
    }

    /// <summary>
    /// Deletes the record for one container, using the same key packing as SaveDecorateData.
    /// </summary>
    public void ClearDecorateData(DecorateType type,int containerId)
    {
        int ContainerId = ((int)type+1)* 1000 + containerId;
        List<MarketDeoLoadData> lstloadData = DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateLoadDatas;
        if(lstloadData!=null && lstloadData.Count>0)
        {
            for(int i=0;i<lstloadData.Count;i++)
            {
                if(ContainerId == lstloadData[i].ContainerId)
                {
                    lstloadData.Remove(lstloadData[i]);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the saved placements of one type: in visit mode from the visited player's list,
    /// otherwise from the player's own list. For each matching record it clears the target
    /// container, spawns the kind's prefab and populates it with the config looked up by decoration
    /// id; stock counts are not touched.
    /// </summary>
    void RestoreDecorations(DecorateType type) 
    {
        GameObject[] arrcontainer = null;
        GameObject prefab = null;
        List<MarketDeoLoadData> lstloadData = null;

        if(MarketHud.isVisitMode)
        {
            lstloadData = DalsaVan.Singleton<SuperMarketMgr>.Instance.someoneDecorateLoadDatas;
        }
        else
        {
            lstloadData = DalsaVan.Singleton<SuperMarketMgr>.Instance.decorateLoadDatas;
        }
        if (lstloadData != null && lstloadData.Count > 0)
        {
            foreach (MarketDeoLoadData data in lstloadData)
            {
                // Example: ContainerId 3012 matches the type whose value is 2 and places into
                // container 12.
                if (data.ContainerId / 1000 == (int)type+1)
                {
                    int containerID = data.ContainerId % 1000;
                    switch(type)
                    {
                        case    DecorateType.Floor:
                            arrcontainer = arrFloorContainer;
                            prefab = floorPrefab;
                            break;
                        case DecorateType.Wall:
                            arrcontainer = arrWallContainer;
                            prefab = wallPrefab;
                            break;
                        case DecorateType.Guajian:
                            arrcontainer = arrGuaContainer;
                            prefab = guaJianPrefab;
                            break;
                        case DecorateType.Baijian:
                            arrcontainer = arrBaiContainer;
                            prefab = baiJianPrefab;
                            break;
                    }
                    if (arrcontainer[containerID].transform.childCount != 0)
                    {
                        for (int i = 0; i < arrcontainer[containerID].transform.childCount; i++)
                        {
                            // Destroy is deferred, so the old children stay until the end of the
                            // frame while the new one is added beside them.
                            Destroy(arrcontainer[containerID].transform.GetChild(i).gameObject);
                        }
                    }

                    GameObject go = NGUITools.AddChild(arrcontainer[containerID], prefab);
                    DecorateItem decItem = go.GetComponent<DecorateItem>();
                    MarketDecorateConf conf = MarketConfManager.instance.GetMarketDecoration(data.DecorateId);
                    if (decItem != null)
                    {
                        decItem.Populate(conf, containerID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when at least one container of the whole array has no child; it looks at every
    /// container, not just those of the current level.
    /// </summary>
    private bool containerEmpty(GameObject[] arrContainer)
    {
        bool flag = false;
        for (int i = 0; i < arrContainer.Length; i++)
        {
            if (arrContainer[i].transform.childCount == 0)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// Index of the smallest value, the first one on ties; an empty list makes Min throw
    /// InvalidOperationException.
    /// </summary>
    public int GetListMinValue(List<float> list)
    {
        return list.IndexOf(list.Min());
    }

    /// <summary>
    /// Collects the array indices that still need this decoration: empty containers and containers
    /// whose first child holds a different decoration id. All indices of the array are checked, not
    /// only those listed for the current level.
    /// </summary>
    public List<int> GetContainer(int decorateID,GameObject[] arrContainers)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < arrContainers.Length; i++)
        {
            if (arrContainers[i].transform.childCount == 0)
            {
                list.Add(i);
            }
            else
            {
                if (arrContainers[i].transform.GetChild(0).GetComponent<DecorateItem>().decorateConf.id != decorateID)
                {
                    list.Add(i);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Side of the market for a container: its position in the level's container list for that type
    /// is compared with MarketConst.rightWall, positions below it returning 1 and the rest -1. An
    /// id missing from the list gives IndexOf -1, which is compared like any other position.
    /// </summary>
    public int GetDirByContainerID(int id, DecorateType type)
    {
        // The level here comes from MarketHud.cur_level, while GetNextContainerID and the
        // selection callback read SuperMarketMgr's mMarketLevel.
        List<int> lstIDs = MarketConfManager.instance.GetContainerIdByMarketLevel((int)MarketHud.cur_level, (int)type);
        if (lstIDs.IndexOf(id) < MarketConst.rightWall)
        {
            //左
            return 1;
        }
        else {
            //右
            return -1;
        }
    }

    /// <summary>
    /// Pans the background towards target over second seconds through MarketSpringBg. When no
    /// spring instance exists yet, one is added to the object carrying MarketDragBg; if neither
    /// exists the call does nothing.
    /// </summary>
    public void CameraFollow(GameObject target,float second=0.5f,bool lockTarget = false)
    {
        //目标位置离摄像机的位置
        if(MarketSpringBg.instance==null)
        {
            MarketDragBg dragBg = GameObject.FindObjectOfType<MarketDragBg>();
            if (dragBg!=null)
            {
                dragBg.gameObject.AddComponent<MarketSpringBg>();
            }
        }
        if(MarketSpringBg.instance != null)
        {
            MarketSpringBg.instance.DoAction(target, second, lockTarget);
        }
    }

    /// <summary>
    /// Returns the container ID to edit next, or -1 when every listed container already holds this
    /// decoration. Searching the level's container list, empty containers come first, scanned from
    /// the current position to the end and then from the start, so the current container itself is
    /// returned if it is empty. Only when no container in the array is empty does it look, in the
    /// same order, for one holding a different decoration.
    /// </summary>
    public int GetNextContainerID(int curContainerID, GameObject[] arrContainers)
    {
        int level = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel;
        List<int> ContainerIdArry = MarketConfManager.instance.GetContainerIdByMarketLevel(level, m_DecorateConf.kind);
        int currentIndex = ContainerIdArry.IndexOf(curContainerID);
        // Example: level list [2,5,8], current 5, only container 2 empty: the first scan covers 5
        // and 8, the wrap-around scan returns 2.
        if (containerEmpty(arrContainers))
        {
            for (int i = currentIndex; i < ContainerIdArry.Count; i++)
            {
                GameObject container = arrContainers[ContainerIdArry[i]];
                if (container.transform.childCount.Equals(0))
                {
                    return ContainerIdArry[i];
                }
            }

            for (int i = 0; i < ContainerIdArry.Count; i++)
            {
                GameObject container = arrContainers[ContainerIdArry[i]];
                if (container.transform.childCount.Equals(0))
                {
                    return ContainerIdArry[i];
                }
            }

            return -1;
        }
        else
        {
            // This branch runs only when no container is empty, so reading GetChild(0) below
            // always finds a child.
            if (differentDecorate(arrContainers))
            {
                for (int i = currentIndex; i < ContainerIdArry.Count; i++)
                {
                    GameObject container = arrContainers[ContainerIdArry[i]];
                    GameObject go1 = container.transform.GetChild(0).gameObject;
                    DecorateItem decItem = go1.GetComponent<DecorateItem>();
                    MarketDecorateConf conf = decItem.decorateConf;
                    if (conf.id != m_DecorateConf.id)
                    {
                        return ContainerIdArry[i];
                    }
                }


                for (int i = 0; i < ContainerIdArry.Count; i++)
                {
                    GameObject container = arrContainers[ContainerIdArry[i]];
                    GameObject go1 = container.transform.GetChild(0).gameObject;
                    DecorateItem decItem = go1.GetComponent<DecorateItem>();
                    MarketDecorateConf conf = decItem.decorateConf;
                    if (conf.id != m_DecorateConf.id)
                    {
                        return ContainerIdArry[i];
                    }
                }
            }
            else
            {
                return -1;
            }

            return -1;
        }
    }

    /// <summary>
    /// True when any container in the array holds a decoration other than the selected one; it
    /// reads the first child of each container, so it is only called once containerEmpty has
    /// returned false.
    /// </summary>
    private bool differentDecorate(GameObject[] arrContainers)
    {
        for (int i = 0; i < arrContainers.Length; i++)
        {
            GameObject go = arrContainers[i].transform.GetChild(0).GetComponent<DecorateItem>().transform.gameObject;
            DecorateItem dec = go.GetComponent<DecorateItem>();
            if (dec.decorateConf.id != m_DecorateConf.id)
            {
                return true;
            }
        }
        return false;
    }

    #region 初始化可摆放的模型位置
    /// <summary>
    /// Parses an "x,y,z" string of whole numbers into a vector, negating x when mirror is set, e.g.
    /// "10,-5,0" mirrored gives (-10,-5,0). A string without exactly three parts yields
    /// Vector3.zero, and a part that is not an integer makes Convert.ToInt32 throw.
    /// </summary>
    public Vector3 GetVector(string strVector="0,0,0",bool mirror = false)
    {
        Vector3 vector = Vector3.zero;
        string[] strV = strVector.Split(',');
        if(strV !=null && strV.Length == 3)
        {
            int x = Convert.ToInt32(strV[0]);
            int y = Convert.ToInt32(strV[1]);
            int z = Convert.ToInt32(strV[2]);
            if(mirror)
            {
                vector = new Vector3(-x, y, z);
            }
            else
            {
                vector = new Vector3(x, y, z);
            }     
        }
        return vector;
    }

    /// <summary>
    /// Spawns one marker per bai container at the same local position under ablePlaceContainer,
    /// then hides the parent so markers appear only through the editor and placement callbacks.
    /// </summary>
    private void initPlacementArea()
    { 
        for(int i=0;i<arrBaiContainer.Length;i++)
        {
            GameObject go = NGUITools.AddChild(ablePlaceContainer, ablePlacePrefab);
            go.transform.localPosition = arrBaiContainer[i].transform.localPosition;
        }
        ablePlaceContainer.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Shows the bai markers while a kind-3 decoration is being edited. Leaving editor mode also
    /// clears onlyDecorateInBox, so later placements can buy again.
    /// </summary>
    private void EditorModeCallback(bool isEditor)
    {
        if (m_DecorateConf == null)
            return;

        if(m_DecorateConf.kind == 3)
        {
            ablePlaceContainer.SetActive(isEditor);
        }

        if(!isEditor && onlyDecorateInBox)
        {
            onlyDecorateInBox = false;
        }
    }

    /// <summary>
    /// Toggles the bai markers when a kind-3 item enters or leaves placement; items of other kinds
    /// leave them unchanged.
    /// </summary>
    private void EnterPlaceCallback(bool enter,DecorateItem item)
    {
        if(item.decorateConf.kind == 3)
        {
            ablePlaceContainer.SetActive(enter);
        }
    }

}
