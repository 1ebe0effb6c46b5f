/*
 * Shows or hides the epic gift entry object (target) according to the market prize level. The
 * entry is shown once curPriseLevel reaches EpicGiftManager.OpenLevel and the event has not ended,
 * and hidden in every other case. The check runs on enable, on each prize-level notification and
 * after saved entities finish loading. Each time target goes from hidden to shown, a
 * CurPriseLevelReach record goes to the manager. OpenWindow waits until no dialog is open, then
 * opens the buy window with the HUD dispersed and restores the HUD when that window closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class EpicGiftShow : MonoBehaviour
{
	public GameObject target;
	private bool needOpenWindow;
	private Coroutine coroutine;
	private void OnEnable()
	{
		MarketNotifications.MarketPriseLevel += new MarketNotifications.MarketPriseLevelHandler(this.MarketPriseLevelCallback);
		// The save's level is checked again once it has loaded (the entry is enabled before that).
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnGameLoaded;
		// The handler ignores its argument, so 0 is passed only to run the check now.
		this.MarketPriseLevelCallback(0);
		if (EpicGiftManager.OpenLevel > DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel)
		{
			this.needOpenWindow = true;
		}
	}
	private void OnDisable()
	{
		MarketNotifications.MarketPriseLevel -= new MarketNotifications.MarketPriseLevelHandler(this.MarketPriseLevelCallback);
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnGameLoaded;
		if (this.coroutine != null)
		{
			base.StopCoroutine(this.coroutine);
		}
	}
	private void OnGameLoaded()
	{
		this.MarketPriseLevelCallback(0);
	}
	private void MarketPriseLevelCallback(int level)
	{
		if (EpicGiftManager.OpenLevel <= DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel)
		{
			if (!EpicGiftManager.instance.IsEnd)
			{
				// The task is recorded only when target goes from hidden to shown. Repeated level
				// notifications while it is visible therefore record nothing more.
				if (!this.target.activeSelf)
				{
					this.target.SetActive(true);
					EpicGiftManager.instance.RecordTask((int)RecordType.CurPriseLevelReach, 0);
				}
			}
			else
			{
				this.target.SetActive(false);
			}
		}
		else
		{
			this.target.SetActive(false);
		}
	}
	private IEnumerator OpenWindow()
	{
		while (true)
		{
			// While any dialog is open, the check repeats once per frame at the end of the frame.
			if (SVUIManager.Instance.AnyOpenDialogs())
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				MarketHudTween.RaiseTween(HUDTweenType.disperse, null);
				GameObject gameObject = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"), false);
				EpicGiftBuyWindow window = gameObject.GetComponent<EpicGiftBuyWindow>();
				// The buy window calls this when it closes, which undoes the dispersal raised just
				// before it opened.
				window.closeCallBack = delegate
				{
					MarketHudTween.RaiseReset(HUDTweenType.disperse, null);
				};
				break;
			}
		}
	}
}
