using LTNet;
using LTNet.NetMessages;

namespace AlnoLor
{
    public partial class NetworkManager
    {
        static partial void RegisterGame(MessageFactory messages)
        {
            messages.Register<LiteResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, NetProtocols.GAME_NETLOGIC_REQ);
            messages.Register<ChatResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, CHAT_RESP);
            messages.Register<ChatBroardcastResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, CHAT_BROADCAST_RESP);
            messages.Register<WorldChatCacheMessageResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, WORLD_CHAT_CACHE_RESP);
        }
    }
}
