/*
 * Runs a pick-a-cell reward dialog. After an intro delay the cells become clickable. The clicked
 * cell opens and reveals the day's next award from awardList, and a doober for that award is
 * spawned from the cell. When the doober arrives, the other cells fade and show random entries
 * from a shuffled copy of fixAwardList. The day's position in awardList and the date of the last
 * collection live in FreeVideoManager, so they persist between dialogs. Timing is split between
 * CoroutineHelper delayed callbacks and a countdown in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

public class FreeVideoDialog : MonoBehaviour
{
	/// <summary>
	/// Awards given in order, one per collection on the same day; lastCollectCount is the index of
	/// the next one.
	/// </summary>
	[CNName("每日奖励顺序", false)]
	public List<FreeVideoAward> awardList;

	/// <summary>
	/// Pool for the cells that were not clicked; Start copies and shuffles it, and each entry shown
	/// is removed from the copy.
	/// </summary>
	[CNName("固定显示", false)]
	public List<FreeVideoAward> fixAwardList;

	/// <summary>
	/// Given once lastCollectCount has reached the awardList count, e.g. the ninth and later
	/// collections of a day when awardList holds 8 entries.
	/// </summary>
	[CNName("超过8次奖励", false)]
	public FreeVideoAward Exceed;

	[HideInInspector]
	public Animation awardAnim;

	[CNName("关闭按钮", false)]
	public GameObject closeObj;

	private List<FreeVideoAward> awards;

	private List<FreeVideoAward> fixAwards;

	public List<FreeVideoCell> cellList;

	private bool clicked;

	private FreeVideoCell cell;

	private float animationLength;

	public bool isSameDay {
		get {
			// Compares as text, so the format must match the one Collect writes.
			bool flag = DateTime.Today.ToString("yyyy-MM-dd").Equals (lastCollectTime);
			return flag;
		}
	}

	/// <summary>
	/// Forwards to FreeVideoManager's static properties, which read its current instance.
	/// </summary>
	public string lastCollectTime {
		get { return FreeVideoManager.LastCollectTime; }
		set { FreeVideoManager.LastCollectTime = value; }
	}

	public int lastCollectCount {
		get { return FreeVideoManager.LastCollectCount; }
		set { FreeVideoManager.LastCollectCount = value;}
	}

	private void Start ()
	{
		
		if (awardAnim != null) {
			awardAnim.enabled = false;
		}
		closeObj.SetActive(true);
		MarketHudTween.RaiseTween (HUDTweenType.disperse, null);
		awards = new List<FreeVideoAward> ();
		for (int i = 0; i < awardList.Count; i++) {
			awards.Add (awardList [i]);
		}
		// The copy is what gets shuffled and shrunk, so the serialized list keeps every entry.
		fixAwards = new List<FreeVideoAward> ();
		for (int i = 0; i < fixAwardList.Count; i++) {
			fixAwards.Add (fixAwardList [i]);
		}

		fixAwards = fixAwards.RandomSortList ();
		int awardCount = awards.Count;
		// A new day restarts the sequence at the first award.
		if (!isSameDay) {
			lastCollectCount = 0;
		}

		cellList = new List<FreeVideoCell> ();
		EnableCell (false);
		PlayAnim (false);
	}

	private void PlayAnim (bool show)
	{
		// Fills cellList from the active FreeVideoCell children, then hides every label and click
		// hint until the delay ends.
		cellList.AddRange (GetComponentsInChildren<FreeVideoCell> ());
		foreach (var item in cellList) {
			item.labelParent.SetActive (false);
			item.clickLable.gameObject.SetActive (false);
		}

		// After timeCLik seconds the colliders are enabled; click hints appear only if no cell was
		// clicked in the meantime.
		CoroutineHelper.StartYieldWaitSecondsCallback (timeCLik, delegate() {
			EnableCell(true);
			foreach (var item in cellList) {
				item.labelParent.SetActive (false);
				if (!clicked) {
					item.clickLable.gameObject.SetActive (true);
				}
			}
		});

	}

	/// <summary>
	/// Clicks are gated by each cell's BoxCollider, so every cell must carry one.
	/// </summary>
	private void EnableCell (bool enable)
	{
		foreach (var item in cellList) {
			item.GetComponent<BoxCollider> ().enabled = enable;
		}
	}

	private void Close ()
	{
		SVUIManager.Instance.CloseDialog (gameObject);
	}

	void OnDestroy ()
	{
		// The HUD tween raised in Start is reset only when no other dialog is queued.
		if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs()) {
			MarketHudTween.RaiseReset (HUDTweenType.disperse);
		}
	}

	private FreeVideoAward curAward;
	/// <summary>
	/// With 3 awards and lastCollectCount 3, Exceed is chosen and the count and date stay
	/// unchanged. With lastCollectCount 1, awards[1] is chosen, the count becomes 2 and today's
	/// date is stored.
	/// </summary>
	public void Collect (FreeVideoCell cell)
	{
		clicked = true;
		this.cell = cell;
		if(lastCollectCount >= awards.Count) {
			curAward = Exceed;
		} else {
			curAward = awards [lastCollectCount];

			lastCollectCount ++;

			lastCollectTime = DateTime.Today.ToString("yyyy-MM-dd");
		}

		// Takes the first pool entry with the same count out of the pool, so the other cells don't
		// show that amount.
		fixAwards.Remove(fixAwards.Find(v=>v.count ==curAward.count));

		foreach (FreeVideoCell item in cellList) {  //玩家点击后，reset所有的cell动画，并且关闭点击提示
			// Rewinds each cell's default clip to frame 0 and applies that pose before stopping
			// it.
			item.cellanim [item.cellanim.clip.name].time = 0;
			item.cellanim.Sample ();
			item.cellanim.Stop ();
			item.open = true;
			item.clickLable.gameObject.SetActive (false);
		}


		animationLength = 0;
		foreach (FreeVideoCell item in cellList) { //点击的cell播放 自己的打开动画
			if (cell.Equals (item)) {
				animationLength = item.cellanim ["FreeVideoCellOpen"].length;
				item.cellanim.Play ("FreeVideoCellOpen");
			}
		}




		// Update counts this down; e.g. a 0.5 s open animation with dooberTimeDelay 1 spawns the
		// doober 1.5 s after the click.
		dooberTime = animationLength + dooberTimeDelay;
		// With the default delays of 1 and 1, the label and icon appear at the same moment the
		// doober spawns.
		CoroutineHelper.StartYieldWaitSecondsCallback (animationLength + awdTimeDelay, delegate() {  //动画播放完了，发第一个奖励，后面的cell显示奖励等待随机cell进入
			foreach (FreeVideoCell item in cellList) {
				if(cell.Equals(item)) {
					item.labelParent.SetActive(true);
					item.label.text = curAward.count.ToString();
					item.cellanim.Play("FreeVideoCellFade");
					ProtoInventoryItem iProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(curAward.item);
					cell.itemSprite.SetSprite(iProto.icon);
				}
			}
		});
	}

	public float timeCLik = 2;

	public float dooberTimeDelay = 1;
	public float awdTimeDelay = 1;
	public void Update () //倒计时机制，播放完动画后发动画及随机奖励
	{
		// dooberTime is -1 while idle; CreateDoober runs on the frame the value drops below zero,
		// so it runs once per Collect.
		if (dooberTime < 0) {
			return;
		}
		dooberTime -= Time.deltaTime;
		if (dooberTime < 0) {
			CreateDoober();
		}
	}

	private float dooberTime = -1;


	

	/// <summary>
	/// Spawns the award's doober at the clicked cell's position at z -2. On arrival, each other
	/// cell fades and, after its fade length plus awdTimeDelay, shows a pool entry that is then
	/// removed.
	/// </summary>
	private void CreateDoober ()
	{
		SVDoober doober = SVUIManager.Instance.CreateDooberForResource(curAward.item, curAward.count, Vector3.zero, 0f, 0, true).GetComponent<SVDoober>();

		doober.reachOutAction = delegate() {
			// The dialog may be destroyed before the doober arrives; Unity's overloaded == reports
			// a destroyed object as null.
			if(this == null || gameObject == null) {
				return;
			}
			foreach (var item in cellList) {
				if(!cell.Equals(item)) {
					item.cellanim.Play("FreeVideoCellFade");
					animationLength = item.cellanim["FreeVideoCellFade"].length;
					CoroutineHelper.StartYieldWaitSecondsCallback (animationLength + awdTimeDelay, delegate() {
						item.labelParent.SetActive(true);
						// The int Range excludes its max, so any index can be picked; the pool
						// needs at least one entry for each remaining cell.
						FreeVideoAward award = fixAwards[UnityEngine.Random.Range(0,fixAwards.Count)];
						int count = award.count;
						item.label.text = count.ToString();
						ProtoInventoryItem iProto = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(award.item);
						item.itemSprite.SetSprite(iProto.icon);
						fixAwards.Remove(award);
					});
				}
			}
		};

			doober.inMarketHud = true;
			Vector3 curPosition = cell.transform.position;

			doober.transform.position = new Vector3 (curPosition.x, curPosition.y, -2f);

		doober.PauseTime = 1.5f;
		doober.DisperseOnMap = false;
		doober.EnableDooberSize = true;  
		doober.DefaultPaticleName = "Doober_Sparkle_01";
		doober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
	}

	private void CollectAward (int count, Vector3 pos)
	{

	}
}
