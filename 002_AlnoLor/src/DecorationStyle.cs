/*
 * Holds the label, sprite and lock references for one decoration entry. It forwards a click to the
 * listener's onClick, passing its own GameObject.
 */
using UnityEngine;

public class DecorationStyle : MonoBehaviour {

    public UILabel Title;
    public UILabel Describe;
    public UISprite Icon;
    public UIEventListener listener;

    public UISprite UnlockIcon;
    public UILabel UnlockLabel;
    public UISprite UnlockBg;

    public GameObject Lock;

    public void Click()
    {
        // onClick must already hold a handler, because invoking an unassigned delegate throws.
        this.listener.onClick(this.gameObject);
    }
}
