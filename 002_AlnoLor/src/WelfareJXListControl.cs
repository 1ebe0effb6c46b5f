/*
 * Makes a set of gift dialogs behave as single-choice options that drive one shared dialog. SetUp
 * hooks each option's click and selects a random option first. SelectItem lights only the chosen
 * option's first OverrideListItem, copies its price text to the shared buy label and points the
 * shared buy button's message target at it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WelfareJXListControl : MonoBehaviour
{
	private List<WelfareGiftPackageDialog> _wgpds;

	private WelfareGiftPackageDialog _dialog;

	public void SetUp(List<WelfareGiftPackageDialog> wgpds, WelfareGiftPackageDialog welfareGiftPackageDialog)
	{
		this._wgpds = wgpds;
		this._dialog = welfareGiftPackageDialog;
		foreach (WelfareGiftPackageDialog current in wgpds)
		{
			current.GetComponent<UIEventListener>().onClick += delegate(GameObject go)
			{
				this.SelectItem(go.GetComponent<WelfareGiftPackageDialog>());
			};
		}
		// Random.Range with int arguments excludes the upper bound, so index runs from 0 to
		// Count-1, and an empty list throws an ArgumentOutOfRangeException.
		int index = UnityEngine.Random.Range(0, wgpds.Count);
		this.SelectItem(wgpds[index]);
	}

	private void SelectItem(WelfareGiftPackageDialog welfareGiftPackageDialog)
	{
		foreach (WelfareGiftPackageDialog current in this._wgpds)
		{
			bool active = current == welfareGiftPackageDialog;
			current.GetComponent<WelfareAdditionInfo>().OverrideListItem[0].SetActive(active);
			if (active)
			{
				this._dialog.btn_buy_label.text = current.btn_buy_label.text;
				this._dialog.buy_obj.GetComponent<UIButtonMessage>().target = current.gameObject;
			}
		}
	}
}
