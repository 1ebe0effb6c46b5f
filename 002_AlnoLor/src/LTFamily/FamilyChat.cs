using System.Collections.Generic;
using UnityEngine;

namespace LTFamily
{
    /// <summary>
    /// The family chat window: the messages, the red packet being looked at and which packets the
    /// player already claimed.
    /// </summary>
    public class FamilyChatScript : MonoBehaviour
    {
        public static FamilyChatScript instance;

        public UILabel chatLabel;
        public UILabel enterShowLabel;
        public GameObject redPacketTitle;

        public FamilyRedPack mRedPacketInfo = new FamilyRedPack();
        public Dictionary<FamilyRedPack, bool> hasGetted = new Dictionary<FamilyRedPack, bool>();

        void Awake()
        {
            instance = this;
        }

        void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (FamilyChatManager.Instance != null)
            {
                foreach (ChatMsg msg in FamilyChatManager.Instance.mFamilyChats)
                {
                    sb.Append(msg.srcName).Append(": ").Append(msg.msg).Append('\n');
                }
            }
            chatLabel.text = sb.ToString();
        }

        /// <summary>
        /// A member entered the family with an entrance show (UI module 0x2f0).
        /// </summary>
        public static void SEnterShow(string name, string show)
        {
            if (instance != null)
            {
                instance.enterShowLabel.text = name;
                instance.enterShowLabel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The family welfare page; it counts its timers from the server time the server sends with it.
    /// </summary>
    public class FamilyWelfarerContent : MonoBehaviour
    {
        public static FamilyWelfarerContent instance;

        public long mServertime;

        void Awake()
        {
            instance = this;
        }
    }
}
