/*
 * Drives one parking-space widget through three child states, Lock, Idle and Work, from a Park
 * record handed in by SetUp or UpdatePark. updateMsg picks the state: a locked park shows Lock
 * with a can-unlock or not-yet sprite, an empty park shows Idle with its level and earn bonus, and
 * an occupied park shows Work with a car object created once and reused. An empty park on the NPC
 * shop's uid with an id above 2 may randomly show a visiting car instead. Taps open the unlock
 * panel, the upgrade dialog or the idle-cars dialog depending on the owner.
 */
using UnityEngine;
using DalsaVan;

public class MarketParkControl : MonoBehaviour
{
    public int ParkId;

    private Park m_park;

    public ulong parkUid;

    [SerializeField]
    private ParkOwner parkOwner;

    public GameObject Lock;
    public GameObject Idle;
    public GameObject Work;

    public GameObject CarContainer;
    public GameObject CarPrefab;
    private GameObject CarObj;

    public SVDialog CarsIdelDialog;
    public SVDialog ParkUpGradeDialog;

    public UILabel lblLevel;
    public UILabel lblAdd;

    public GameObject panelRoot;
    public GameObject parkUnlockPanel;


    #region mono

    private MarketDragBg Bg;

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    private void MarketPriseLevelCallback(int priseLevel)
    {
        updateMsg();
    }

    #endregion

    /// <summary>
    /// Does nothing for a null park. A null bg keeps the previously stored Bg, which updateMsg
    /// needs for event forwarding.
    /// </summary>
    public void SetUp(Park park, ParkOwner owner, MarketDragBg bg, ulong parkUid)
    {
        if (park != null)
        {
            m_park = park;
            parkOwner = owner;
            if (bg != null)
            {
                Bg = bg;
            }
            this.parkUid = parkUid;
            ParkId = m_park.id;

            updateMsg();
        }
    }

    public void UpdatePark(Park park)
    {
        m_park = park;
        updateMsg();
    }

    /// <summary>
    /// Requires m_park and Bg to be set. In every branch, Lock and Idle end up forwarding their
    /// events to Bg.
    /// </summary>
    private void updateMsg()
    {
        if (!m_park.isUnlock)
        {
            Lock.SetActive(true);
            Idle.SetActive(false);
            Work.SetActive(false);
            setParkLockState();
        }
        else
        {
            // A carId of -1 marks an empty space.
            if (m_park.carId.Equals(-1))
            {
               //此处添加模拟外部进入其他商店的车停车
                if (parkUid == MarketVisitOthersManager.Instance.GetNpcUid() && ParkId > 2)
                {
                    createNpcCar();
                }
                else
                {
                    if (Lock != null)
                    {
                        Lock.SetActive(false);
                    }
                    Idle.SetActive(true);
                    Work.SetActive(false);

                    lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), m_park.level);
                    // Rounds the earn bonus to the nearest whole percent: an earnAdd of 0.125
                    // gives 12.5 + 0.5 = 13, shown as "13%".
                    lblAdd.text = string.Format("{0}%", (int)(m_park.parkConf.earnAdd  * 100 + 0.5f));
                }
               
            }
            else
            {
                if (Lock != null)
                {
                    Lock.SetActive(false);
                }
                Idle.SetActive(false);
                Work.SetActive(true);

                createCar();
            }
        }

        Lock.GetComponent<UIForwardEvents>().target = Bg.gameObject;
        Idle.GetComponent<UIForwardEvents>().target = Bg.gameObject;
    }

    /// <summary>
    /// Acts only when the park has a car. The car object is instantiated once under CarContainer
    /// and reused on later updates, and MarketCarParking.SetUp fills it from the park and the
    /// owner.
    /// </summary>
    private void createCar()
    {

        if (m_park.car != null)
        {
            CarConf carConf = MarketConfManager.instance.GetCarConf(m_park.carId, m_park.car.level);
            if (CarObj == null)
            {
                CarObj = NGUITools.AddChild(CarContainer, CarPrefab);
            }
             
            CarObj.GetComponent<MarketCarParking>().SetUp(m_park, parkOwner);
            CarObj.GetComponent<UIForwardEvents>().target = Bg.gameObject;
        }
    }

    private void createNpcCar()
    {
        // Integer Range(0, 100) returns 0 to 99, so values below 60 give a 60% chance on each
        // refresh that a visiting car is shown.
        int isCarIn = UnityEngine.Random.Range(0, 100);
        if (isCarIn < 60)
        {
            Lock.SetActive(false);
            Idle.SetActive(false);
            Work.SetActive(true);
            // Integer Range excludes the upper bound, so the car config id is 5 to 10, at level 1.
            CarConf carConf = MarketConfManager.instance.GetCarConf(UnityEngine.Random.Range(5, 11), 1);
            if (CarObj == null)
            {
                CarObj = NGUITools.AddChild(CarContainer, CarPrefab);
            }

            CarObj.GetComponent<MarketCarParking>().SetUp(carConf);
            CarObj.GetComponent<UIForwardEvents>().target = Bg.gameObject;
        }
        else
        {
            Lock.SetActive(false);
            Idle.SetActive(true);
            Work.SetActive(false);

            lblLevel.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkLevel"), m_park.level);
            lblAdd.text = string.Format("{0}%", (int)(m_park.parkConf.earnAdd * 100 + 0.5f));
        }
    }

    #region 点击

    /// <summary>
    /// Ignored in decorate mode or while the park system is locked. For the player's own park, the
    /// previous park must be unlocked and the market level must reach the config's
    /// upgradeMarketLevel before the unlock panel opens.
    /// </summary>
    private void OnUnlockPark()
    {
        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate)
        {
            return;
        }

        if (!MarketConst.ParkSysUnlock)
        {
            ToasterHelper.ShowUnockInfoToaster(8);
            return;
        }
        if (parkOwner == ParkOwner.Self)
        {
            bool canUnlock = DalsaVan.Singleton<ParkSystemManager>.Instance.PrevParkUnlock(m_park.id);
            bool marketCanUnlock = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel >= MarketConfManager.instance.GetParkConf(m_park.id, m_park.level).upgradeMarketLevel;


            if (!canUnlock)
            {
                MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockTip_1"));
                return;
            }
            if (!marketCanUnlock)
            {
                MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("ZParkUnlockTip_2"),MarketConfManager.instance.GetParkConf(m_park.id,m_park.level).upgradeMarketLevel));
                return;
            }

            // The panel is parented under panelRoot instead of being opened through SVUIManager.
            GameObject unlockPanelObj = NGUITools.AddChild(panelRoot, parkUnlockPanel);

            unlockPanelObj.GetComponent<MarketParkUnlockPanel>().SetUp(m_park, this);
        }
        //others park unlock
        else
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("ParkLockTips"));
        }

        // A newly added unlock panel subscribes to ClickNewOperation in its Start, which Unity
        // runs after this call. This raise therefore closes any earlier unlock panel but not the
        // one just opened.
        MarketNotifications.RaiseClickNewOperation();
    }

    private void OnPark()
    {
        if (SuperMarket.Instance.curDecorateMode == DecorateMode.Decorate)
        {
            return;
        }

        if (!MarketConst.ParkSysUnlock)
        {
            ToasterHelper.ShowUnockInfoToaster(8);
            return;
        }
        // Owners get the upgrade dialog, and visitors get the idle-cars dialog for this park.
        if (parkOwner == ParkOwner.Self)
        {
            GameObject upGradeObj = SVUIManager.Instance.OpenDialog(ParkUpGradeDialog);
            upGradeObj.GetComponent<MarketParkUpGradePanel>().SetUp(m_park, this);
        }
        else
        {
            GameObject carsIdleObj = SVUIManager.Instance.OpenDialog(CarsIdelDialog);
            carsIdleObj.GetComponent<MarketCarsIdlePanel>().SetUp(m_park);
        }
        MarketNotifications.RaiseClickNewOperation();
    }

    /// <summary>
    /// Uses the can-unlock sprite and text only when both checks that OnUnlockPark applies would
    /// pass.
    /// </summary>
    private void setParkLockState()
    {
        UISprite carParkBg = Lock.transform.Find("bg").gameObject.GetComponent<UISprite>();
        UILabel carParkDesc = Lock.transform.Find("desc").gameObject.GetComponent<UILabel>();
        if (carParkBg == null || carParkDesc == null)
        {
            return;
        }

        bool parkCanUnlock = DalsaVan.Singleton<ParkSystemManager>.Instance.PrevParkUnlock(m_park.id);
        bool marketCanUnlock = (int)DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel >= MarketConfManager.instance.GetParkConf(m_park.id, m_park.level).upgradeMarketLevel;
        if (parkCanUnlock && marketCanUnlock)
        {
            carParkBg.SetSprite("UI_tingche_weikaiqi");
            carParkDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey("parkCanUnlock");
            
        }
        else
        {
            carParkBg.SetSprite("UI_tingche_weikaiqi3");
            carParkDesc.text = LanguageConfManager.Instance.GetLanguageStrByKey("parkNotUnlock");
        }
    }

    #endregion
}
