namespace LTNet
{
    /// <summary>
    /// A value that goes into or comes out of a socket message.
    /// </summary>
    public interface IData
    {
        void Serialize(DataStream writer);
        void Deserialize(DataStream reader);
    }
}
