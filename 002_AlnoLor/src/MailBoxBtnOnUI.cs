/*
 * Drives the mail button's unread badge. Start subscribes to GameCenter's unread-count callback
 * and asks for the count, and the badge shows whenever that count is above zero.
 */
using UnityEngine;

public class MailBoxBtnOnUI : MonoBehaviour {

    public GameObject Alert;

    public UILabel AlertCountText;

	public void Awake () {
        OnMailCountChanged(0);
	    // Unity calls Start only on an active object, so a button hidden here never subscribes and
	    // never asks for a count.
	    this.gameObject.SetActive(!Application.identifier.Equals("com.lv.supermaket"));
	}

    public void Start()
    {
        GameCenter.Instance.MailNeverReadAmountCallback += OnMailCountChanged;
        GameCenter.Instance.GetNeverReadMailNum();
    }

    public void OnDestroy()
    {
        GameCenter.Instance.MailNeverReadAmountCallback -= OnMailCountChanged;
    }

    void OnMailCountChanged(int obj)
    {
        this.Alert.SetActive(obj > 0);
        this.AlertCountText.text = obj.ToString();
    }
    public void OnClick()
    {
        GameCenter.Instance.ShowEmailPage();    
    }

}
