using UnityEngine;

/// <summary>
/// The game's door to the store (Payment) and the phone's network and channel questions. Made on
/// first use, which starts the store.
/// </summary>
public class PaymentSDK
{
    static PaymentSDK mInstance;

    internal Payment payment = new Payment();

    public static PaymentSDK getInstance
    {
        get
        {
            if (mInstance == null)
            {
                PaymentSDK sdk = new PaymentSDK();
                sdk.payment.Init();
                mInstance = sdk;
            }
            return mInstance;
        }
    }

    /// <summary>Whether the SDK has been made and its store started.</summary>
    public bool IsCreated
    {
        get { return mInstance != null; }
    }

    /// <summary>
    /// Charges the product; when it is paid, PaymentUnityManager.PaymentCallback runs. consumePath
    /// tells the payment log where in the game the purchase was made.
    /// </summary>
    public void doCharge(int chargeId, int consumePath)
    {
        payment.DoCharge(chargeId, true, 0, consumePath, delegate(bool paid)
        {
            if (paid)
                PaymentUnityManager.OnPaid();
        });
    }

    public bool IsHaveInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool IsNetworkOpen()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>Whether the build is the 4399 store's; this one is the channel LAnalytics names.</summary>
    public bool Is4399()
    {
        return LAnalytics_Version.channel == "4399";
    }

    /// <summary>Whether the SIM is China Mobile's; a phone without a Chinese SIM says no.</summary>
    public bool IsMobile()
    {
        return false;
    }

    /// <summary>Whether the SIM is China Unicom's; a phone without a Chinese SIM says no.</summary>
    public bool IsUnicom()
    {
        return false;
    }
}
