using LTNet;
using LTNet.NetMessages;
using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// Holds the game's socket link and hands its messages to the game each frame. Lives on the
    /// main scene; each part of the game registers the responses it reads, by protocol and id.
    /// </summary>
    public partial class NetworkManager : MonoBehaviour
    {
        // Message ids of the server's answers (the requests' own ids where one answers one).
        public const ushort CHAT_RESP = 0xcc;
        public const ushort CHAT_BROADCAST_RESP = 0xee;
        public const ushort WORLD_CHAT_CACHE_RESP = 0xef;
        public const ushort FAMILY_CHAT_RESP = 0x30;
        public const ushort FAMILY_CREATION_RESP = 0x31;
        public const ushort FAMILY_LIST_RESP = 0x32;
        public const ushort FAMILY_HINT_RESP = 0x33;
        public const ushort FAMILY_INFO_RESP = 0x34;
        public const ushort FAMILY_MEMBER_RESP = 0x35;
        public const ushort FAMILY_REDPACK_RESP = 0x36;
        public const ushort FAMILY_TASK_RESP = 0x37;
        public const ushort PARK_LOTS_RESP = 0x38;
        public const ushort RANKING_RESP = 0x39;

        private static Connector connector;

        public static Connector Connector
        {
            get { return connector; }
        }

        private void Awake()
        {
            if (connector != null)
            {
                return;
            }
            connector = new Connector();
            byte p = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
            connector.Messages.Register<ChatResponse>(p, CHAT_RESP);
            connector.Messages.Register<ChatBroardcastResponse>(p, CHAT_BROADCAST_RESP);
            RegisterLogin(connector.Messages);
            RegisterGame(connector.Messages);
            RegisterWorldChat(connector.Messages);
            RegisterFamily(connector.Messages);
        }

        static partial void RegisterLogin(MessageFactory messages);
        static partial void RegisterGame(MessageFactory messages);
        static partial void RegisterWorldChat(MessageFactory messages);
        static partial void RegisterFamily(MessageFactory messages);

        private void Update()
        {
            connector.Update();
        }
    }
}
