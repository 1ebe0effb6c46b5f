using System.Collections.Generic;

/// <summary>List helpers of the market's dialogs.</summary>
public static class MarketListExtensions
{
    /// <summary>A copy of the list in random order.</summary>
    public static List<T> RandomSortList<T>(this List<T> list)
    {
        List<T> source = new List<T>(list);
        List<T> result = new List<T>(source.Count);
        while (source.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, source.Count);
            result.Add(source[i]);
            source.RemoveAt(i);
        }
        return result;
    }
}
