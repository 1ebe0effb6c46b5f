/*
 * Builds the login request. The message id, protocol and destination server instance are set
 * through the base class's hooks, and Serialize writes the base fields followed by the user id as
 * UInt64 and the token as String16.
 */
namespace AlnoLor
{
    using LTNet;

    public class LoginRequest : Request
    {
        public ulong mUserId;
        public string mToken;

        public LoginRequest(ulong id, string token)
        {
            this.mUserId = id;
            this.mToken = token;
        }

        protected override void SetMessageId()
        {
            base.mMessageId = NetProtocols.LOGIN_GAME_REQ;
        }

        protected override void SetProtocol()
        {
            base.mProtocol = NetProtocols.MESSAGE_PROTOCOL;
        }

        protected override void SetServerInstance()
        {
            base.mDestServerInstance = 0xffff;
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            writer.WriteUInt64(this.mUserId);
            writer.WriteString16(this.mToken);
        }
    }
}
