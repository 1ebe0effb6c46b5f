/*
 * Maps each (protocol, message id) pair to a factory for its Response class and an optional
 * handler. Register fills both tables. Connector.Dispatch calls Handle with the reader just past
 * the protocol and id. Handle creates a fresh response, lets it read the rest of the message, then
 * runs the handler.
 */
using System;
using System.Collections.Generic;

namespace LTNet.NetMessages
{
    /// <summary>
    /// Which Response class reads a message with a given protocol and id, and what runs after it.
    /// </summary>
    public class MessageFactory
    {
        private readonly Dictionary<int, Func<Response>> mCreators = new Dictionary<int, Func<Response>>();
        private readonly Dictionary<int, Action<Response>> mHandlers = new Dictionary<int, Action<Response>>();

        public void Register<T>(byte protocol, ushort messageId, Action<Response> handler = null) where T : Response, new()
        {
            // The protocol fills bits 16 to 23 and the id the low 16 bits, so each pair gets its
            // own key: protocol 2 with id 0x39 gives 0x20039.
            int key = (protocol << 16) | messageId;
            // Registering the same key again replaces its creator.
            mCreators[key] = () => new T();
            // Passing no handler keeps any handler registered earlier for the key.
            if (handler != null)
            {
                mHandlers[key] = handler;
            }
        }

        public void Handle(byte protocol, ushort messageId, DataStream reader)
        {
            int key = (protocol << 16) | messageId;
            Func<Response> create;
            if (!mCreators.TryGetValue(key, out create))
            {
                LtLog.Info("socket", "no response for " + protocol + "/" + messageId);
                // An unregistered message is logged, and its remaining bytes are ignored.
                return;
            }
            Response response = create();
            response.Deserialize(reader);
            Action<Response> handler;
            if (mHandlers.TryGetValue(key, out handler))
            {
                handler(response);
            }
        }
    }
}
