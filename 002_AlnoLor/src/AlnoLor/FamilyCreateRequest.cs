/*
 * Sends a family-creation request over the connector NetworkManager provides: the base header
 * comes first, then a fixed module id, then the FamilyCreationRequestMsg passed to the
 * constructor.
 */
namespace AlnoLor
{
    using LTFamily;
    using LTNet;

    public class FamilyCreateRequest : RequestStless
    {
        private LTFamily.FamilyCreationRequestMsg f_c_Msg;
        private uint m_moduleMsgID;

        public FamilyCreateRequest(LTFamily.FamilyCreationRequestMsg fcm)
        {
            this.m_moduleMsgID = 0xa0401;
            this.f_c_Msg = fcm;
        }

        public override void Serialize(DataStream writer)
        {
            // Payload order is base header, module id, then the message's own fields, and fcm must
            // be non-null by the time Serialize calls into it.
            base.Serialize(writer);
            writer.WriteUInt32(this.m_moduleMsgID);
            this.f_c_Msg.Serialize(writer);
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
