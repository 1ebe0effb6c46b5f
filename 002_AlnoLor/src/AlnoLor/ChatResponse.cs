/*
 * Reads the base header, then one chat message from the same stream, and hands it to
 * ChatManager.AddChat.
 */
namespace AlnoLor
{
    using LTNet;

    internal class ChatResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            base.Deserialize(reader);
            ChatMsg msg = new ChatMsg();
            msg.Deserialize(reader);
            ChatManager.Instance.AddChat(msg);
        }
    }
}
