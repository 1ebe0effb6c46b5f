/*
 * Closes the store panel and opens the welfare dialog on its Month tab.
 */
using UnityEngine;

public class MarketMonthGiftEntrance : MonoBehaviour
{
	public SVDialog WelfareDialog;

	public void OpenWelfareMonth()
	{
		StorePanel.Instance.CloseStorePanel (false);
		GameObject guo = SVUIManager.Instance.OpenDialog (WelfareDialog,false);
		guo.GetComponent<WelfareDialog> ().SetTab (EnumTabType.Month);
	}
}
