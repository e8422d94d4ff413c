namespace postit.abcc
{
	using events;
	using message;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Class with a predefined interface for sending a received of AB messages.
	/// </summary>
	internal class MessageHandler : IDisposable
	{
		private readonly Func<Message, Message> receivedCommandHandler;
		private int nextSourceId;
		private readonly ManualResetEvent responseEvent;
		private readonly List<Message> responseList;
		private readonly HashSet<byte> awaitedSourceIds;
		private readonly TcpClient tcpClient;
		private readonly NetworkStream abccMessageStream;
		private readonly object streamWriteLock;
		private readonly int timeToWaitForResponseInMS;

		/// <summary>
		/// Occurs when response has been received.
		/// </summary>
		public event EventHandler<MessageEventArgs> ResponseReceived;

		/// <summary>
		/// When overridden in a derived class, raises the <see cref="ResponseReceived"/> event.
		/// </summary>
		/// <param name="e">The <see cref="MessageEventArgs"/> instance containing the event data.</param>
		public virtual void OnResponseReceived(MessageEventArgs e)
		{
			EventHandler<MessageEventArgs> handler = ResponseReceived;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Occurs when command will be sent.
		/// </summary>
		public event EventHandler<MessageEventArgs> CommandAboutToBeSent;

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageHandler"/> class.
		/// </summary>
		/// <param name="messageHandlerBuilder">The message handler builder.</param>
		private MessageHandler(Builder messageHandlerBuilder)
		{
			Contract.Requires<ArgumentNullException>(
				messageHandlerBuilder != null, nameof(messageHandlerBuilder));
			Contract.Requires<ArgumentException>(
				messageHandlerBuilder.GetReceivedCommandHandler() != null, "No received command handler specified.");
			Contract.Requires<ArgumentException>(
				messageHandlerBuilder.GetRemotePort() >= 0,
				"The message channel remote port has an invalid value.");
			// Timeout.Infinite (-1) is the only negative value accepted.
			Contract.Requires<ArgumentException>(
				messageHandlerBuilder.GetResponseTimeout() >= 0 || messageHandlerBuilder.GetResponseTimeout() == Timeout.Infinite,
				"Invalid value for the timeout.");

			responseEvent = new ManualResetEvent(false);
			responseList = new List<Message>();
			awaitedSourceIds = new HashSet<byte>();
			streamWriteLock = new object();

			//command/response
			receivedCommandHandler = messageHandlerBuilder.GetReceivedCommandHandler();

			//setup message channel                    
			tcpClient = new TcpClient();

			// Connecting blocks, and Build throws if the connection cannot be made.
			tcpClient.Connect(messageHandlerBuilder.GetRemoteAddress(), messageHandlerBuilder.GetRemotePort());

			abccMessageStream = tcpClient.GetStream();

			timeToWaitForResponseInMS = messageHandlerBuilder.GetResponseTimeout();
		}

		#region Destructor & IDisposable stuff
		/// <summary>
		/// Destructor.
		/// </summary>
		~MessageHandler()
		{
			// On the finalizer path the managed members are left alone, since they may already
			// have been finalized.
			Dispose(false);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue 
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// <para>
		/// Releases unmanaged and - optionally - managed resources.
		/// </para>
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> [disposing] managed resources as well.</param>
		public void Dispose(bool disposing)
		{
			// Cleanup managed objects by calling their  
			// Dispose() methods.
			if (disposing)
			{
				abccMessageStream.Dispose();
				tcpClient.Close();
				responseEvent.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// Sends a message over the channel and returns the response.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns>The response.</returns>
		public Message SendCommandReceiveResponse(Message command)
		{
			Contract.Requires<ArgumentNullException>(command != null, "command");

			// Every call gets a fresh source id, even with concurrent callers. The id is cast to
			// byte, so it wraps after 255: the 256th command gets 0, the 257th gets 1. The first
			// command gets 1.
			command = command.NewCommand((byte) Interlocked.Add(ref nextSourceId, 1));

			if (CommandAboutToBeSent != null)
				CommandAboutToBeSent(this, new MessageEventArgs(command));

			// Replies are kept only for the ids that callers wait for; see ReceiveMessageAsync.
			lock (responseList) awaitedSourceIds.Add(command.SourceId);

			var block = command.Render();

			//send command
			lock (streamWriteLock)
			{
				// Command blocks and the replies sent from the thread pool share this stream. The
				// lock keeps one rendered block from being interleaved with another.
				abccMessageStream.Write(block, 0, block.Length);
			}

			var timeoutTime = DateTime.Now.AddMilliseconds(timeToWaitForResponseInMS);

			//receive response
			while (DateTime.Now < timeoutTime || timeToWaitForResponseInMS == Timeout.Infinite)
			{
			    var localTimoutInMS = Timeout.Infinite;
                if (timeToWaitForResponseInMS != Timeout.Infinite)
                {
                    // The remaining time is recalculated on every pass, so repeated wake-ups never
                    // extend the total wait. With a 1000 ms timeout and 300 ms already gone, the
                    // next wait is at most 700 ms.
                    localTimoutInMS = Math.Max(0, (int) (timeoutTime - DateTime.Now).TotalMilliseconds);
                }

			    // All callers share one event, and Set wakes every waiter. Each waiter then looks
			    // for its own id.
			    if (this.responseEvent.WaitOne(localTimoutInMS))
				{
					lock (this.responseList)
					{
					    // Replies are matched only by source id. Replies for other ids stay in the
					    // list for the callers waiting on them.
					    var response = responseList.Find(cand => cand.SourceId == command.SourceId);
						if (response != null)
						{
							responseList.Remove(response);
							awaitedSourceIds.Remove(command.SourceId);
							// The event stays set only while replies wait in the list, so waiters
							// block instead of spinning. Reset under the lock loses no Set, since
							// the receiver adds a reply before it sets the event.
							if (responseList.Count == 0) responseEvent.Reset();
							return response;
						}
					}
				}
			}

			lock (responseList)
			{
				// A reply that came in after the last wait is dropped with the id.
				awaitedSourceIds.Remove(command.SourceId);
				responseList.RemoveAll(cand => cand.SourceId == command.SourceId);
				if (responseList.Count == 0) responseEvent.Reset();
			}

			throw new TimeoutException(TORRELIO.Common.ExtensionMethods.Format(
				"There was no response to the command in {0} milliseconds.", this.timeToWaitForResponseInMS));
		}

		/// <summary>
		/// Waits for one message from ABCC and handles it. Should be started on a task manually
		/// </summary>
		/// <returns></returns>
		public async Task ReceiveMessageAsync()
		{
			// Handles exactly one message per call. The caller must keep calling this to keep
			// receiving.
			var headerBuffer = new byte[Message.MessageHeaderLength];

			// The header is read first because it holds the data field length. A false result
			// means the remote side closed: nothing is handled and an IOException is thrown.
			if (!await ReadExactlyAsync(headerBuffer))
			{
				// socket closed
				throw new System.IO.IOException("The connection was closed by the remote side.");
			}

			var dataFieldBuffer = new byte[Message.GetDataFieldSizeFromHeader(headerBuffer)];
			// A zero-length data field needs no second read.
			if (dataFieldBuffer.Length > 0)
			{
				if (!await ReadExactlyAsync(dataFieldBuffer))
				{
					// socket closed
					throw new System.IO.IOException("The connection was closed by the remote side.");
				}
			}

			var message = Message.Parse(headerBuffer.Concat(dataFieldBuffer).ToArray());

			//if it's a command
			if (message.Command)
			{
				// The handler runs on the thread pool so a slow handler does not hold up the next
				// receive. Replies go out in whatever order the handlers finish.
				ThreadPool.QueueUserWorkItem(e =>
				{
					var response = receivedCommandHandler(message);
					// The handler must return a response carrying Message.NoError.
					Contract.Assert(response.Error == Message.NoError, "Response to command contains errors");

					var block = response.Render();

					//send response
					lock (streamWriteLock)
					{
						// A link closed meanwhile drops the reply; the receive loop reports the
						// closed link, and an exception here would end the process.
						try { abccMessageStream.Write(block, 0, block.Length); }
						catch (Exception ex) when (ex is ObjectDisposedException || ex is System.IO.IOException) { }
					}
				});
			}
			else //if it's a response
			{
				OnResponseReceived(new MessageEventArgs(message));

				lock (responseList)
				{
					// A reply whose caller gave up is dropped, so it can't be taken for the reply
					// to a later command that gets the same source id once the id wraps.
					if (!awaitedSourceIds.Contains(message.SourceId)) return;
					// The response is added before the event is set, so a woken caller can find
					// it.
					responseList.Add(message);
				}

				responseEvent.Set();
			}
		}

		/// <summary>
		/// Reads from the message stream until the buffer is full.
		/// </summary>
		/// <param name="buffer">The buffer to fill.</param>
		/// <returns><c>false</c> if the socket was closed before the buffer was filled.</returns>
		private async Task<bool> ReadExactlyAsync(byte[] buffer)
		{
			var offset = 0;
			while (offset < buffer.Length)
			{
				// ReadAsync may return fewer bytes than requested, so the loop runs until the
				// buffer is full. A result of 0 means the connection was closed.
				var read = await abccMessageStream.ReadAsync(buffer, offset, buffer.Length - offset);
				if (read == 0)
					return false;
				offset += read;
			}
			return true;
		}

		/// <summary>
		/// Builder to create new message handler.
		/// </summary>
		public class Builder
		{
			private IPAddress remote;
			private int remotePort;
			/// <summary>
			/// Stays 0 ms unless set; -1 means wait without limit.
			/// </summary>
			private int timeToWaitForResponseInMS;
			private Func<Message, Message> receivedCommandHandler;

			/// <summary>
			/// Gets the remote address.
			/// </summary>
			/// <returns>Remote address.</returns>
			[Pure]
			public IPAddress GetRemoteAddress()
			{
				return remote;
			}

			/// <summary>
			/// Sets the remote address.
			/// </summary>
			/// <param name="remote">The remote.</param>
			/// <returns>Instance of this builder.</returns>
			public Builder SetRemoteAddress(IPAddress remote)
			{
				this.remote = remote;
				return this;
			}

			/// <summary>
			/// Gets the remote port.
			/// </summary>
			/// <returns>Remote port.</returns>
			[Pure]
			public int GetRemotePort()
			{
				return remotePort;
			}

			/// <summary>
			/// Sets the remote port.
			/// </summary>
			/// <param name="port">The port.</param>
			/// <returns>Instance of this builder.</returns>
			public Builder SetRemotePort(int port)
			{
				remotePort = port;
				return this;
			}

			/// <summary>
			/// Gets the response timeout.
			/// </summary>
			/// <returns>Response timeout.</returns>
			[Pure]
			public int GetResponseTimeout()
			{
				return timeToWaitForResponseInMS;
			}

			/// <summary>
			/// Sets the response timeout.
			/// </summary>
			/// <param name="timeoutMS">The timeout MS.</param>
			/// <returns></returns>
			public Builder SetResponseTimeout(int timeoutMS)
			{
				Contract.Requires<ArgumentOutOfRangeException>(
					timeoutMS >= 0 || timeoutMS == Timeout.Infinite,
					"Invalid value for the timeout.");

				timeToWaitForResponseInMS = timeoutMS;
				return this;
			}

			/// <summary>
			/// Gets the received command handler.
			/// </summary>
			/// <returns>Received command handler.</returns>
			[Pure]
			public Func<Message, Message> GetReceivedCommandHandler()
			{
				return receivedCommandHandler;
			}

			/// <summary>
			/// Sets the received command handler.
			/// </summary>
			/// <param name="receivedCommandHandler">The received command handler.</param>
			/// <returns></returns>
			public Builder SetReceivedCommandHandler(Func<Message, Message> receivedCommandHandler)
			{
				this.receivedCommandHandler = receivedCommandHandler;
				return this;
			}

			/// <summary>
			/// Builds a message handler based on the given properties.
			/// </summary>
			/// <returns>The new message handler.</returns>
			public MessageHandler Build()
			{
				return new MessageHandler(this);
			}
		}
	}
}
