using LTNet;
using LTNet.NetMessages;

namespace AlnoLor
{
    public partial class NetworkManager
    {
        /// <summary>
        /// The gate's answer to LoginRequest: success moves SocketManager on to the game logic
        /// server's login.
        /// </summary>
        static partial void RegisterLogin(MessageFactory messages)
        {
            messages.Register<LoginResponse>(NetProtocols.MESSAGE_PROTOCOL, NetProtocols.LOGIN_GAME_REQ, r =>
            {
                if (SocketManager.Instance != null)
                {
                    SocketManager.Instance.SetConnectResult(r.mResult == 0 ? SocketManager.CON_SUCCESS_LOGIN : SocketManager.CON_FAIL_LOGIN);
                }
            });
        }
    }
}
