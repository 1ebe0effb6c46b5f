using System;
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

public class FreeVideoDialogWithAwardForFirst : MonoBehaviour
{
	private List<FreeVideoAward> fixAwards;
	public FreeVideoAward[] awardList;
	public GameObject closeObj;
	public List<FreeVideoCell> cellList;
	private FreeVideoAward curAward;
	private bool awardClickActive;
	private FreeVideoCell cell;
	
	
	private bool isComment;
	private int curIndex;

	
	private iOSCommentDialog iOSComment;
	
	public UIEventListener btn_popUp;
	
	private bool enterUrlComment;

	private void Awake ()
	{
		closeObj.SetActive(true);
		MarketHudTween.RaiseTween (HUDTweenType.disperse, null);
		btn_popUp.onClick += delegate(GameObject btn) {
			if(!DalsaVan.Singleton<SuperMarketMgr>.Instance.Comment) {
				OpenCommentDialog ();
			}
		};
	}
	
	private void Start ()
	{
		cellList = new List<FreeVideoCell>();
		fixAwards = new List<FreeVideoAward>();
		foreach (var item in awardList) {
			fixAwards.Add(item);
		}
		PlayAnim (false);
	}

	private float animationLength;
	private bool clicked;

	bool canClose = true;
	public void Collect (FreeVideoCell cell)
	{
		canClose = false;
		clicked = true;
		this.cell = cell;
		
		curAward = awardList[cellList.FindIndex(obj=>obj == cell)];
		
		foreach (FreeVideoCell item in cellList) {  //玩家点击后，reset所有的cell动画，并且关闭点击提示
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
		
		dooberTime = animationLength + dooberTimeDelay;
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
	
	bool _run = true;
	
	private void PlayAnim (bool show)
	{
		cellList.AddRange (GetComponentsInChildren<FreeVideoCell> ());
		
		EnableCell (false);// 播放动画之前关闭点击事件
		//动画关闭，显示动画，关闭点击动画。
		foreach (var item in cellList) {
			item.labelParent.SetActive (false);
			item.clickLable.gameObject.SetActive (false);
		}
		
		timeCLik = 2;
		// 2秒后，播放点击动画。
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
	
	private void EnableCell (bool enable)
	{
		foreach (var item in cellList) {
			item.GetComponent<BoxCollider> ().enabled = enable;
		}
	}

	private void Close ()
	{
		if(canClose && this!=null && this.ToString() != "null" && gameObject!=null ) {
			SVUIManager.Instance.CloseDialog (gameObject);
		}
	}
	
	void OnDestroy ()
	{
		if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs()) {
			MarketHudTween.RaiseReset (HUDTweenType.disperse);
		}
	}
	
	public void Update () //倒计时机制，播放完动画后发动画及随机奖励
	{
		if (isComment && _run) {
			_run = false;
			bool isFirst = false;
			for (int i = 0; i < awardList.Length; i++) {
				if(i == curIndex) {
					continue;
				}
				
				FreeVideoAward awardItem = awardList[i];
				
				SVDoober doober = SVUIManager.Instance.CreateDooberForResource(awardItem.item, awardItem.count, Vector3.zero, 0f, 0, true).GetComponent<SVDoober>();
				doober.inMarketHud = true;
				Vector3 curPosition = cellList[i].transform.position;
				
				doober.transform.position = new Vector3 (curPosition.x, curPosition.y, -2f);
				
				doober.PauseTime = 1.5f;
				doober.DisperseOnMap = false;
				doober.EnableDooberSize = true;  
				doober.DefaultPaticleName = "Doober_Sparkle_01";
				doober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
				
				if(!isFirst) {
					doober.reachOutAction = delegate() {
						Close ();
					};
					isFirst = true;
				}
			}

			
			DalsaVan.Singleton<SuperMarketMgr>.Instance.Comment = true;
			isComment = false;
		}
		if (dooberTime < 0) {
			return;
		}
		dooberTime -= Time.deltaTime;
		if (dooberTime < 0) {
			CreateDoober();
		}
	}
	
	public float dooberTimeDelay = 1;
	public float awdTimeDelay = 1;
	
	private float dooberTime = -1;
	
	
	private void CreateDoober ()
	{
		SVDoober doober = SVUIManager.Instance.CreateDooberForResource(curAward.item, curAward.count, Vector3.zero, 0f, 0, true).GetComponent<SVDoober>();
		
		curIndex = Array.FindIndex (awardList, obj=>obj==curAward);

		doober.reachOutAction = delegate() {
			if(this == null || gameObject == null) {
				
				return;
			}
			foreach (var item in cellList) { //播放结束后并选择了自己的cell。
				if(!cell.Equals(item)) {
					item.cellanim.Play("FreeVideoCellFade");
					animationLength = item.cellanim["FreeVideoCellFade"].length;
					CoroutineHelper.StartYieldWaitSecondsCallback (animationLength + awdTimeDelay, delegate() { //动画播放完再反馈结果。
						int index = cellList.FindIndex(obj=> obj == item);
						FreeVideoAward randomAward = awardList[index];
						item.labelParent.SetActive(true);
						FreeVideoAward award = fixAwards[UnityEngine.Random.Range(0,fixAwards.Count)];
						int count = randomAward.count;
						item.label.text = count.ToString();
						item.itemSprite.SetSprite(randomAward.item);
						fixAwards.Remove(award);
					});
				}
			}

			CoroutineHelper.StartYieldWaitSecondsCallback (animationLength + awdTimeDelay + 0.1f, delegate() {
				SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open("", LanguageConfManager.Instance.GetLanguageStrByKey("AssetToComment"),new string[]{LanguageConfManager.Instance.GetLanguageStrByKey("XCancel"),LanguageConfManager.Instance.GetLanguageStrByKey("OK")});
				
				Action button1 = delegate() {
					OpenCommentDialog();
					SVUIManager.Instance.CloseDialog(dialog.gameObject);
				};
				
				Action button2 = delegate() {
					SVUIManager.Instance.CloseDialog(this.gameObject);
				};

				dialog.DismissOnAnyButton = false;
				dialog.DismissOnFocusOutside = false; // 是否调用取消按钮委托
				
				dialog.SetButtonCallbacks( button2, button1 );
				
				dialog.SetOutOfBoundsCallback( button2 );
				
				canClose = true;
			});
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
	
	private void OpenCommentDialog() {
		#if UNITY_ANDROID
		if ( GoogleSymble.isGoogle ){
			SVDialog commentAndroid = SVUIManager.Instance.OpenDialog(((GameObject)Resources.Load ("prefab_res/Resources/uiprefabfolder/GoogleComment")).GetComponent<SVDialog>()).GetComponent<SVDialog>();//弹出评论框
			commentAndroid.GetComponent<GoogleCommentDialog>().OnGPCallback += delegate() {
				isComment = true;
			};
			
			commentAndroid.GetComponent<GoogleCommentDialog>().OnDestroyCallback += delegate() {
				_run = true;
				
			};
			
			MarketHud.SetCurHudCamera( commentAndroid );
		}
		
		#endif
	}
}
