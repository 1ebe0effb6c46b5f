using UnityEngine;

/// <summary>
/// The GameObject named "GMGSDK" that the phone's SDK calls back: the store reports there, as it
/// starts, its orders paid and not yet delivered (OnMissOrder, a JSON object of charge id to count).
/// </summary>
public class GMGSDKCallback : MonoBehaviour
{
    void OnMissOrder(string orders)
    {
        GMGSDK.RaiseMissOrder(orders);
    }
}
