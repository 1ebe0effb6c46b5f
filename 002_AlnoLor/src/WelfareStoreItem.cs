/*
 * Shows one purchasable store entry and handles its purchase. SetData fills the icon, price and
 * reward labels from a StoreCurrency. Icons that must be downloaded come from a bundle, and
 * loadcompelete then sets the icon and swaps the reward sprites. A buy click registers this item
 * as the payment callback and starts the charge; each granted item is then shown as a doober that
 * starts at the entry.
 */
using UnityEngine;
using DalsaVan;
using System;

/// <summary>
/// 店面的每个商品
/// </summary>
public class WelfareStoreItem : MonoBehaviour {

    public UISprite awardIcon;
    public UILabel awardNum;
    public UISprite sendIcon;
    public UILabel sendNum;
    public UISprite icon;
    public UILabel priceLabel;
    private static Action onDownloaded;
    private StoreCurrency storeCurrency;
    /// <summary>
    /// Bundle id used for downloaded icons; it is also passed as the atlas name when the sprite is
    /// set after loading.
    /// </summary>
    string NewIconsName = "chaoshiUI";

    public void SetData(StoreCurrency _storeCurrency) {
        
        storeCurrency = _storeCurrency;

        // Downloaded icons are set later in loadcompelete, and until then the icon keeps its
        // current sprite.
        if (storeCurrency.isNeedDownload) {
            Bundle bundle = BundleDataManager.getBundleById(NewIconsName);
            //加载资源
            StartLoader.Instance.LoadAssetFromLocal(bundle.assetname, bundle.androidbundle, loadprocess, loadcompelete, OnLoadassetError);
        } else {
            icon.spriteName = storeCurrency.icon;
            icon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(storeCurrency.icon, null);
            if (icon.GetAtlasSprite() == null) {
            }
            icon.MakePixelPerfect();
        }

        if (priceLabel != null) {			
			// The currency symbol depends only on GoogleSymble.isGoogle, and the price value is
			// appended as is.
			if (GoogleSymble.isGoogle) {
                priceLabel.text = "$" + storeCurrency.price;
            } else {
                priceLabel.text = "￥" + storeCurrency.price;
            }
        }
        // desc[0] is shown in awardNum and desc[2] in sendNum. If desc[1] is "钻" the sprites
        // become "key", otherwise "coin". Each field is read only when the array is long enough.
        if (awardIcon != null && storeCurrency.desc.Length > 1) {
            awardIcon.spriteName = storeCurrency.desc[1] == "钻" ? "key" : "coin";
        }
        if (sendIcon != null && storeCurrency.desc.Length > 1) {
            sendIcon.spriteName = storeCurrency.desc[1] == "钻" ? "key" : "coin";
        }
        if (sendNum != null && storeCurrency.desc.Length > 2) {
            if (LanguageMgr.Instance.CurLanguageType == SystemLanguage.Chinese) {
                sendNum.text = String.Format("{0}", storeCurrency.desc[2]);
            } else {
                sendNum.text = String.Format("{0}", storeCurrency.desc[2]);
            }
        }
        // awardNum shows desc[0], but only when desc has at least two entries.
        if (awardNum != null && storeCurrency.desc.Length > 1) {
            awardNum.text = storeCurrency.desc[0];
        }
        
    }

    void loadprocess(float obj) {
    }

    void OnLoadassetError(string str) {
    }

    void loadcompelete(GameObject obj) {

        // The downloaded atlas is shared through SocialNet.Instance.LoadedAtlas. The first
        // completed load stores it, and later loads only make sure it appears once in
        // SVUIManager's atlas list.
        if (SocialNet.Instance.LoadedAtlas != null) {
            if (!SVUIManager.Instance.Atlases.Contains(SocialNet.Instance.LoadedAtlas)) {
                SVUIManager.Instance.Atlases.Add(SocialNet.Instance.LoadedAtlas);
            }

        } else {
            UIAtlas atlas = obj.GetComponent<UIAtlas>();
            SocialNet.Instance.LoadedAtlas = atlas;

            SVUIManager.Instance.Atlases.Add(SocialNet.Instance.LoadedAtlas);
        }

        // With the atlas registered, the icon sprite is looked up by name in the bundle's atlas,
        // and the icon moves to the "StoreShow1" layer.
        icon.SetSprite(storeCurrency.icon, false, true, false, NewIconsName);
        icon.gameObject.layer = LayerMask.NameToLayer("StoreShow1");
        icon.MakePixelPerfect();

        // These reward sprites replace the "key" and "coin" sprites chosen in SetData.
        if (awardIcon != null && storeCurrency.desc.Length > 1) {
            awardIcon.spriteName = storeCurrency.desc[1] == "钻" ? "zuanshi1" : "jingbi1";
        }
        if (sendIcon != null && storeCurrency.desc.Length > 1) {
            sendIcon.spriteName = storeCurrency.desc[1] == "钻" ? "zuanshi1" : "jingbi1";
        }
    }

    public void OnBuyBtnClick() {
        // The callback slot is a single static field, so only the most recently clicked item
        // receives the next payment result.
        PaymentUnityManager.PaymentCallback = OnPaymentCallback;
        PaymentSDK.getInstance.doCharge(storeCurrency.payid, 1);
    }

    // 支付后回调
    public void OnPaymentCallback() {
        // Every item in the purchase is granted with its amount, each starting at this entry's
        // position.
        foreach (StoreCurrency.Item item in storeCurrency.items) {
            CollectAward(item.key, item.amount, transform.position);
        }
    }

    private void CollectAward(string item, int count, Vector3 pos) {

        // The doober is created at the origin and then moved to the entry's x and y, with z fixed
        // at -2.
        SVDoober doober = SVUIManager.Instance.CreateDooberForResource(item, count, Vector3.zero,
            0f, 0, true).GetComponent<SVDoober>();
        doober.inStoreBuy = true;

        doober.inMarketHud = true;
        doober.transform.position = new Vector3(pos.x, pos.y, -2);
        doober.PauseTime = 1f;
        doober.DisperseOnMap = false;
        doober.EnableDooberSize = true;
        doober.DefaultPaticleName = "Doober_Sparkle_01";
        doober.sysLanguage = LanguageMgr.Instance.CurLanguageType;
        // When the doober's reachOutAction runs, the user data is saved and sent.
        doober.reachOutAction = () => {
            SVGameManager.Instance.SaveUserBlob(true);
            SocialNet.SendUserInfo();
        };
    }

}
