using System;
using UnityEngine;

namespace LTFamily
{
    /// <summary>
    /// Waiting tip shown while a socket request is out. The response handlers report to the open
    /// tip: finishCallback gets the code they handled, and timeoutCallback runs when no answer
    /// came in time (FamilyHelper). ShowTip turns it into a message the player closes.
    /// </summary>
    public class FamilyNetTip : MonoBehaviour
    {
        public static FamilyNetTip instance;

        public GameObject spinner;
        public UILabel tipLabel;

        public Action<int> finishCallback;
        public Action timeoutCallback;

        public static void Open()
        {
            if (instance == null && SVUIManager.Instance != null)
            {
                SVDialog prefab = Resources.Load<SVDialog>("ui-prefabs-f2m/FamilyNetTip");
                instance = SVUIManager.Instance.OpenDialog(prefab).GetComponent<FamilyNetTip>();
            }
            if (instance != null)
            {
                instance.spinner.SetActive(true);
                instance.tipLabel.gameObject.SetActive(false);
            }
        }

        public static void ShowTip(bool show, string tip)
        {
            Open();
            if (instance != null)
            {
                instance.spinner.SetActive(false);
                instance.tipLabel.gameObject.SetActive(show);
                instance.tipLabel.text = tip;
            }
        }

        public static void Close()
        {
            if (instance != null && SVUIManager.Instance != null)
            {
                SVUIManager.Instance.CloseDialog(instance.gameObject);
            }
            instance = null;
        }

        private void OnClose()
        {
            Close();
        }
    }
}
