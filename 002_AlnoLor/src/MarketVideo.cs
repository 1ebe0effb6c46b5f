/*
 * Plays a rewarded video through GMGSDKAssist and counts plays per day in PlayerPrefs. Each
 * completed play runs the caller's action and then raises OnVideoPlayed. Every subscribed video
 * button then hides itself once 10 plays have been counted for the day.
 */
using System;
using UnityEngine;

public class MarketVideo : MonoBehaviour
{
    public static event Action OnVideoPlayed;

    static int videoCount
    {
        get
        {
            // The key includes today's date, so a new day reads a fresh key and starts from 0.
            return PlayerPrefs.GetInt("marketvideo" + DateTime.Today.Date.ToString(), 0);
        }
        set
        {
            PlayerPrefs.SetInt("marketvideo" + DateTime.Today.Date.ToString(), value);
        }
    }

    private static void PlayVideoSuccess()
    {
        videoCount++;

        if (null != OnVideoPlayed)
        {
            OnVideoPlayed();
        }
        SuperMarketMgr.Instance.VideoNum++;
		System.GC.Collect();
    }

    public static void PlayVideo(Action call)
    {
		// The platform and store decide whether the first argument is -3 or -6. In every branch,
		// the caller's action runs before the count is raised.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
           GMGSDKAssist.ShowCommonDomobVideo(-3, () =>
           {
                call();
				PlayVideoSuccess();
           },string.Empty);
		}
        else
        {
            if (GoogleSymble.isGoogle)
            {
                GMGSDKAssist.ShowCommonDomobVideo(-3, () =>
                {
                    call();
				    PlayVideoSuccess();
                }, string.Empty);
            }
            else
            {
                GMGSDKAssist.ShowCommonDomobVideo(-6, () =>
                {
                    call();
				    PlayVideoSuccess();
                }, string.Empty);
            }
        }  
    }

    void Start()
    {
        OnVideoPlayed += UpdateActive;
        UpdateActive();
    }

    public void OnDestroy()
    {
        OnVideoPlayed -= UpdateActive;
    }
    private void UpdateActive()
    {
        // The button stays visible while fewer than 10 videos have been played today.
        gameObject.SetActive(videoCount < 10); 
    }
}
