using System;
using System.Collections.Generic;

/// <summary>A product's details as the store reports them; mChargeIndex is its charge id.</summary>
public class SkuDetails
{
    public int mChargeIndex;

    public SkuDetails(Dictionary<string, object> json)
    {
        mChargeIndex = Convert.ToInt32(json["cId"]);
    }
}
