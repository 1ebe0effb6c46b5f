/*
 * Wraps one TcpClient to a fixed host and port and turns its byte stream into whole messages.
 * Write prefixes each payload with its length in four big-endian bytes. ReadFrame reads that
 * header, then exactly that many bytes, blocking the receive thread until they arrive. Open must
 * run before either, and Close drops the client and stream. After Close, Write throws and
 * ReadFrame returns null.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace LTNet
{
    /// <summary>
    /// TCP connection to one socket server. Messages are framed by a 32-bit big-endian length.
    /// </summary>
    public class NetSocket
    {
        // Set when the application quits: the receive loop ends without reporting a broken link.
        public static bool mApplicationQuit;

        public readonly string mHost;
        public readonly int mPort;
        private TcpClient mClient;
        private NetworkStream mStream;

        public NetSocket(string host, int port)
        {
            mHost = host;
            mPort = port;
        }

        public bool Connected
        {
            get { return mClient != null && mClient.Connected; }
        }

        public void Open()
        {
            mClient = new TcpClient();
            // Turns off Nagle's algorithm, so small messages are sent at once instead of being
            // batched.
            mClient.NoDelay = true;
            mClient.Connect(mHost, mPort);
            mStream = mClient.GetStream();
        }

        public void Close()
        {
            if (mClient != null)
            {
                mClient.Close();
            }
            mClient = null;
            mStream = null;
        }

        public void Write(byte[] payload)
        {
            // Works on a local copy, so a Close on another thread that nulls mStream cannot swap
            // the stream in the middle of the call.
            NetworkStream stream = mStream;
            if (stream == null)
            {
                throw new IOException("socket is closed");
            }
            byte[] frame = new byte[payload.Length + 4];
            // Example: a 300-byte payload gets the header 00 00 01 2C.
            frame[0] = (byte)(payload.Length >> 24);
            frame[1] = (byte)(payload.Length >> 16);
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            // The lock keeps frames from senders on different threads from interleaving on the
            // stream.
            lock (this)
            {
                stream.Write(frame, 0, frame.Length);
            }
        }

        /// <summary>
        /// Blocks until a whole message arrives; null when the connection is closed.
        /// </summary>
        public byte[] ReadFrame()
        {
            NetworkStream stream = mStream;
            if (stream == null)
            {
                return null;
            }
            byte[] head = ReadExactly(stream, 4);
            if (head == null)
            {
                return null;
            }
            // Rebuilds the length from the big-endian header: 00 00 01 2C gives 300.
            int len = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            return ReadExactly(stream, len);
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] b = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(b, got, count - got);
                // Read returns 0 once the peer closes; a partly read message is then dropped and
                // reported as null.
                if (n <= 0)
                {
                    return null;
                }
                got += n;
            }
            return b;
        }
    }
}
