/*
 * Draws one row of the reward track. The row shows the level label, the first normal reward, one
 * or two gold rewards, a mask for levels above the player's, a special background on every tenth
 * level, and a lock overlay until the manager reports isUnLock. EpicGiftPartPanel calls Setup on
 * reused rows at every refresh, so UpdateData draws everything from the current EpicReward and the
 * manager's values.
 */
using UnityEngine;
public class EpicItem : MonoBehaviour
{
	public UILabel levelText;
	public UISprite lockObj;
	public UISprite mask;
	public EpicAwardItem normalReward;
	public EpicAwardItem goldReward_1;
	public EpicAwardItem goldReward_2;
	public Transform pos1;
	public Transform pos2;
	private EpicReward rewardData;
	private GameObject dragObj;
	public UISprite[] bg;
	public UISprite[] bg_sp;
	public void Setup(EpicReward reward, GameObject dragObj)
	{
		this.rewardData = reward;
		// The drag object is handed to each award view so that presses on it can scroll the list.
		this.dragObj = dragObj;
		this.UpdateData();
	}
	private void UpdateData()
	{
		if (this.rewardData != null)
		{
			this.levelText.text = string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("DreamGiftLevel2"), this.rewardData.level.ToString());
			if (this.normalReward != null)
			{
				// Only the first normal entry is shown, so Reward needs at least one parsed entry.
				this.normalReward.Setup(this.rewardData.Reward[0].Key, this.rewardData.Reward[0].Value, this.rewardData.id, this.dragObj);
				// The second argument of CheckCanEarn selects the track: false for the normal
				// reward, true for the gold ones.
				this.normalReward.ShowEffect(EpicGiftManager.instance.CheckCanEarn(this.rewardData.id, false));
			}
			// One gold entry sits at pos1 with the second slot hidden. Two or more entries use
			// pos2 plus the second slot, and any entries past the second are not shown.
			if (this.goldReward_1 != null && this.rewardData.GoldReward.Count == 1)
			{
				this.goldReward_1.Setup(this.rewardData.GoldReward[0].Key, this.rewardData.GoldReward[0].Value, this.rewardData.id, this.dragObj);
				this.goldReward_1.transform.localPosition = this.pos1.localPosition;
				this.goldReward_2.gameObject.SetActive(false);
				this.goldReward_1.ShowEffect(EpicGiftManager.instance.CheckCanEarn(this.rewardData.id, true));
			}
			else if (this.rewardData.GoldReward.Count >= 2 && this.goldReward_1 != null && this.goldReward_2 != null)
			{
				this.goldReward_1.Setup(this.rewardData.GoldReward[0].Key, this.rewardData.GoldReward[0].Value, this.rewardData.id, this.dragObj);
				this.goldReward_1.transform.localPosition = this.pos2.localPosition;
				this.goldReward_2.Setup(this.rewardData.GoldReward[1].Key, this.rewardData.GoldReward[1].Value, this.rewardData.id, this.dragObj);
				this.goldReward_2.gameObject.SetActive(true);
				this.goldReward_1.ShowEffect(EpicGiftManager.instance.CheckCanEarn(this.rewardData.id, true));
				this.goldReward_2.ShowEffect(EpicGiftManager.instance.CheckCanEarn(this.rewardData.id, true));
			}
			// The mask covers rows whose level is above the player's current epic level.
			this.mask.gameObject.SetActive(EpicGiftManager.instance.EpicLevel < this.rewardData.level);
			// Levels divisible by 10 switch to bg_sp. For example, level 20 shows bg_sp at full
			// alpha and hides bg, and level 21 does the reverse.
			bool flag = this.rewardData.level % 10 == 0;
			for (int i = 0; i < this.bg.Length; i++)
			{
				this.bg[i].alpha = (flag ? 0f : 1f);
			}
			for (int j = 0; j < this.bg_sp.Length; j++)
			{
				this.bg_sp[j].alpha = (flag ? 1f : 0f);
			}
		}
		// This sits outside the null check, so the lock overlay updates even without reward data.
		this.lockObj.alpha = ((!EpicGiftManager.instance.isUnLock) ? 1f : 0f);
	}
}
