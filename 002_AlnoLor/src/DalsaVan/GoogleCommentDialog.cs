/*
 * A rating-prompt dialog. Both buttons store PlayerPrefs "GoogleComment" = 1 and close the dialog;
 * OnGP also fires OnGPCallback and calls GMGSDK.jumpToGP. Start disperses the market HUD, and
 * OnDestroy restores the HUD only when no other dialog is still open.
 */
using UnityEngine;
using System;

namespace DalsaVan
{
    public class GoogleCommentDialog : MonoBehaviour
    {
        public Action OnGPCallback;
        public Action OnDestroyCallback;

        public void OnComplaint()
        {
            PlayerPrefs.SetInt("GoogleComment", 1);
            SVUIManager.Instance.CloseDialog(gameObject, false, false);
            
        }

        public void OnGP()
        {
            if (OnGPCallback != null)
                OnGPCallback();
            PlayerPrefs.SetInt("GoogleComment", 1);
            GMGSDK.jumpToGP();
            SVUIManager.Instance.CloseDialog(gameObject, false, false);
        }

        private void Start()
        {
            MarketHudTween.RaiseTween(HUDTweenType.disperse);
        }

        private void OnDestroy()
        {
            if (OnDestroyCallback != null)
            {
                OnDestroyCallback();
            }
            if (!SVUIManager.Instance.AnyOpenDialogs())
            {
                MarketHudTween.RaiseReset(HUDTweenType.disperse);
            }
        }
    }
}
