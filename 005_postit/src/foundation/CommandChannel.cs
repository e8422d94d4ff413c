using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using postit.abcc;
using postit.message;
using TORRELIO.Common;

namespace TORRELIO.AnybusNetGateway.Foundation
{
    /// <summary>
    /// The command link to the gateway: commands go out and the gateway's commands are answered by
    /// the registered local objects, over one TCP connection read by its own receive loop.
    /// </summary>
    public class CommandChannel : IDisposable
    {
        private readonly LocalHandler localHandler = new LocalHandler();
        private readonly MessageHandler messageHandler;
        private readonly CancellationTokenSource receiveCanceller = new CancellationTokenSource();

        /// <summary>
        /// Occurs when the connection to the gateway fails.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> CommunicationError;

        public CommandChannel(IPAddress remoteAddress, int port, int responseTimeoutMs)
        {
            messageHandler = new MessageHandler.Builder()
                .SetRemoteAddress(remoteAddress)
                .SetRemotePort(port)
                .SetResponseTimeout(responseTimeoutMs)
                .SetReceivedCommandHandler(localHandler.HandleReceivedCommand)
                .Build();

            Task.Run(ReceiveMessagesAsync);
        }

        public void RegisterLocalObject(LocalAbcc localObject)
        {
            localHandler.Register(localObject);
        }

        public Message SendCommandReceiveResponse(Message command)
        {
            return messageHandler.SendCommandReceiveResponse(command);
        }

        private async Task ReceiveMessagesAsync()
        {
            while (!receiveCanceller.IsCancellationRequested)
            {
                try { await messageHandler.ReceiveMessageAsync(); }
                catch (Exception exception)
                {
                    // Failures after Dispose come from closing the connection and are not reported.
                    EventHandler<ExceptionEventArgs> handler = CommunicationError;
                    if (!receiveCanceller.IsCancellationRequested && handler != null) handler(this, new ExceptionEventArgs(exception));
                    break;
                }
            }
        }

        /// <summary>
        /// Closes the connection; the receive loop ends without waiting for it here, so Dispose
        /// may be called from a CommunicationError handler.
        /// </summary>
        public void Dispose()
        {
            receiveCanceller.Cancel();
            messageHandler.Dispose();
        }
    }
}
