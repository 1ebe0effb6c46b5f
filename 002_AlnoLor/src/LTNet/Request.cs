namespace LTNet
{
    /// <summary>
    /// Outgoing socket message. Header: protocol byte, 16-bit message id, 16-bit destination
    /// (server instance here, module id for RequestStless); subclasses write their body after it.
    /// </summary>
    public abstract class Request : IData
    {
        protected byte mProtocol;
        protected ushort mMessageId;
        protected ushort mDestServerInstance;

        protected virtual void SetServerInstance()
        {
        }

        protected virtual void SetMessageId()
        {
        }

        protected virtual void SetProtocol()
        {
        }

        protected virtual ushort Destination
        {
            get { return mDestServerInstance; }
        }

        public virtual void Serialize(DataStream writer)
        {
            SetProtocol();
            SetMessageId();
            SetServerInstance();
            writer.WriteByte(mProtocol);
            writer.WriteUInt16(mMessageId);
            writer.WriteUInt16(Destination);
        }

        public virtual void Deserialize(DataStream reader)
        {
        }

        public void Send(Connector connector)
        {
            connector.Send(this);
        }
    }

    /// <summary>
    /// Request to the game logic server, addressed by the module id of the chosen server.
    /// </summary>
    public abstract class RequestStless : Request
    {
        public static ushort sModId;
        protected ushort mModId;

        protected override ushort Destination
        {
            get { return mModId; }
        }
    }
}
