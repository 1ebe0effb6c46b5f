/*
 * Shows a badge with the number of pending messages from AwardNetAssist.MsgNums. It starts hidden
 * and refreshes whenever either callback is invoked.
 */
using System.Collections.Generic;
using UnityEngine;

public class SystemMsgAlert : MonoBehaviour
{
    public GameObject alert;
    public UILabel lblAlertNum;

    void Start()
    {
        alert.SetActive(false);
    }

    void AlertUpdateCallback()
    {
        updateMsg();
    }

    void ReceiveAwarkMessageCallback(List<MessageAwardInfo> obj)
    {
        updateMsg();
    }

    void OnDestroy()
    {
    }

    private void updateMsg()
    {
        if (alert != null && lblAlertNum != null)
        {
            int nums = AwardNetAssist.MsgNums;
            // A count of zero or less hides the badge; otherwise the count is shown.
            if (nums > 0)
            {
                alert.SetActive(true);
                lblAlertNum.text = nums.ToString();
            }
            else
            {
                alert.SetActive(false);
            }
        }
    }
}
