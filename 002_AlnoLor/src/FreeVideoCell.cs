using UnityEngine;

/// <summary>One prize of the free-video dialog: the item and how many.</summary>
[System.Serializable]
public class FreeVideoAward
{
    public string item;
    public int count;
}

/// <summary>A card of the free-video dialog; tapping a closed card collects the day's prize.</summary>
public class FreeVideoCell : MonoBehaviour
{
    public Animation cellanim;
    public UILabel clickLable;
    public UISprite itemSprite;
    public UILabel label;
    public GameObject labelParent;
    [HideInInspector]
    public bool open;

    void OnClick()
    {
        if (open) return;
        FreeVideoDialog dialog = GetComponentInParent<FreeVideoDialog>();
        if (dialog != null)
        {
            dialog.Collect(this);
            return;
        }
        FreeVideoDialogWithAwardForFirst first = GetComponentInParent<FreeVideoDialogWithAwardForFirst>();
        if (first != null) first.Collect(this);
    }
}
