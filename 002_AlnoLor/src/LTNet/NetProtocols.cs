namespace LTNet
{
    /// <summary>
    /// Protocols and message ids of the socket header (protocol byte, message id, server
    /// instance or module id).
    /// </summary>
    public class NetProtocols
    {
        // Login to the gate, answered by the login result.
        public const byte MESSAGE_PROTOCOL = 1;
        // Messages routed by module id (RequestStless.sModId) to the game logic server.
        public const byte STATELESS_MESSAGE_PROTOCOL = 2;

        public const ushort LOGIN_GAME_REQ = 0x10;
        // Body: a 32-bit module message code, then its values (FmRequest); answered by LiteResponse.
        public const ushort GAME_NETLOGIC_REQ = 0x20;
    }
}
