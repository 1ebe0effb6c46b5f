using LTNet;
using LTNet.NetMessages;

namespace AlnoLor
{
    public partial class NetworkManager
    {
        static partial void RegisterGame(MessageFactory messages)
        {
            messages.Register<LiteResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, NetProtocols.GAME_NETLOGIC_REQ);
        }
    }
}
