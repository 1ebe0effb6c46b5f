/*
 * Replaces cached world chat with a fresh batch. It clears ChatManager's data, reads a byte count
 * (0 to 255) of self-deserializing ChatMsg records and adds each, then reselects the world chat
 * view if it is showing.
 */
using UnityEngine;
using LTNet;

namespace AlnoLor
{
	public class WorldChatCacheMessageResponse : LTNet.Response
	{
		public WorldChatCacheMessageResponse()
		{

		}

		public override void Deserialize(LTNet.DataStream reader)
		{
			ChatManager.Instance.ClearChatData();

			int chatCnt = reader.ReadByte();
			for (int i = 0; i < chatCnt; ++i)
			{
				ChatMsg msg = new ChatMsg();
				msg.Deserialize(reader);
				ChatManager.Instance.AddWorldChat(msg, true, true);
			}

			if (WorldChatScript.instance != null &&
				WorldChatScript.instance.IsWorldChatActive() &&
				WorldChatScript.instance.gameObject.activeInHierarchy)
			{
				WorldChatScript.instance.Select();
			}
		}
	}
}
