/*
 * Shows or hides a red-dot badge for one welfare tab, chosen by CurType. Each tab has a check that
 * combines purchase state with whether the player has viewed the offer, and the all-tabs badge
 * shows how many checks are true. The badge refreshes at start and on every AlertManagerUpdate
 * event, and OnDestroy unsubscribes.
 */
using UnityEngine;
using DalsaVan;

public class WelfareTips : MonoBehaviour {
	public WTipsType CurType;
	public GameObject _alertBadge;
	public UILabel lblAlert;
	// Use this for initialization
	void Start () {
		updateMsg ();
		SVEngineNotifications.AlertManagerUpdate += AlertUpdateCallback;
	}

	void AlertUpdateCallback() {

		updateMsg ();

	}

	void OnDestroy() {

		SVEngineNotifications.AlertManagerUpdate -= AlertUpdateCallback;
	}

	void GiftPayCallback(){

		updateMsg ();
	}

	void updateMsg(){
		
		// Starts true, so a CurType not handled below leaves the badge shown.
		bool isShow = true;
		if(CurType == WTipsType.TabAll){
			// With a count of zero the badge hides, and the label keeps its old text.
			int curnum = GetAllTabTipNum ();
			if (curnum > 0) {
				isShow = true;
				lblAlert.text = curnum.ToString();
			} else {
				isShow = false;
			}

		}else if(CurType == WTipsType.TabGrowUp){
			isShow = GrowUpAlert();

		} else if (CurType == WTipsType.TabSign) {
            isShow = !MonthCardRewardManager.IsSignReward;

		} else if (CurType == WTipsType.TabRobot) {
            isShow = RobotAlert();

		} else if (CurType == WTipsType.PersistentGift) {
            isShow = monthGiftAlert() || weekGiftAlert();
		} else if (CurType == WTipsType.TabTeHui) {
            isShow = teHuiGiftAlert();

		} else if (CurType == WTipsType.TabLimit) {
            isShow = limitGiftAlert();
		}


		_alertBadge.SetActive (isShow);
	}

	//	主界面商店Tab红点提示   设定为所有消息提示的总数
	int GetAllTabTipNum(){
		// Each check adds at most one, and the month and week cards count once together, so the
		// total runs from 0 to 6.
		int tipNum = 0;
		if (GrowUpAlert()) {
			tipNum ++;
		}
		if (!MonthCardRewardManager.IsSignReward) {
			tipNum ++;
		}
		if (RobotAlert()) {
			tipNum ++;
		}
		if (monthGiftAlert() || weekGiftAlert()) {
			tipNum ++;
		}
		if (teHuiGiftAlert()) {
			tipNum ++;
		}
		if (limitGiftAlert()) {
			tipNum ++;
		}
		return tipNum;
	}

	//	成长基金提示
	bool GrowUpAlert(){
		bool isShow = false;
		// Before purchase the dot shows until the offer is viewed; after purchase it shows while
		// GrowUpAbleEarnNums is above zero.
		if(WelfareGiftManager.Instance.GiftBuyed(WelfareGiftType.Chengzhang)){
			int WeekNum = WelfareGiftManager.Instance.GrowUpAbleEarnNums();
			if (WeekNum > 0) {
				isShow = true;
			} 
		}else{
			isShow = !WelfareGiftManager.Instance.ViewGrowUp;
		}
        return isShow;
	}
	//	新手礼包提示
	bool XinshouAlert(){
		bool isShow = false;
		if(!WelfareGiftManager.Instance.GiftBuyed(WelfareGiftType.Xinshou)){
			isShow = !WelfareGiftManager.Instance.ViewXinshou;
		}
		return isShow;
	}

//	月卡提示
	bool monthGiftAlert(){
		bool isShow = false;
        // Gift 22 here and gift 21 in weekGiftAlert follow the same rule. Unbought, the dot shows
        // unless ViewPersistentGift is set; bought, it shows only while a reward can be collected.
        PersistentGift pgiftMon = new PersistentGift(22);
		if (!pgiftMon.IsBuy) {
			isShow = true;
			if(WelfareGiftManager.Instance.ViewPersistentGift){
				isShow = false;
			}
		}else{
            if (pgiftMon.IsCanCollect)
                isShow = true;
		}
		return isShow;
	}

//	特惠礼包提示
	bool teHuiGiftAlert(){
		bool isShow = false;

		if(!WelfareGiftManager.Instance.ViewTeHui){
			isShow = true;
		}
		return isShow;
	}
//	限时礼包提示
	bool limitGiftAlert(){
		bool isShow = false;
		// With no stored record the date defaults to today's server date, so only the viewed flag
		// matters. A record dated yesterday turns the dot on even after viewing.
		string date = PlayerPrefs.GetString(LimitGiftItem.LimitGiftRecord+31,SVTime.getServerTime().Date.ToString("yyyy-MM-dd"));
		System.DateTime date1 = System.DateTime.Parse(date);

		if(!WelfareGiftManager.Instance.ViewLimit || date1 < SVTime.getServerTime().Date){
			isShow = true;
		}
			return isShow;
	}

	//	周卡提示
	bool weekGiftAlert(){
        PersistentGift pgiftWeek = new PersistentGift(21);
		bool isShow = false;
		if(!pgiftWeek.IsBuy){
			isShow = true;
			if(WelfareGiftManager.Instance.ViewPersistentGift){
				isShow = false;
			}
		}else{
            if (pgiftWeek.IsCanCollect)
                isShow = true;
		}	
		return isShow;
	}

	//	超市机器人提示
	public
	bool RobotAlert(){
		bool isShow = false;
		// Once the robot is bought the dot never shows; before that it shows until viewed.
		if(SuperMarketMgr.Instance.RobotAlreadyBuy){
			isShow = false;
		}else{
			isShow = !WelfareGiftManager.Instance.ViewRobot;
		}
		return isShow;
	}
}
