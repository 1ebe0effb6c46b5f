/*
 * Creates one socket Connector for the whole process and pumps it every frame. For each protocol
 * and message id, it registers the Response class that reads that incoming message. The connector
 * is static, so it outlives this component; a later NetworkManager finds it already set and
 * registers nothing. Only the login answer and FM messages get handlers, and both forward to
 * SocketManager. Every other registration only lets MessageFactory build and read the response.
 */
using LTNet;
using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// Holds the game's socket link and hands its messages to the game each frame. Lives on the
    /// main scene; it knows which response reads each message the server sends, by protocol and id.
    /// </summary>
    public class NetworkManager : MonoBehaviour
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
        public const ushort FM_MESSAGE_RESP = 0x50;

        /// <summary>
        /// Static, so every NetworkManager and every caller of the Connector property share the
        /// same link and the same registrations.
        /// </summary>
        private static Connector connector;

        public static Connector Connector
        {
            get { return connector; }
        }

        private void Awake()
        {
            // Registration runs once per process; a later instance keeps the existing connector
            // and its registrations untouched.
            if (connector != null)
            {
                return;
            }
            connector = new Connector();
            // The gate's answer to LoginRequest: success moves SocketManager on to the game logic
            // server's login.
            connector.Messages.Register<LoginResponse>(NetProtocols.MESSAGE_PROTOCOL, NetProtocols.LOGIN_GAME_REQ, r =>
            {
                if (SocketManager.Instance != null)
                {
                    // Only mResult 0 counts as success; any other code reports a failed login.
                    // Without a SocketManager the answer is read and then dropped.
                    SocketManager.Instance.SetConnectResult(r.mResult == 0 ? SocketManager.CON_SUCCESS_LOGIN : SocketManager.CON_FAIL_LOGIN);
                }
            });
            // A registration key is protocol plus id, so the same id under MESSAGE_PROTOCOL would
            // be a different message from the stateless ones below.
            byte p = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
            // These registrations pass no handler, so MessageFactory.Handle only creates and
            // deserializes the response; nothing here runs after it.
            connector.Messages.Register<LiteResponse>(p, NetProtocols.GAME_NETLOGIC_REQ);
            connector.Messages.Register<ChatResponse>(p, CHAT_RESP);
            connector.Messages.Register<ChatBroardcastResponse>(p, CHAT_BROADCAST_RESP);
            connector.Messages.Register<WorldChatCacheMessageResponse>(p, WORLD_CHAT_CACHE_RESP);
            connector.Messages.Register<FamilyChatResponse>(p, FAMILY_CHAT_RESP);
            connector.Messages.Register<FamilyCreationResponse>(p, FAMILY_CREATION_RESP);
            connector.Messages.Register<FamilyGetListResponse>(p, FAMILY_LIST_RESP);
            connector.Messages.Register<FamilyHintResponse>(p, FAMILY_HINT_RESP);
            connector.Messages.Register<FamilyInfoResponse>(p, FAMILY_INFO_RESP);
            connector.Messages.Register<FamilyMemberInfoResponse>(p, FAMILY_MEMBER_RESP);
            connector.Messages.Register<FamilyRedPackResponse>(p, FAMILY_REDPACK_RESP);
            connector.Messages.Register<FamilyTaskResponse>(p, FAMILY_TASK_RESP);
            connector.Messages.Register<MarketParkLotsResponse>(p, PARK_LOTS_RESP);
            connector.Messages.Register<RankingResponse>(p, RANKING_RESP);
            connector.Messages.Register<FmMessageResponse>(p, FM_MESSAGE_RESP, r =>
            {
                // The handler receives the base Response; the cast holds because this key only
                // ever creates FmMessageResponse.
                FmMessageResponse m = (FmMessageResponse)r;
                if (SocketManager.Instance != null)
                {
                    SocketManager.Instance.Receive(m.srcId, m.dstId, m.type, m.content);
                }
            });
        }

        private void Update()
        {
            // Runs the connect results and received messages that the connector's background
            // threads queued, here on the main thread. Every NetworkManager instance pumps the
            // same shared connector.
            connector.Update();
        }
    }
}
