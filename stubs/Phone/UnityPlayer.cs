// Stand-in for the phone's com.unity3d.player.UnityPlayer: how the phone's SDKs call the game back.
// As on a device, UnitySendMessage queues the message and the engine hands it on the next frame to
// the GameObject of the given name (a hidden "UnityPlayer" object delivers the queue in its Update).
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        static Messages messages;

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            if (messages == null)
            {
                GameObject go = new GameObject("UnityPlayer");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                messages = go.AddComponent<Messages>();
            }
            messages.queue.Enqueue(new string[] { gameObjectName, methodName, message });
        }

        class Messages : MonoBehaviour
        {
            public readonly Queue<string[]> queue = new Queue<string[]>();

            void Update()
            {
                for (int n = queue.Count; n > 0; n--)
                {
                    string[] m = queue.Dequeue();
                    GameObject target = GameObject.Find(m[0]);
                    if (target == null)
                        Debug.LogWarning("UnitySendMessage: no GameObject " + m[0]);
                    else
                        target.SendMessage(m[1], m[2]);
                }
            }
        }
    }
}
