namespace LTNet
{
    /// <summary>
    /// Incoming socket message, made by the Connector from the header's protocol and message id.
    /// The base reads the result byte (0 is success); responses without one override Deserialize
    /// and don't call the base.
    /// </summary>
    public class Response : IData
    {
        public byte mResult;

        public virtual void Deserialize(DataStream reader)
        {
            mResult = reader.ReadByte();
        }

        public virtual void Serialize(DataStream writer)
        {
        }
    }
}
