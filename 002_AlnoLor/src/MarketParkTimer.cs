/*
 * Counts elapsed seconds into parkTimes, one per second through a coroutine, until the count
 * reaches the maximum passed to ParkTimer, and sets isUpdate once counting starts.
 */
using System.Collections;
using UnityEngine;

public class MarketParkTimer : MonoBehaviour
{
    protected int parkTimes = 0;
    protected bool isUpdate = false;

    public void ParkTimer(int parkTimeMax)
    {
        StartCoroutine(timeDelay(parkTimeMax));
        isUpdate = true;
    }

    IEnumerator timeDelay(int parkTimeMax)
    {
        while (parkTimes < parkTimeMax)
        {
            yield return new WaitForSeconds(1f);
            ++parkTimes;
        }
    }
}
