/*
 * Reads the base header, then one chat message from the same stream, and adds it to the world chat
 * with both flags false.
 */
namespace AlnoLor
{
    using LTNet;

    internal class ChatBroardcastResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            base.Deserialize(reader);
            ChatMsg msg = new ChatMsg();
            msg.Deserialize(reader);
            ChatManager.Instance.AddWorldChat(msg, false, false);
        }
    }
}
