/*
 * Builds a login request under LOGIN_GAME_REQ rather than the game-logic message id, and its
 * payload carries the user id and token with no module id in front.
 */
namespace AlnoLor
{
    using LTNet;

    public class FmLoginRequest : RequestStless
    {
        public string mToken;
        public ulong mUserId;

        public FmLoginRequest(ulong id, string token)
        {
            this.mUserId = id;
            this.mToken = token;
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            // The user id goes first as a UInt64 and the token follows; there is no Send here, so
            // callers send it through the base class.
            writer.WriteUInt64(this.mUserId);
            writer.WriteString16(this.mToken);
        }

        protected override void SetMessageId()
        {
            this.mMessageId = NetProtocols.LOGIN_GAME_REQ;
        }

        protected override void SetProtocol()
        {
            this.mProtocol = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
        }

        protected override void SetServerInstance()
        {
            this.mModId = LTNet.RequestStless.sModId;
        }
    }
}
