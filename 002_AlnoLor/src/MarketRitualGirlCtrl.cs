/*
 * Drives a market NPC that plays a looping idle animation and reacts to each buyer-visit event. On
 * a visit it may switch to Welcome, show a localized speech bubble and play "talk1" once, then
 * return to Idle. Start subscribes to the visit and decorate-mode events and OnDestroy
 * unsubscribes, so the pair must stay matched. The bubble stays up for three seconds, counted down
 * in Update. Decorate mode hides every renderer, sprite and label under the object.
 */
using System.Collections;
using UnityEngine;

public class MarketRitualGirlCtrl : MonoBehaviour
{
    private enum RitualState
    {
        Idle,
        Welcome,
    }
    public Animation CurAnimation;
    [SerializeField]
    private RitualState m_CurState;

    public GameObject BubbleObj;
    public GameObject BubbleBg;
    public UILabel BubbleLabel;
    /// <summary>
    /// Seconds left before the bubble is hidden; ShowTip sets it to 3 and Update counts it down.
    /// </summary>
    float timeTick = 0;
    /// <summary>
    /// Welcome chance in percent; Random.Range(0, 100) yields 0 to 99, so at 100 the check in
    /// ChangeState passes on every visit.
    /// </summary>
    private int odds = 100;
    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // While time remains it only counts down; once timeTick reaches zero the bubble is
        // deactivated on every frame.
        if (timeTick > 0)
        {
            timeTick -= Time.deltaTime;
        }
        else
        {
            BubbleObj.SetActive(false);
        }
    }

    void Start()
    {
        ChangeState(RitualState.Idle);
        BuyerGotoBuy.OnBuyerVisitEvt += OnBuyerVisitEvtCallback;
        MarketNotifications.DecorateEditorMode += DecorateEditorModeCallback;
    }

    void OnDestroy()
    {
        BuyerGotoBuy.OnBuyerVisitEvt -= OnBuyerVisitEvtCallback;
        MarketNotifications.DecorateEditorMode -= DecorateEditorModeCallback;
    }

    /// <summary>
    /// Toggles every child Renderer, UISprite and UILabel to hidden while decorating and back to
    /// visible afterwards; the lists are fetched on each call, so children added later are
    /// included.
    /// </summary>
    void DecorateEditorModeCallback(bool isDecorate)
    {
        Renderer[] rendererList = transform.GetComponentsInChildren<Renderer>();
        UISprite[] spriteList = transform.GetComponentsInChildren<UISprite>();
        UILabel[] labelList = transform.GetComponentsInChildren<UILabel>();
        foreach (Renderer r in rendererList)
        {
            r.enabled = !isDecorate;
        }
        foreach (UISprite s in spriteList)
        {
            s.enabled = !isDecorate;
        }
        foreach (UILabel l in labelList)
        {
            l.enabled = !isDecorate;
        }
    }

    void OnBuyerVisitEvtCallback()
    {
        ChangeState(RitualState.Welcome);
    }

    private void ChangeState(RitualState newState)
    {
        switch (newState)
        {
            case RitualState.Idle:
                m_CurState = RitualState.Idle;
                CurAnimation.CrossFade("idle_char");
                CurAnimation["idle_char"].wrapMode = WrapMode.Loop;
                break;
            case RitualState.Welcome:
                // A visit during an ongoing welcome is ignored, so the bubble and talk animation
                // are not restarted mid-play.
                if (m_CurState != RitualState.Welcome && UnityEngine.Random.Range(0, 100) < odds)
                {
                    m_CurState = RitualState.Welcome;
                    ShowTip(NpcBubbleType.LiyiGirl, NpcBubbleKey.OutWelcome);
                    StartCoroutine(welcomeAnimPlay(CurAnimation));
                }

                break;
        }
    }

    /// <summary>
    /// Sets the clip's wrap mode, plays it and yields each frame until it stops, so callers can
    /// wait for a one-shot clip to finish.
    /// </summary>
    private IEnumerator Anim(Animation roleAnimation, string animName, WrapMode wrapMode)
    {
        roleAnimation[animName].wrapMode = wrapMode;
        roleAnimation.Play(animName);
        while (roleAnimation.IsPlaying(animName))
        {
            yield return null;
        }
    }
    /// <summary>
    /// Returns to Idle only after "talk1" has finished playing, which clears Welcome and lets the
    /// next visit trigger again.
    /// </summary>
    private IEnumerator welcomeAnimPlay(Animation anim)
    {
        m_CurState = RitualState.Welcome;
        yield return StartCoroutine(Anim(anim, "talk1", WrapMode.Once));
        ChangeState(RitualState.Idle);
    }

    public void ShowTip(NpcBubbleType npcType, NpcBubbleKey key)
    {
        int odds = UnityEngine.Random.Range(0, 100);
        // Returns early while a bubble is already shown, so a new tip neither replaces the text
        // nor restarts the 3-second timer.
        if (odds >= 100 || BubbleObj.active)
            return;
        timeTick = 3;
        BubbleObj.SetActive(true);
        // The content is '|'-separated by language: index 0 Chinese, 1 default, 2 Japanese and 3
        // Korean. Korean falls back to index 1 when the string has fewer than four parts.
        string xxxContentStr = MarketConfManager.instance.GetBubbleContent(npcType,key);
        if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)//简
        {
            BubbleLabel.text = xxxContentStr.Split('|')[0];
        }
        else if (GameCenter.Instance.GameLanguage == SystemLanguage.Japanese)//日语
        {
            BubbleLabel.text = xxxContentStr.Split('|')[2];
        }
        else if(GameCenter.Instance.GameLanguage == SystemLanguage.Korean && xxxContentStr.Split('|').Length > 3)//韩语
        {
            BubbleLabel.text = xxxContentStr.Split('|')[3];
        }
        else
        {
            BubbleLabel.text = xxxContentStr.Split('|')[1];//默认
        }

        // Sizes the background from the label, e.g. a 100x30 label gives a 120x40 background.
        Vector3 bgScale = BubbleBg.transform.localScale;
        Vector2 size = MarketTools.GetUILabelSize(BubbleLabel);
        bgScale.x = size.x + 20;
        bgScale.y = size.y + 10;
        BubbleBg.transform.localScale = bgScale;
    }
}
