using TORRELIO.Common;
using postit.anybus;
using postit.applicationdata;
using postit.enums;
using postit.local;
using postit.message;
using postit.network;
using System;
using System.Diagnostics.Contracts;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace postit.abcc
{
	/// <summary>
	/// This is main class for the Abcc library. This class allows users to handle Abcc related messages,
	/// process data, etc.
	/// 
	/// This class implements IDisposable interface. As a result,
	/// this object MUST be disposed explicitly either by put the object inside a using or call the
	/// Dispose function.
	/// </summary>
	public class Abcc : IDisposable
	{
		/// <summary>
		/// This class allows users to build instances of the Abcc class.
		///
		/// The settings that have default values need not be set. Those that do not have a default
		/// set, require the user to set a certain value in order to build the Abcc object.
		///
		/// Explicit calls to the setters allow the user to initialize to default value.
		///
		/// All setters returns the builder itself to enable method chaining.
		/// </summary>
		public class Builder
		{
			/// <summary>
			/// The local network adapter to be used.
			/// </summary>
			private IPAddress local;
			/// <summary>
			/// The remote network container, either the Anybus-CC or the Anybus-EM
			/// </summary>
			private IPAddress remote;

			/// <summary>
			/// The port on which the Message channel with the Anybus is opened
			/// </summary>
			private int messageChannelRemotePort;

			/// <summary>
			/// The port on which the Process data channel is opened locally.
			/// </summary>
			private int dataChannelLocalPort;
			/// <summary>
			/// The port on which the Process data channel is opened by the Anybus.
			/// </summary>
			private int dataChannelRemotePort;

			/// <summary>
			/// The time to wait for a response message in milliseconds.
			/// </summary>
			private int timeToWaitForResponseInMS;

			/// <summary>
			/// Getter for the local network adapter.
			/// </summary>
			/// <returns>The local network adapter</returns>
			[Pure]
			public IPAddress GetLocalAddress()
			{
				return local;
			}
			/// <summary>
			/// Setter for the local network adapter.
			/// </summary>
			/// <param name="local"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetLocalAddress(IPAddress local)
			{
				this.local = local;
				return this;
			}

			/// <summary>
			/// Getter for the remote network container.
			/// </summary>
			/// <returns>The remote network container</returns>
			[Pure]
			public IPAddress GetRemoteAddress()
			{
				return remote;
			}
			/// <summary>
			/// Setter for the remote network container.
			/// </summary>
			/// <param name="remote"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetRemoteAddress(IPAddress remote)
			{
				this.remote = remote;
				return this;
			}

			/// <summary>
			/// Getter for the port on which the Message channel with the Anybus is opened
			/// </summary>
			/// <returns>The message channel port</returns>
			[Pure]
			public int GetMessageChannelRemotePort()
			{
				return messageChannelRemotePort;
			}
			/// <summary>
			/// Setter for the port on which the Message channel with the Anybus is opened
			/// </summary>
			/// <param name="port"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetMessageChannelRemotePort(int port)
			{
				messageChannelRemotePort = port;
				return this;
			}

			/// <summary>
			/// Getter for the time to wait for a response message in milliseconds.
			/// </summary>
			/// <returns>The response timeout in milliseconds</returns>
			[Pure]
			public int GetMessageResponseTimeout()
			{
				return timeToWaitForResponseInMS;
			}

			/// <summary>
			/// Setter for the time to wait for a response message in milliseconds.
			/// </summary>
			/// <returns>The Builder object itself</returns>
			public Builder SetMessageResponseTimeout(int timeoutMS)
			{
				// Zero and non-negative waits are accepted, and so is Timeout.Infinite (-1). Any
				// other negative value is rejected. If this setter is never called, the timeout
				// stays 0.
				Contract.Requires<ArgumentOutOfRangeException>(timeoutMS >= 0 || timeoutMS == Timeout.Infinite,
					"Invalid value for the timeout.");

				timeToWaitForResponseInMS = timeoutMS;
				return this;
			}

			/// <summary>
			/// Getter for the port on which the Process data channel is opened locally.
			/// </summary>
			/// <returns>The local process data port</returns>
			[Pure]
			public int GetDataChannelLocalPort()
			{
				return dataChannelLocalPort;
			}

			/// <summary>
			/// Setter for the port on which the Process data channel is opened locally.
			/// </summary>
			/// <param name="port"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetDataChannelLocalPort(int port)
			{
				dataChannelLocalPort = port;
				return this;
			}
			/// <summary>
			/// Getter for the port on which the Process data channel is opened by the Anybus.
			/// </summary>
			/// <returns>The remote process data port</returns>
			[Pure]
			public int GetDataChannelRemotePort()
			{
				return dataChannelRemotePort;
			}
			/// <summary>
			/// Setter for the port on which the Process data channel is opened by the Anybus.
			/// </summary>
			/// <param name="port"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetDataChannelRemotePort(int port)
			{
				dataChannelRemotePort = port;
				return this;
			}

			/// <summary>
			/// Method to build the Abcc object based on the current state of the Abcc.Builder.
			/// </summary>
			/// <returns></returns>
			public Abcc Build()
			{
				return new Abcc(this);
			}
		}

		#region Public Properties
		private State state;
		private readonly object stateChangeLock = new object();
		
		/// <summary>
		/// The Abcc State.
		/// When the network is created, it is set to the SETUP state by default.
		/// </summary>
		public State State
		{
			get
			{
				return state;
			}
			internal set
			{
				// The outer check skips the lock when nothing changes. The inner check repeats it
				// under the lock, so two threads setting the same new value raise only one event.
				if (state != value)
				{
					lock (stateChangeLock)
					{
						if (state != value)
						{
							State oldValue = state;
							state = value;
							// The event is raised while the lock is held. A change from another
							// thread therefore waits until all handlers have returned, so handlers
							// see changes in the order they happened.
							OnStateChanged(new AbccStateChangedEventArgs(state, oldValue));
						}
					}
				}
			}
		}

		/// <summary>
		/// This event is raised when the Abcc state has changed.
		/// </summary>
		public event EventHandler<AbccStateChangedEventArgs> StateChanged;
		protected virtual void OnStateChanged(AbccStateChangedEventArgs e)
		{
			// The delegate is copied first, so a handler unsubscribing between the null check and
			// the call cannot cause a null invocation.
			var handler = System.Threading.Volatile.Read(ref StateChanged);
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// This event is raised when an ADI process data unit has been received from the network.
		/// </summary>
		public event EventHandler<AdiDataReceivedEventArgs> AdiDataReceived;
		protected virtual void OnAdiDataReceived(AdiDataReceivedEventArgs e)
		{
			var handler = System.Threading.Volatile.Read(ref AdiDataReceived);
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// This event is raised when an ADI process data unit is requested to be sent to the network.
		/// </summary>
		public event EventHandler<AdiDataRequestedEventArgs> AdiDataRequested;
		protected virtual void OnAdiDataRequested(AdiDataRequestedEventArgs e)
		{
			var handler = System.Threading.Volatile.Read(ref AdiDataRequested);
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// The object containing the Anybus module information.
		/// </summary>
		public AnybusInstance AnybusInstance
		{
			get;
			private set;
		}

		/// <summary>
		/// The object containing the Application data instances information.
		/// </summary>
		public ApplicationData ApplicationData
		{
			get;
			private set;
		}

		/// <summary>
		/// The object containing the Network parameters set by the external network container.
		/// </summary>
		public NetworkInstance NetworkInstance
		{
			get;
			private set;
		}

		#endregion

		private readonly LocalHandler localHandler;
		private readonly MessageHandler messageHandler;
		private readonly DataHandler dataHandler;

		#region Private Constructors
		private Abcc(Builder abccBuilder)
		{
			// Only the addresses are checked here. Ports and the timeout are passed on as set,
			// with 0 when left unset.
			Contract.Requires<ArgumentNullException>(abccBuilder != null, "abccBuilder");
			Contract.Requires<ArgumentException>(abccBuilder.GetLocalAddress() != null,
				"abcc.GetLocalAddress()");
			Contract.Requires<ArgumentException>(abccBuilder.GetRemoteAddress() != null,
				"abcc.GetRemoteAddress()");

			// create local message handler
			localHandler = new LocalHandler();

			// create message handler
			MessageHandler.Builder messageHandlerBuilder = new MessageHandler.Builder()
				.SetRemoteAddress(abccBuilder.GetRemoteAddress())
				.SetReceivedCommandHandler(localHandler.HandleReceivedCommand)
				.SetRemotePort(abccBuilder.GetMessageChannelRemotePort())
				.SetResponseTimeout(abccBuilder.GetMessageResponseTimeout());

			messageHandler = messageHandlerBuilder.Build();

			// create process data handler
			var dataHandlerBuilder = new DataHandler.Builder()
				.SetLocalAddress(abccBuilder.GetLocalAddress())
				.SetRemoteAddress(abccBuilder.GetRemoteAddress())
				.SetLocalPort(abccBuilder.GetDataChannelLocalPort())
				.SetRemotePort(abccBuilder.GetDataChannelRemotePort());
			dataHandler = dataHandlerBuilder.Build();
			// The data handler's events are re-raised on this object, so subscribers receive the
			// Abcc as sender rather than the internal handler.
			dataHandler.AdiDataReceived += (sender, eventArgs) => OnAdiDataReceived(eventArgs);
			dataHandler.AdiDataRequested += (sender, eventArgs) => OnAdiDataRequested(eventArgs);

			// create Anybus object and register it as a local handler
			AnybusInstance = new AnybusInstance(Anybus.NewInstance(this));

			// create Application data object, register it as a local handler
			// and handle incoming ADI data requests
			ApplicationData = new ApplicationData();
			Register(ApplicationData);
			// This handler is subscribed in the constructor, before any user can subscribe, so it
			// is always first in the invocation list. It marks the data as handled, so user
			// handlers added later see Handled already true.
			AdiDataReceived += (sender, eventArgs) =>
			{
				if (!eventArgs.Handled)
				{
					ApplicationData.HandleReceivedAdiProcessData(eventArgs.ReceivedDataBuffer,
						eventArgs.InstanceId, eventArgs.IsBigEndian);
					eventArgs.Handled = true;
				}
			};
			// As with received data, this runs before any user handler and fills the send buffer
			// from ApplicationData.
			AdiDataRequested += (sender, eventArgs) =>
			{
				if (!eventArgs.Handled)
				{
					ApplicationData.HandleTransmitAdiProcessData(eventArgs.SendDataBuffer,
						eventArgs.InstanceId, eventArgs.IsBigEndian);
					eventArgs.Handled = true;
				}
			};

			// create Network parameters object, register it as a local handler,
			// initialize endianness and register to the endianness change event.
			NetworkInstance = new NetworkInstance(Network.NewInstance(this));
			// Until this event fires, the data handler's endianness is unknown and both process
			// data methods throw InvalidOperationException.
			NetworkInstance.DataFormatRetrieved += (sender, e) => dataHandler.IsLittleEndianNetwork
				= e.IsLittleEndian;
			// Mapping events build the process data layout in the order they arrive. A null offset
			// appends the item after the current end of the mapped data.
			NetworkInstance.ReadAdiMapped +=
				(sender, e) => dataHandler.AddMappedReadAdi(e.Adi, e.Offset);
			NetworkInstance.WriteAdiMapped +=
				(sender, e) => dataHandler.AddMappedWriteAdi(e.Adi, e.Offset);
		}
		#endregion

		#region IDisposable implementation
		/// <summary>
		/// Finalize method for the Abcc class.
		/// </summary>
		~Abcc()
		{
			// With false, the handlers are not touched, because they may already have been
			// finalized.
			Dispose(false);
		}
		/// <summary>
		/// This method allows the user to dispose properly the Abcc object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer would have nothing left to do, so it is
			// suppressed.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// This is the real Dispose implementation as defined by the pattern.
		/// In this pattern, it disposes the internal objects of the Abcc instance.
		/// Idealy, the object can be reinstantiated after calling Dispose, but this has not
		/// been proven.
		///
		/// The handlers have reference to the instance and thus can re-create the object.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (messageHandler != null)
				{
					messageHandler.Dispose();
				}
				if (dataHandler != null)
				{
					dataHandler.Dispose();
				}
			}
		}
		#endregion

		/// <summary>
		/// Registers a Local provider. Local provider need to register themselves.
		/// These classes will be notified whenever a local message is received. They can then
		/// respond back, and the Abcc class will send this message back to the container.
		/// </summary>
		/// <param name="local">The instance of the local provider</param>
		public void Register(ILocal local)
		{
			localHandler.Register(local);
		}

		/// <summary>
		/// This method allows the user to send a message that is either an Error, a Command response
		/// or an Event. The method checks if the container sent that message as a command. If the message
		/// was not found in the list of commands, or the message is a command, the message is dropped.
		/// 
		/// If the container sent it as a command, the message is found and processes via the command protocol.
		/// Once the response is received from the container, the message is returned to the user. The response
		/// can then be processed appropriately.
		/// </summary>
		/// <param name="message">The response to the sendCommand</param>
		public Message SendCommandReceiveResponse(Message message)
		{
			Contract.Requires<ArgumentNullException>(message != null, "message");

			// This blocks until the response arrives or the configured response timeout elapses.
			return messageHandler.SendCommandReceiveResponse(message);
		}

		/// <summary>
		/// Receives messages asynchronously.
		/// </summary>
		/// <returns>The task of the receive operation.</returns>
		public async Task ReceiveMessagesAsync()
		{
				await messageHandler.ReceiveMessageAsync();
		}

		/// <summary>
		/// Sends process data where it is read from a provided array and
		/// is properly interpreted according to the custom mapping object.
		/// </summary>
		public async Task SendProcessDataAsync()
		{
			// In SETUP no datagram is sent and the returned task completes without any I/O.
			if (State != State.SETUP)
			{
				await dataHandler.SendProcessDataAsync();
			}
		}

		/// <summary>
		/// Receives ADI Process data from the Anybus and interprets it
		/// into the user array based on the mapping provided.
		/// </summary>
		public async Task ReceiveProcessDataAsync()
		{
			// In SETUP nothing is read, so datagrams queued on the socket stay there until a later
			// call.
			if (State != State.SETUP)
			{
				await dataHandler.ReceiveProcessDataAsync();
			}
		}
	}
}
