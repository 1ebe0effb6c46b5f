using UnityEngine;

/// <summary>A kind tab of the storehouse panel: a tap lists the goods of its kind in the menu.</summary>
public class StoreHouseMenuTab : MonoBehaviour
{
    public int kind;

    void OnClick()
    {
        StoreHousePanel.instance.UpdateItemForType(kind);
    }
}
