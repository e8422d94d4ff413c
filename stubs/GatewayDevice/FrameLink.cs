// Stand-in for the gateway device: one TCP link of the device (command link or ABCC message
// link) carrying postit Message frames in both directions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using postit.message;

namespace GatewayDevice
{
    /// <summary>
    /// One accepted TCP connection, full duplex: received commands are answered by the handler,
    /// and commands sent from here are matched to their responses by source id.
    /// </summary>
    internal sealed class FrameLink : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly Func<Message, Message> handler;
        private readonly Action<Message, Message> answered;
        private readonly object writeLock = new object();
        private readonly Dictionary<byte, TaskCompletionSource<Message>> pending = new Dictionary<byte, TaskCompletionSource<Message>>();
        private int nextSourceId;

        /// <param name="handler">Answers a received command.</param>
        /// <param name="answered">Called with the command and its response once the response is sent.</param>
        public FrameLink(TcpClient client, Func<Message, Message> handler, Action<Message, Message> answered)
        {
            this.client = client;
            this.handler = handler;
            this.answered = answered;
            stream = client.GetStream();
            RemoteAddress = ((IPEndPoint) client.Client.RemoteEndPoint).Address;
        }

        public IPAddress RemoteAddress { get; private set; }

        /// <summary>
        /// Reads frames until the connection closes or fails, then closes the link.
        /// </summary>
        public void Run()
        {
            try
            {
                var header = new byte[Message.MessageHeaderLength];
                while (true)
                {
                    stream.ReadExactly(header);
                    var data = new byte[Message.GetDataFieldSizeFromHeader(header)];
                    stream.ReadExactly(data);
                    Message message = Message.Parse(header.Concat(data).ToArray());

                    if (message.Command)
                    {
                        Message response = handler(message);
                        Write(response);
                        answered(message, response);
                    }
                    else
                    {
                        TaskCompletionSource<Message> waiter;
                        lock (pending) pending.Remove(message.SourceId, out waiter);
                        if (waiter != null) waiter.TrySetResult(message);
                    }
                }
            }
            catch (Exception)
            {
                // End of stream, a closed socket or a malformed frame: the link ends.
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Sends a command with the next source id and waits for its response.
        /// </summary>
        /// <exception cref="TimeoutException">No response within the timeout.</exception>
        /// <exception cref="IOException">The link closed.</exception>
        public Message SendCommand(Message command, int timeoutMs)
        {
            var sourceId = (byte) Interlocked.Increment(ref nextSourceId);
            command = command.NewCommand(sourceId);
            var waiter = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (pending) pending[sourceId] = waiter;
            try
            {
                Write(command);
                if (!waiter.Task.Wait(timeoutMs))
                {
                    throw new TimeoutException(string.Format("No response to the command in {0} ms.", timeoutMs));
                }
                return waiter.Task.Result;
            }
            catch (AggregateException exception)
            {
                throw exception.InnerException;
            }
            finally
            {
                lock (pending) pending.Remove(sourceId);
            }
        }

        private void Write(Message message)
        {
            byte[] block = message.Render();
            lock (writeLock)
            {
                stream.Write(block, 0, block.Length);
            }
        }

        public void Dispose()
        {
            client.Close();
            lock (pending)
            {
                foreach (TaskCompletionSource<Message> waiter in pending.Values)
                {
                    waiter.TrySetException(new IOException("The link was closed."));
                }
                pending.Clear();
            }
        }
    }
}
