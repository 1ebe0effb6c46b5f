using System;

/// <summary>
/// Holds what the game wants done when the charge it starts is paid. PaymentSDK calls it once on a
/// paid charge and then lets it go; an unpaid charge leaves it in place.
/// </summary>
public static class PaymentUnityManager
{
    public static Action PaymentCallback;

    internal static void OnPaid()
    {
        Action callback = PaymentCallback;
        PaymentCallback = null;
        if (callback != null)
            callback();
    }
}
