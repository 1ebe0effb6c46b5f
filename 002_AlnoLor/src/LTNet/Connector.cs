/*
 * Owns one NetSocket at a time and moves work between threads. Opening runs on a worker thread
 * when UsingAsync is set, and each successful open starts a background receive loop. Both push
 * closures onto a concurrent queue that Update drains on the caller's thread. Each queued closure
 * checks that its socket is still the bound one, so work from a replaced socket is dropped.
 * Received frames go through Dispatch to MessageFactory; Send serializes a Request and writes it
 * on the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using LTNet.NetMessages;

namespace LTNet
{
    /// <summary>
    /// One socket link: connects the bound NetSocket, sends requests and turns the messages it
    /// receives into Responses. Connect results and responses are handed to the game in Update,
    /// on the frame loop.
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// When true, Connect returns at once and the socket opens on a background thread;
        /// otherwise Connect blocks until Open finishes. Either way the callbacks run later, from
        /// Update.
        /// </summary>
        public bool UsingAsync;
        public readonly MessageFactory Messages = new MessageFactory();

        private NetSocket mSocket;
        /// <summary>
        /// Callbacks pile up across Connect calls, and all of them run for every connect result
        /// until UnRegisterAllConnectCallback clears them.
        /// </summary>
        private readonly List<Action<object>> mConnectCallbacks = new List<Action<object>>();
        /// <summary>
        /// Filled by the open and receive threads and emptied only by Update, so handlers never run
        /// on a socket thread.
        /// </summary>
        private readonly ConcurrentQueue<Action> mMainThread = new ConcurrentQueue<Action>();

        public NetSocket Socket
        {
            get { return mSocket; }
        }

        public void BindSocket(NetSocket socket)
        {
            // The old socket is closed first; its receive loop then ends, and anything it already
            // queued fails the identity check.
            Disconnect();
            mSocket = socket;
        }

        public void UnRegisterAllConnectCallback()
        {
            mConnectCallbacks.Clear();
        }

        public bool IsConnected()
        {
            return mSocket != null && mSocket.Connected;
        }

        /// <summary>
        /// Each callback gets null on success or the error text.
        /// </summary>
        public void Connect(Action<object> callback)
        {
            if (callback != null)
            {
                mConnectCallbacks.Add(callback);
            }
            // Captured now, so a BindSocket during an async open does not change which socket gets
            // opened.
            NetSocket socket = mSocket;
            if (UsingAsync)
            {
                new Thread(() => Open(socket)) { IsBackground = true }.Start();
            }
            else
            {
                Open(socket);
            }
        }

        private void Open(NetSocket socket)
        {
            string error = null;
            try
            {
                socket.Open();
                // The reader starts only after Open succeeds; a failed open queues the error and
                // starts no receive loop.
                new Thread(() => ReceiveLoop(socket)) { IsBackground = true }.Start();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            mMainThread.Enqueue(() =>
            {
                // A result for a socket that has since been replaced is stale.
                if (socket != mSocket)
                {
                    return;
                }
                // ToArray iterates a copy, so a callback may add or clear callbacks while the loop
                // runs.
                foreach (Action<object> cb in mConnectCallbacks.ToArray())
                {
                    // Each callback gets null on success or the exception's message on failure.
                    cb(error);
                }
            });
        }

        private void ReceiveLoop(NetSocket socket)
        {
            try
            {
                byte[] frame;
                while ((frame = socket.ReadFrame()) != null)
                {
                    // frame is declared outside the loop, so each closure needs its own local;
                    // capturing frame would see whatever array it held when the closure ran.
                    byte[] message = frame;
                    mMainThread.Enqueue(() =>
                    {
                        if (socket == mSocket)
                        {
                            Dispatch(message);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // During application quit a broken connection is expected and not logged.
                if (!NetSocket.mApplicationQuit)
                {
                    LtLog.Info("socket", "receive ended: " + e.Message);
                }
            }
            // The socket is closed however the loop ends, whether by a null frame or an exception.
            socket.Close();
        }

        private void Dispatch(byte[] message)
        {
            DataStream reader = new DataStream(message);
            // Each frame starts with a one-byte protocol and a two-byte big-endian message id; the
            // rest of the bytes belong to the response.
            byte protocol = reader.ReadByte();
            ushort messageId = reader.ReadUInt16();
            try
            {
                // A failing response or handler is logged and skipped, so one bad message does not
                // stop the rest of the queue.
                Messages.Handle(protocol, messageId, reader);
            }
            catch (Exception e)
            {
                LtLog.Error("socket message " + protocol + "/" + messageId + " failed: " + e);
            }
        }

        public void Send(Request request)
        {
            DataStream writer = new DataStream();
            request.Serialize(writer);
            try
            {
                // Write failures are only logged, including the exception thrown when no socket is
                // bound; the caller is not told.
                mSocket.Write(writer.ToArray());
            }
            catch (Exception e)
            {
                LtLog.Info("socket", "send failed: " + e.Message);
            }
        }

        public void Disconnect()
        {
            if (mSocket != null)
            {
                // mSocket stays bound after closing, so a later Connect reopens the same
                // NetSocket.
                mSocket.Close();
            }
        }

        /// <summary>
        /// Runs on the frame loop: connect results and received messages, in arrival order.
        /// </summary>
        public void Update()
        {
            Action action;
            // Drains everything queued, including actions queued while draining, in the order they
            // arrived.
            while (mMainThread.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
