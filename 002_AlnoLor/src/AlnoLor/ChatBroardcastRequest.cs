/*
 * Builds a stateless chat broadcast request: after the base header it writes the group id with
 * WriteString16, then lets the content object serialize itself.
 */
namespace AlnoLor
{
    using LTNet;

    internal class ChatBroardcastRequest : RequestStless
    {
        public IData content;
        public string groupId;

        public ChatBroardcastRequest()
        {
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            writer.WriteString16(this.groupId);
            // content must be assigned before Serialize runs, because its Serialize is called on
            // it directly after the group id.
            this.content.Serialize(writer);
        }

        protected override void SetServerInstance()
        {
            this.mModId = 0x100;
        }

        protected override void SetMessageId()
        {
            this.mMessageId = 0xee;
        }

        protected override void SetProtocol()
        {
            this.mProtocol = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
        }
    }
}
