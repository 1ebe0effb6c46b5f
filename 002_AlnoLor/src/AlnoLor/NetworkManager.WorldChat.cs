using LTNet;
using LTNet.NetMessages;

namespace AlnoLor
{
    public partial class NetworkManager
    {
        static partial void RegisterWorldChat(MessageFactory messages)
        {
            messages.Register<WorldChatCacheMessageResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, WORLD_CHAT_CACHE_RESP);
        }
    }
}
