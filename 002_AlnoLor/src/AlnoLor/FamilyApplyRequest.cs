/*
 * Sends a family-application request under the shared GAME_NETLOGIC_REQ message id, with this
 * class's own module id written first and the wrapped FamilyApplyRequestMsg serializing its fields
 * after it.
 */
namespace AlnoLor
{
    using LTFamily;
    using LTNet;

    public class FamilyApplyRequest : RequestStless
    {
        private LTFamily.FamilyApplyRequestMsg f_a_Msg;
        private uint m_moduleMsgID;

        public FamilyApplyRequest(LTFamily.FamilyApplyRequestMsg fam)
        {
            // The module id is fixed for this class and is written first after the base header, so
            // it is what separates this payload from other GAME_NETLOGIC_REQ requests, such as the
            // family-creation one.
            this.m_moduleMsgID = 0xa0402;
            this.f_a_Msg = fam;
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            writer.WriteUInt32(this.m_moduleMsgID);
            this.f_a_Msg.Serialize(writer);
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
