/*
 * Builds a stateless chat request for module 0x100 with message 0xcc, writing three ids after the
 * base header and then letting the content object append its own bytes.
 */
namespace AlnoLor
{
    using LTNet;

    internal class ChatRequest : RequestStless
    {
        public IData content;
        public uint eid;
        public uint cid;
        public ulong uid;

        public ChatRequest()
        {
        }

        public override void Serialize(DataStream writer)
        {
            base.Serialize(writer);
            // The ids go out in the order uid, cid, eid, which is the reverse of their declaration
            // order, and content must be set before Serialize.
            writer.WriteUInt64(this.uid);
            writer.WriteUInt32(this.cid);
            writer.WriteUInt32(this.eid);
            this.content.Serialize(writer);
        }

        protected override void SetServerInstance()
        {
            this.mModId = 0x100;
        }

        protected override void SetMessageId()
        {
            this.mMessageId = 0xcc;
        }

        protected override void SetProtocol()
        {
            this.mProtocol = NetProtocols.STATELESS_MESSAGE_PROTOCOL;
        }
    }
}
