/*
 * Lists the player's idle cars so that one can be picked for a given park. Awake registers the
 * static Instance and plays the HUD disperse tween, which Close(true) resets. updateStorageCarIdle
 * clears the grid and fetches the cars. DisposeGetCars then rebuilds ParkSystemManager's car list
 * and limit, keeps the cars not in use, sorts them with CarLevelComparer and adds one
 * MarketCarIdleItem for each, passing the park along.
 */
using System;
using System.Collections.Generic;

using LitJson;
using DalsaVan;
using UnityEngine;

public class MarketCarsIdlePanel : MonoBehaviour {
    public static MarketCarsIdlePanel Instance;
    private Park parkData;
    public GameObject Grid;
    public GameObject CarItem;
    public GameObject scrollHitZone;
    public GameObject emptyTips;

    void Awake() {
        Instance = this;
        MarketHudTween.RaiseTween(HUDTweenType.disperse, null);
    }
    void Start() {
    }


    /// <summary>
    /// A null park leaves the earlier data and the grid untouched.
    /// </summary>
    public void SetUp(Park park) {
        if(park == null) {
            return;
        }
        parkData = park;
        updateStorageCarIdle();
    }
    void init() {
        updateStorageCarIdle();
    }

    public void DisposeGetCars(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            int status = (int)JsonMapper.ToObject(resultStr)["status"];
            if (status != 1) { return; }

            string carsData = JsonMapper.ToObject(resultStr)["data"]["cars"].ToJson();
            List<CarNew> carsList = JsonMapper.ToObject<List<CarNew>>(carsData);
            ParkSystemManager.Instance.SelfCars.Clear();
            /// 车库最大容量
            ParkSystemManager.Instance.CarCountLimit = (int)JsonMapper.ToObject(resultStr)["data"]["carCount"];
            foreach (CarNew value in carsList)
            {
                Car item = new Car(value);
                ParkSystemManager.Instance.SelfCars.Add(item);
            }

            MarketNotifications.RaiseCarDataChange();

            List<Car> cars = ParkSystemManager.Instance.SelfCars;
            List<Car> idelCars = new List<Car>();

            // Only cars with isUse false are listed; when none remain, the empty-tips object is
            // shown instead.
            if (cars != null && cars.Count > 0)
            {
                for (int i = 0; i < cars.Count; i++)
                {
                    if (!cars[i].isUse)
                    {
                        idelCars.Add(cars[i]);
                    }
                }

                if (idelCars != null && idelCars.Count > 0)
                {
                    emptyTips.SetActive(false);
                    idelCars.Sort(new CarLevelComparer());

                    for (int i = 0; i < idelCars.Count; i++)
                    {
                        // Each item gets this panel, its car and the park being filled.
                        GameObject go = NGUITools.AddChild(Grid, CarItem);
                        go.GetComponent<MarketCarIdleItem>().SetUp(this, idelCars[i], parkData);
                    }
                    gridReposition();
                    draggablePanelReset();
                }
                else
                {
                    emptyTips.SetActive(true);
                }
                
            }
        }
    }

    public void updateStorageCarIdle() {
        gridChildClear();
        CustomRequest.Instance.GetCars(SocialNet.UserID.ToString(), DisposeGetCars);
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
    /// every child is removed.
    /// </summary>
    private void gridChildClear() {
        if(Grid.transform.childCount > 0) {
            for(int i = 0; i < Grid.transform.childCount; i++) {
                Destroy(Grid.transform.GetChild(i).gameObject);

            }
        }
    }
    /// <summary>
    /// Delayed so the grid lays out after destroyed children are gone and new ones are added; the
    /// scroll reset waits longer so that it sees the repositioned grid.
    /// </summary>
    private void gridReposition() {
        CoroutineHelper.StartYieldWaitFramesCallback(1f, () => {
            Grid.GetComponent<UIGrid>().Reposition();
        });
    }

    private void draggablePanelReset()
    {
        CoroutineHelper.StartYieldWaitFramesCallback(2.0f, () => { 
            UIDraggablePanel dp = Grid.transform.parent.GetComponent<UIDraggablePanel>();
            if (dp != null && dp.enabled)
            {
                dp.ResetPosition();
            }
        });
    }
    
    /// <summary>
    /// The close button does not reset the HUD tween; callers pass true to Close to undo the
    /// disperse from Awake.
    /// </summary>
    void OnClose() {
        Close(false);
    }
    public void Close(bool tweenRest) {
        SVUIManager.Instance.CloseDialog(gameObject);
        if(tweenRest) {
            MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
        }
    }
}
