/*
 * Reads a batch of family chat messages and adds each to FamilyChatManager without calling the
 * base Deserialize, so the stream starts directly at the red-pack id byte and then a byte message
 * count.
 */
namespace AlnoLor
{
    using LTNet;

    public class FamilyChatResponse : Response
    {
        public IData content;

        public override void Deserialize(DataStream reader)
        {
            // With no manager present the stream is left unread and nothing is stored.
            if (FamilyChatManager.Instance == null)
            {
                return;
            }
            FamilyChatManager.Instance.mFamilyRedpackId = reader.ReadByte();
            byte msgCount = reader.ReadByte();
            for (int i = 0; i < msgCount; i++)
            {
                ChatMsg msg = new ChatMsg();
                msg.srcUserId = reader.ReadUInt64();
                msg.srcName = reader.ReadString8();
                msg.srcLevel = reader.ReadInt16();
                msg.srcFace = reader.ReadInt32();
                msg.msg = reader.ReadString16();
                // The message is rebuilt from its text alone by ChatMsg.Parse; the sender fields
                // above are still read so the stream advances past each record.
                msg = ChatMsg.Parse(msg.msg);
                FamilyChatManager.Instance.AddFamilyChat(msg, false);
            }
        }
    }
}
