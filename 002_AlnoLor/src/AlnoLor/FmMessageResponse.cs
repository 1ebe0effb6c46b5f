namespace AlnoLor
{
    using LTNet;

    /// <summary>
    /// A platform message the server pushes (a rank reward, a friend's or family's news): sender,
    /// receiver, type and content, as FmMessage holds them. NetworkManager hands it to
    /// SocketManager.Receive.
    /// </summary>
    internal class FmMessageResponse : Response
    {
        public ulong srcId;
        public ulong dstId;
        public byte type;
        public string content;

        public override void Deserialize(DataStream reader)
        {
            base.Deserialize(reader);
            srcId = reader.ReadUInt64();
            dstId = reader.ReadUInt64();
            type = reader.ReadByte();
            content = reader.ReadString16();
        }
    }
}
