/*
 * Disperses the market HUD on wake, pushes the dialog scrim back to z 500, and restores the HUD on
 * destroy only when no other dialogs are queued.
 */
using UnityEngine;

public class MarketDiscountGiftsDialog : MonoBehaviour
{
	void Awake()
	{
		MarketHudTween.RaiseTween(HUDTweenType.disperse);
	}

	void Start()
	{
		this.GetComponent<SVDialog>().dialogScrim.transform.localPosition = new Vector3(0f, 0f, 500f);
	}

	void OnClose()
	{
		SVUIManager.Instance.CloseDialog(gameObject, false, false);
	}

	void OnDestroy()
	{
		if(DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
		{
			MarketHudTween.RaiseReset(HUDTweenType.disperse);
		}
	}
}
