/*
 * Runs the supermarket cashier: Awake applies the chosen cashier decoration's sprite and addition,
 * and Start builds a character avatar dressed in the player's saved suit. Outside visit mode it
 * also adds a change button that swaps the cashier decoration while the decoration editor is on.
 * The ChangeAnimState coroutine switches the avatar between idle and show clips on a countdown.
 * The countdown is timeTick, which Update also counts down to hide the speech bubble and ShowTip
 * sets to 3 seconds. ShowSellTimer runs a progress slider and a per-second label countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarketCashier : MonoBehaviour 
{
    public Transform cashierParent;
    public AnimState animState;
    float timeTick = 0f;
    public GameObject AnimGo;
    /// <summary>
    /// Assigned only in Awake outside visit mode; static ShowTip reads its bubble, label and
    /// background through it.
    /// </summary>
    public static MarketCashier Instance;
    public GameObject BubbleGo;
    public UILabel tip;
    public UISprite bg;
    public UISlider sellTimer;
    
    Animation cashierAnim;

    public string cashierSuit = "2201,2301,894,804";
    /// <summary>
    /// Seconds the avatar stays idle before it switches to the show clip.
    /// </summary>
    public float intervalTime = 20f;
    /// <summary>
    /// Seconds for the sell slider to fill; ShowSellTimer overwrites it from
    /// MarketConst.CashierTime.
    /// </summary>
    float sellTimes = 4f;
	float timeTest = 6f;
	int cashierTime = 4;
    string idleAnim = "idle_char";
    string showAnim = "idle_char";

    public GameObject change;

    public UILabel timer_label;

    public ShelveAddition addition = null;

    void Awake()
	{
        if (!MarketHud.isVisitMode)
        {
            Instance = this;
        }
		// A CashierType of 0 keeps the prefab's own sprite and leaves addition null.
		if(DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType != 0)
        {
            MarketShelveDecorateConf cashier = MarketConfManager.instance.marketshelveDecorateDic[DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType];
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = cashier.components[0];
            addition = cashier.shelveAddition;
        }
        Vector3 pos = timer_label.transform.localPosition;
        // Only z is changed; x and y keep the values set on the prefab.
        pos.z = -50f;
        timer_label.transform.localPosition = pos;
    }

    void Start()
    {
        LoadCashier();

        // Visit mode stops here, so it gets no suit-change listener, no change button and no
        // editor listener.
        if (MarketHud.isVisitMode) return;

        LTCharactor.OnChangeSuitEvt += OnChangeSuitEvtCallback;

        change = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("prefab_res/Resources/supermarket/change"));

        change.transform.localPosition = new Vector3(0, 150, -100);

        change.SetActive(false);

        // The click first spends an owned copy through SubNum. If none is left, it takes the cost
        // from currency, and if that is short it raises the need-more-currency notice and returns
        // with nothing changed.
        change.GetComponent<UIEventListener>().onClick += (go) =>
        {
            MarketShelveDecorateConf selectCashier = MarketDecorationSetting.Instance.m_tShelveDecorateConf;

            MarketShelveNumData numData = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(selectCashier.id);
            bool costResult = false;
            costResult = numData.SubNum();   
            if(!costResult)
            {
                string key = selectCashier.cost.key;
                int amount = selectCashier.cost.amount;
                if (InventoryHelper.Currency.GetCount(key) >= amount)
                {
                    InventoryHelper.Currency.Remove(key, amount);
                    DalsaVan.Singleton<SuperMarketMgr>.Instance.CountForDecorate(key,amount);
                }
                else
                {
                    SVEngineNotifications.RaiseNeedMorePremiumCurrency(string.Empty, string.Empty, selectCashier.cost.amount, null, false, selectCashier.cost.key);
                    return;
                }
            }

            go.SetActive(false);

            // Hands a copy back to the decoration being replaced, looked up before CashierType is
            // overwritten.
            MarketShelveNumData curNumData = DalsaVan.Singleton<SuperMarketMgr>.Instance.GetShelfDecorateNumData(DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType);
            if(curNumData != null)
            {
                curNumData.AddNum();
            }
            DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType = MarketDecorationSetting.Instance.m_tShelveDecorateConf.id;

            Dictionary<int, MarketShelveDecorateConf> tmp = MarketConfManager.instance.marketshelveDecorateDic;
            addition = selectCashier.shelveAddition;

            GameProgressBar pb = GameProgressBar.CreateGameProgressBar();
            pb.transform.SetParent(this.transform, false);
            pb.transform.localPosition = new Vector3(0, 150, -100);
            
			// The sprite swaps when the 1.5 second bar completes. CashierType is read then, not at
			// click time.
			pb.Init(1.5f, () => 
			{
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = tmp[DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType].components[0];	
			}); 
        };

        MarketDecorationSetting.Instance.isEditor.OnChanged += SetChangeActive;
    }



    /// <summary>
    /// The button shows only while editing and only for a selected decoration of kind 6 that
    /// differs from the current cashier.
    /// </summary>
    void SetChangeActive(bool oldactive,bool newactive)
    {
        change.SetActive(newactive);

        MarketShelveDecorateConf selectCashier = MarketDecorationSetting.Instance.m_tShelveDecorateConf;

        change.SetActive((newactive && selectCashier!= null && selectCashier.kind == 6 && selectCashier.id != DalsaVan.Singleton<SuperMarketMgr>.Instance.CashierType));
    }

    void OnChangeSuitEvtCallback()
    {
        LoadCashier();
    }

	/// <summary>
	/// Shares timeTick with ChangeAnimState and ShowTip, so the bubble hides once that countdown
	/// reaches zero.
	/// </summary>
	void Update()
	{
	    if (timeTick > 0f)
	    {
	        timeTick -= Time.deltaTime;
	    }
	    else
	    {
	        BubbleGo.SetActive(false);
	    }
	}

    public static void ShowTip(NpcBubbleType npcType, NpcBubbleKey key)
	{
        // The int overload of Random.Range excludes the upper bound, giving 0 to 99, so values 0
        // to 29 let roughly 30% of calls show a bubble.
        int percent = Random.Range(0, 100);
	    if (percent >= 30)
	    {
	        return;
	    }
		
		Instance.timeTick = 3f;
        Instance.BubbleGo.SetActive(true);
        string tmpstr = MarketConfManager.instance.GetBubbleContent(npcType, key);
		// The bubble text holds '|' separated fields: 0 for Chinese, 1 for the default, 2 for
		// Japanese, and 3 for Korean. Korean falls back to field 1 when fewer than four fields
		// exist.
		if(GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)		
		{
			Instance.tip.text = tmpstr.Split('|')[0];
		}
		else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)
		{
            Instance.tip.text = tmpstr.Split('|')[2];
		}
        else if (GameCenter.Instance.GameLanguage == SystemLanguage.Korean && tmpstr.Split('|').Length >= 4)
        {
            Instance.tip.text = tmpstr.Split('|')[3];
        }
		else
        {
            Instance.tip.text = tmpstr.Split('|')[1];
        }
        // The background scale follows the label size plus padding; a 100 by 30 label gives a
        // scale of 120 by 40.
        Vector3 scale = Instance.bg.transform.localScale;
        Vector2 size = MarketTools.GetUILabelSize(Instance.tip);
        scale.x = size.x + 20;
        scale.y = size.y + 10;
        Instance.bg.transform.localScale = scale;
    }

    void LoadCashier()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed and every old
        // avatar is reached.
        for (int i = 0; i < cashierParent.childCount; i++)
        {
            Destroy(cashierParent.GetChild(i).gameObject);
        }
        // If no gender has been saved, the value is 1.
        int sex = PlayerPrefs.GetInt("LtSex", 1);
        string suit = PlayerPrefs.GetString(GameRegister.PLAYERKEY_ROLESUIT);
        string prefabName = MarketTools.GetCashierPrefabByGender(sex);
        AnimGo = Instantiate(SVAssetManager.Load<GameObject>("prefabs/characters/" + prefabName));
        AnimGo.transform.parent = cashierParent;
        AnimGo.transform.localPosition = Vector3.zero;
        AnimGo.transform.localScale = new Vector3(3f, 3f, 3f);
        AnimGo.transform.localRotation = Quaternion.identity;
        AnimGo.layer = LayerMask.NameToLayer("UI");
        PlayerSuitClothHelper.PlayerSuitCloth playerSuitCloth = AnimGo.GetComponent<PlayerSuitClothHelper.PlayerSuitCloth>();
        if (playerSuitCloth != null)
        {
            playerSuitCloth.SetCloth(SocialNet.UserID, suit);
        }
        cashierAnim = AnimGo.GetComponent<Animation>();
        cashierAnim.CrossFade(idleAnim);
        cashierAnim[idleAnim].wrapMode = WrapMode.Loop;
        animState = AnimState.Idle;
        timeTick = intervalTime;
        // The coroutine is started by name so OnDestroy can stop it by the same name.
        StartCoroutine("ChangeAnimState");
    }

    void OnValidate()
    {

    }

    void OnDestroy()
    {
        StopCoroutine("ChangeAnimState");
        LTCharactor.OnChangeSuitEvt -= OnChangeSuitEvtCallback;

        MarketDecorationSetting.Instance.isEditor.OnChanged -= SetChangeActive;
    }

    /// <summary>
    /// Idle waits intervalTime, then cross-fades to showAnim for one clip length, then returns to
    /// idle and waits again. This repeats until the coroutine is stopped.
    /// </summary>
    IEnumerator ChangeAnimState()
    {
        while (true)
        {
            if (animState == AnimState.Idle)
            {
                if (this.timeTick > 0f)
                {
                    this.timeTick -= Time.deltaTime;
                }
                else
                {
                    animState = AnimState.Show;
                    cashierAnim.CrossFade(showAnim);
                    cashierAnim[showAnim].wrapMode = WrapMode.Loop;
                    timeTick = cashierAnim[showAnim].length;
                }
            }
            if (animState == AnimState.Show)
            {
                if (this.timeTick > 0f)
                {
                    this.timeTick -= Time.deltaTime;
                }
                else
                {
                    animState = AnimState.Idle;
                    cashierAnim.CrossFade(idleAnim);
                    cashierAnim[idleAnim].wrapMode = WrapMode.Loop;
                    timeTick = intervalTime;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// The slider fills over sellTimes seconds. With sellTimes 4, each frame adds deltaTime / 4,
    /// about 4 seconds in total, and then the slider hides.
    /// </summary>
    IEnumerator PlaySellTimerJindutiao()
    {
        while (sellTimer.sliderValue < 1)
        {
            sellTimer.sliderValue += Time.deltaTime * (1 / sellTimes);
            yield return null;
        }
        sellTimer.gameObject.SetActive(false);
    }

	/// <summary>
	/// The label shows cashierTime counting down to 1. After the last wait the count hits 0 and the
	/// loop ends without writing 0.
	/// </summary>
	IEnumerator CashierTimeDown()
	{
		while(cashierTime > 0)
		{
			timer_label.text = cashierTime.ToString();
			yield return new WaitForSeconds(1f);
			cashierTime--;
		}
	}
	
	public void ShowSellTimer()
	{
        MarketHud.Instance.ShowSkillInfoTips(sellTimer.gameObject, SkillEffectType.JiezhangShijian, new Vector3(97f, 0f, 0f), 0f);
        sellTimer.gameObject.SetActive(true);
        sellTimer.sliderValue = 0f;
        sellTimes = MarketConst.CashierTime;
		// Convert.ToInt32 rounds a fractional CashierTime to the nearest whole second for the
		// label, while the slider uses the unrounded value.
		cashierTime = System.Convert.ToInt32(MarketConst.CashierTime);
		
        StartCoroutine(PlaySellTimerJindutiao());
		StartCoroutine(CashierTimeDown());
	}

    void OnClick()
	{
		
	}
}
