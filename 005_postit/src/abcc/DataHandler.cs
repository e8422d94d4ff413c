using TORRELIO.Common;
using postit.applicationdata;
using postit.enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace postit.abcc
{
	/// <summary>
	/// Class to handle the process data channel.
	/// </summary>
	internal class DataHandler : IDisposable
	{
		/// <summary>
		/// This class allows users to build instances of the DataHandler class.
		///
		/// The settings that have default values need not be set. Those that do not have a default
		/// set, require the user to set a certain value in order to build the DataHandler object.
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
			/// The port on which the Process data channel is opened locally.
			/// </summary>
			private int localPort;
			/// <summary>
			/// The port on which the Process data channel is opened by the Anybus.
			/// </summary>
			private int remotePort;

			/// <summary>
			/// Getter for the local network adapter.
			/// </summary>
			/// <returns>The local network adapter</returns>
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
			/// Getter for the port on which the Process data channel is opened locally.
			/// </summary>
			/// <returns>The local process data port</returns>
			[Pure]
			public int GetLocalPort()
			{
				return localPort;
			}

			/// <summary>
			/// Setter for the port on which the Process data channel is opened locally.
			/// </summary>
			/// <param name="port"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetLocalPort(int port)
			{
				localPort = port;
				return this;
			}
			/// <summary>
			/// Getter for the port on which the Process data channel is opened by the Anybus.
			/// </summary>
			/// <returns>The remote process data port</returns>
			[Pure]
			public int GetRemotePort()
			{
				return remotePort;
			}
			/// <summary>
			/// Setter for the port on which the Process data channel is opened by the Anybus.
			/// </summary>
			/// <param name="port"></param>
			/// <returns>The Builder object itself</returns>
			public Builder SetRemotePort(int port)
			{
				remotePort = port;
				return this;
			}

			/// <summary>
			/// Method to build the DataHandler object based on the current state of the
			/// DataHandler.Builder.
			/// </summary>
			/// <returns></returns>
			public DataHandler Build()
			{
				return new DataHandler(this);
			}
		}

		// Process data channel information
		private bool? isLittleEndianNetwork;
		/// <summary>
		/// The getter reports false while the endianness is still unknown. The send and receive
		/// methods test the nullable field instead, to tell unknown apart from big-endian.
		/// </summary>
		public bool IsLittleEndianNetwork
		{ get {
				return isLittleEndianNetwork.GetValueOrDefault();
			} set {
				isLittleEndianNetwork = value;
			} }

		private readonly IPAddress localAddress;
		private readonly int localPort;
		private readonly IPAddress remoteAddress;
		private readonly int remotePort;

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

		private readonly UdpClient udpClient;

		/// <summary>
		/// This is null until the first datagram passes the checks. That first sequence number is
		/// accepted unconditionally.
		/// </summary>
		private byte? previousPdoReceivedSequenceNumber = null;
		/// <summary>
		/// The counter starts at 0, so the first sent datagram carries 1. Byte arithmetic wraps it
		/// from 255 back to 0.
		/// </summary>
		private byte previousPdoSentSequenceNumber = 0;

		private readonly List<postit.message.Message> commandList = new List<postit.message.Message>();
		private readonly List<Entry> inputList = new List<Entry>();
		private readonly List<Entry> outputList = new List<Entry>();

		private class Entry
		{
			private readonly ushort instanceId;
			private readonly int offset;
			private readonly int length;
			public Entry(ushort instanceId, int offset, int length)
			{
				this.instanceId = instanceId;
				this.offset = offset;
				this.length = length;
			}
			public ushort InstanceId
			{
				get
				{
					return instanceId;
				}
			}
			public int Offset
			{
				get
				{
					return offset;
				}
			}
			public int Length
			{
				get
				{
					return length;
				}
			}
		}

		public DataHandler(Builder builder)
		{
			// Setup the endpoint with the IP and port
			localAddress = builder.GetLocalAddress();
			localPort = builder.GetLocalPort();
			remoteAddress = builder.GetRemoteAddress();
			remotePort = builder.GetRemotePort();

			// Initialize UDPClient with local IP and port
			udpClient = new UdpClient(new IPEndPoint(localAddress, localPort));
		}

		#region IDisposable implementation
		/// <summary>
		/// This method allows the user to dispose properly the DataHandler object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// This is the real Dispose implementation as defined by the pattern.
		/// In this pattern, it disposes the internal objects of the DataHandler instance.
		/// Ideally, the object can be reinstantiated after calling Dispose, but this has not
		/// been proven.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				udpClient.Close();
			}
		}
		#endregion

		// Mapping

		#region AddMappedReadAdi/AddMappedWriteAdi
		/// <summary>
		/// Adds a new mapping for the selected ADI instance. This public method
		/// can be used for constructing custom ADI mapping objects for highly optimized
		/// processing.
		/// </summary>
		/// <param name="adi"> The ADI instance </param>
		/// <param name="offset"> The byte-offset in the process data, or null to append </param>
		public void AddMappedReadAdi(IApplicationDataInstance adi, int? offset)
		{
			// If the offset is not defined, automatically define it.
			if (!offset.HasValue)
			{
				// Appending puts the item right after the farthest mapped end. Example: entries
				// (offset 0, length 4) and (offset 4, length 2) give offset 6.
				offset = inputList.Any() ? inputList.Max(item => item.Offset + item.Length) : 0;
			}
			// The length is the element size times the element count. Example: a 4-byte type with
			// 3 elements maps 12 bytes.
			inputList.Add(new Entry(adi.Id, offset.Value, adi.DataType.Size * adi.NumberOfElements));
		}

		/// <summary>
		/// Adds a new mapping for the selected ADI instance. This public method
		/// can be used for constructing custom ADI mapping objects for highly optimized
		/// processing.
		/// </summary>
		/// <param name="adi"> The ADI instance </param>
		/// <param name="offset"> The byte-offset in the process data, or null to append </param>
		public void AddMappedWriteAdi(IApplicationDataInstance adi, int? offset)
		{
			// If the offset is not defined, automatically define it.
			if (!offset.HasValue)
			{
				offset = outputList.Any() ? outputList.Max(item => item.Offset + item.Length) : 0;
			}
			outputList.Add(new Entry(adi.Id, offset.Value, adi.DataType.Size * adi.NumberOfElements));
		}

		#endregion

		/// <summary>
		/// This method receives process data and sends it to every process data that is mapped.
		/// </summary>
		public async Task ReceiveProcessDataAsync()
		{
			if (!isLittleEndianNetwork.HasValue)
			{
				throw new InvalidOperationException("Cannot receive process data until the network endianness is known.");
			}
			var endPoint = new IPEndPoint(remoteAddress, remotePort);

			try
			{
				// Wait for datagram from the Anybus
				UdpReceiveResult result = await udpClient.ReceiveAsync();
				byte[] buffer = result.Buffer;
				IPEndPoint remoteIpEndPoint = result.RemoteEndPoint;

				// Ignore datagrams that do not originate from the Anybus.
				if (remoteIpEndPoint == null || !remoteAddress.Equals(remoteIpEndPoint.Address))
					return;

				// Check if the response contains the header and all mapped data.
				Entry[] inputs = inputList.ToArray();
				// Datagram layout: byte 0 is the sequence number, byte 1 is the module state, and
				// mapped data starts at byte 2. Long arithmetic keeps offset plus length from
				// overflowing int. Example: an entry at offset 6 with length 2 needs 10 bytes.
				long requiredLength = 2;
				foreach (Entry entry in inputs)
				{
					// A single negative offset or length discards the whole datagram.
					if (entry.Offset < 0 || entry.Length < 0)
						return;
					requiredLength = Math.Max(requiredLength, 2L + entry.Offset + entry.Length);
				}
				if (buffer.Length < requiredLength)
					return;

				// Do not process the data if the received sequence number is invalid.
				byte receivedSequenceNumber = buffer[0];
				if (previousPdoReceivedSequenceNumber == null)
				{
					previousPdoReceivedSequenceNumber = receivedSequenceNumber;
				}
				else
				{
					// The modular window accepts values up to 128 ahead, including an equal
					// (repeated) number, and drops those 1 to 127 behind. Example: previous 200,
					// received 10 gives 266 ≤ 328, accepted. Received 150 gives 406 > 328,
					// dropped.
					int previousSequenceNumber = previousPdoReceivedSequenceNumber.Value;
					int nextSequenceNumber = receivedSequenceNumber;
					if (nextSequenceNumber < previousSequenceNumber)
					{
						nextSequenceNumber += 256;
					}
					if (nextSequenceNumber <= previousSequenceNumber + 128)
					{
						// The sequence number advances before the state check, so a datagram that
						// is later ignored still moves the window.
						previousPdoReceivedSequenceNumber = receivedSequenceNumber;
					}
					else
					{
						// Old package received. Ignore it.
						return;
					}
				}

				// Ignore the package if not in process active mode
				byte receivedState = buffer[1];
				// Only data sent while the module reports PROCESS_ACTIVE is delivered.
				if (State.PROCESS_ACTIVE != State.GetById(receivedState))
					return;

				// Distribute received data to all mapped inputs.
				foreach (Entry entry in inputs.Reverse())
				{
					AdiDataReceivedEventArgs eventArgs = new AdiDataReceivedEventArgs(entry.InstanceId,
						new ReadOnlyListSegment<byte>(buffer, 2+entry.Offset, entry.Length), !isLittleEndianNetwork.Value);
					OnAdiDataReceived(eventArgs);
					if (!eventArgs.Handled)
					{
						throw new InvalidOperationException("No listener to data received for ADI #{0}".Format(entry.InstanceId));
					}
				}
			}
			catch (SocketException ex)
			{
				// A timeout returns without data. Any other socket error is rethrown to the
				// caller.
				if (ex.SocketErrorCode == SocketError.TimedOut)
				{
					// No-op
				}
				else
				{
					// Unexpeced error - exit the method.
					throw;
				}
			}
		}

		/// <summary>
		/// This method reads ASAP data from the user's byte array and transmits it to the
		/// Anybus module. This is useful when transmitting raw bytes or huge buffers.
		/// </summary>
		public async Task SendProcessDataAsync()
		{
			if (!isLittleEndianNetwork.HasValue)
			{
				throw new InvalidOperationException("Cannot send process data until the network endianness is known.");
			}

			// One leading byte carries the sequence number, followed by the mapped area up to the
			// farthest mapped end. Example: entries of 4 and 2 bytes at offsets 0 and 4 give a
			// 7-byte datagram.
			int outputSize = 1 + (outputList.Any() ? outputList.Max(entry => entry.Offset + entry.Length) : 0);
			if (outputSize > 0)
			{
				byte[] request = new byte[outputSize];

				request[0] = ++previousPdoSentSequenceNumber;
				foreach (Entry entry in outputList)
				{
					AdiDataRequestedEventArgs eventArgs = new AdiDataRequestedEventArgs(entry.InstanceId,
						new ListSegment<byte>(request, 1+entry.Offset, entry.Length), !isLittleEndianNetwork.Value);
					OnAdiDataRequested(eventArgs);
					if (!eventArgs.Handled)
					{
						throw new InvalidOperationException("No listener to data requested for ADI #{0}".Format(entry.InstanceId));
					}
				}

				// The datagram always goes to the configured remote port, regardless of where
				// received data came from.
				await udpClient.SendAsync(request, outputSize, new IPEndPoint(remoteAddress, remotePort));
			}
		}
	}
}
