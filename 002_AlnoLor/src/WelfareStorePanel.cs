/*
 * Fills a grid with store entries for one store type, replacing any earlier entries each time.
 */
using UnityEngine;
using System.Collections.Generic;

public class WelfareStorePanel : MonoBehaviour {

	public storeType storeType;
	public GameObject storeItemPrefab;
	public UIGrid grid;
	public GameObject hitZone;

	public void Init(storeType _storeType){
		this.storeType = _storeType;
		List<StoreCurrency> storeList = new List<StoreCurrency>();
		foreach (StoreCurrency storeCurrency in IAPManager_New.Instance.StoreCurrencyList) {
			// The welfare store shows tab 6 and any other type shows tab 5; only entries whose
			// type is "normal" are listed.
			int type = storeType == storeType.WelfareStoreType ? 6 : 5;
			if (storeCurrency.tab == type && storeCurrency.type.Equals("normal")) {
				storeList.Add (storeCurrency);
			}
		}
		CreateStoreItem (storeList);
	}

	public void CreateStoreItem(List<StoreCurrency> dicList) {
		ClearGrid();
		foreach (StoreCurrency dic in dicList) {

			// Each entry is created under the grid and given its data, and its UI events are
			// forwarded to hitZone.
			GameObject tempStoreItem = NGUITools.AddChild(grid.gameObject, storeItemPrefab);
			WelfareStoreItem storeItem = tempStoreItem.GetComponent<WelfareStoreItem>();
			storeItem.SetData(dic);

			UIForwardEvents cacheItemForwardEvents = tempStoreItem.GetComponent<UIForwardEvents>();
			cacheItemForwardEvents.target = hitZone;
		}
	}

	public void ClearGrid() {
		// The loop always takes the first child, so it ends only because each destroyed child
		// leaves the grid right away.
		while (grid.transform.childCount > 0) {
			NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
		}
	}

}
