/*
 * Sends a family chat message as a GAME_NETLOGIC_REQ request, with its fixed module id at the
 * front of the payload and the ChatMsg writing its own fields after it; Send routes it through
 * NetworkManager.Connector.
 */
namespace AlnoLor
{
    using LTNet;

    internal class FmChatRequest : RequestStless
    {
        private ChatMsg chatMsg;
        private uint m_moduleMsgID;

        public FmChatRequest(ChatMsg cm)
        {
            this.m_moduleMsgID = 0x100a0504;
            this.chatMsg = cm;
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            writer.WriteUInt32(this.m_moduleMsgID);
            // chatMsg is serialized as given, so it must be non-null when Serialize runs, and
            // ModuleMsgID returns the id written just before it.
            this.chatMsg.Serialize(writer);
        }

        protected override void SetServerInstance()
        {
            this.mModId = LTNet.RequestStless.sModId;
        }

        public void Send()
        {
            base.Send(NetworkManager.Connector);
        }

        protected override void SetMessageId()
        {
            this.mMessageId = NetProtocols.GAME_NETLOGIC_REQ;
        }

        protected override void SetProtocol()
        {
            this.mProtocol = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
        }

        public uint ModuleMsgID
        {
            get
            {
                return this.m_moduleMsgID;
            }
        }
    }
}
