/*
 * Drives the phone SDK wrappers for billing, video ads, local reminders and analytics through the
 * engine loop, and checks what reaches the phone-side stubs. Each test first reads a count or a
 * total and then asserts on the change, because the stubs' lists and GMGSDK.TotalPay carry over
 * between tests. Billing reports success only while PayForTests is set. The paid test clears that
 * flag in a finally block, so a failing assert cannot leave later tests paid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using PhoneBilling = com.games.gp.sdks.pay.Payment;
using PhoneAnalytics = com.games.gp.sdks.applog.AppLog;

/// <summary>
/// Tests in the xUnit "engine" collection never run in parallel with each other, and every test
/// class here shares the engine's static state.
/// </summary>
[Collection("engine")]
public class SdkTests : IDisposable
{
    /// <summary>
    /// Each instance uses its own temp folder as persistent data. Dispose resets the engine and
    /// deletes the folder, so nothing saved survives into the next test.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));

    public SdkTests()
    {
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
    }

    [Fact]
    public void ChargeReachesBillingAndComesBackUnpaid()
    {
        float total = GMGSDK.TotalPay;
        int charges = PhoneBilling.Charges.Count;
        bool paid = false;
        PaymentUnityManager.PaymentCallback = () => paid = true;

        // PayForTests is not set here, so the charge reaches billing but is never paid. The
        // callback stays false and TotalPay stays unchanged.
        PaymentSDK.getInstance.doCharge(33, 1);
        EngineLoop.Frame(0.02f);

        Assert.Equal(charges + 1, PhoneBilling.Charges.Count);
        Assert.Contains("\"cId\":\"33\"", PhoneBilling.Charges[charges]);
        Assert.False(paid);
        Assert.Equal(total, GMGSDK.TotalPay);
        PaymentUnityManager.PaymentCallback = null;
    }

    [Fact]
    public void PaidMonthlyChargeRunsCallbackOnceAddsPriceAndCountsAsValid()
    {
        float total = GMGSDK.TotalPay;
        int calls = 0;
        bool valid = false;
        PhoneBilling.PayForTests = true;
        try
        {
            PaymentUnityManager.PaymentCallback = () => calls++;
            // Both charges of id 30 go out in the same frame. Each adds its 4.99 price, so the
            // total rises by 9.98, compared to 3 decimals because of float sums, while the
            // callback runs only once.
            PaymentSDK.getInstance.doCharge(30, 1);
            PaymentSDK.getInstance.doCharge(30, 1);
            EngineLoop.Frame(0.02f);
            GMGSDK.CheckMonthValidate(30, v => valid = v);
            EngineLoop.Frame(0.02f);
        }
        finally
        {
            PhoneBilling.PayForTests = false;
        }
        Assert.Equal(1, calls);
        Assert.Equal(total + 2 * 4.99f, GMGSDK.TotalPay, 3);
        Assert.True(valid);
    }

    [Fact]
    public void VideoRewardIsNotGivenWhenThePhoneHasNoAd()
    {
        bool rewarded = false;

        GMGSDKAssist.ShowCommonDomobVideo(-3, () => rewarded = true, string.Empty);
        EngineLoop.Frame(0.02f);

        Assert.False(rewarded);
        Assert.False(GMGSDKAssist.shouldHaveVideo());
    }

    [Fact]
    public void FirstLoadOfTheDaySetsTheTwoDailyReminders()
    {
        int before = LT.Zdk.LTLocalNotifications.scheduled.Count;

        EngineLoop.LoadScene("Main");
        // Steps at most 30 frames of 0.1 s and stops once two new reminders exist. GetRange then
        // keeps only the entries added by this load, expected at 12:00 and 20:00 today.
        for (int i = 0; i < 30 && LT.Zdk.LTLocalNotifications.scheduled.Count < before + 2; i++)
            EngineLoop.Frame(0.1f);

        List<LT.Zdk.LTLocalNotifications.Notification> set = LT.Zdk.LTLocalNotifications.scheduled.GetRange(before, LT.Zdk.LTLocalNotifications.scheduled.Count - before);
        Assert.Equal(2, set.Count);
        Assert.Equal(DateTime.Today.AddHours(12), set[0].time);
        Assert.Equal(DateTime.Today.AddHours(20), set[1].time);
        Assert.NotEqual(set[0].title, set[1].title);
        Assert.Equal(new List<int> { set[0].id, set[1].id }, MarketNotifyManager.instance.pushFixedIDs);
    }

    [Fact]
    public void PageLogReachesAnalyticsWithKeyAndValue()
    {
        LogAnalyticsManager logs = new GameObject("Analytics").AddComponent<LogAnalyticsManager>();
        // The expected payload uses the same float-to-string formatting as the value the game
        // sends.
        string pay = GMGSDK.TotalPay.ToString();

        logs.SendShowPageLog(7, true);

        Assert.Contains(new KeyValuePair<string, string>("showPage", "{\"page\":\"7\",\"pay\":\"" + pay + "\"}"), PhoneAnalytics.Events);
    }
}
