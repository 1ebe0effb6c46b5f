using LTNet;
using LTNet.NetMessages;

/// <summary>
/// Reads the bodies of the server's module messages that carry their own proto (family, chat):
/// the Response class registered for the protocol and id reads it, then its handler runs.
/// </summary>
public class ProtoManager : MessageFactory
{
    public static readonly ProtoManager Instance = new ProtoManager();

    public void TryDeserialize(byte protocol, ushort messageId, DataStream reader)
    {
        Handle(protocol, messageId, reader);
    }
}
