/*
 * Picks one element at random, with a chance proportional to its weight, as an extension on any
 * sequence of weighted items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public static class WeightForProbabilityHelper
{

    public static T GetOneRandomItemByWeight<T>(this IEnumerable<T> items) where T : IWeightForProbability
    {
        var totalWeightN = 0f;

        foreach (var info in items)
        {
            totalWeightN += info.getWeight();
        }

        // Example: with weights 1 and 3, a rand of 2.5 passes the first running total (1) and
        // stops at 4, returning the second item. An empty sequence returns default.
        var rand = UnityEngine.Random.Range(0f, totalWeightN);
        var totalWeightNRecord = 0f;
        foreach (var info in items)
        {
            totalWeightNRecord += info.getWeight();
            if (rand <= totalWeightNRecord)
            {
                return info;
            }
        }
        return default(T);
    }
}
