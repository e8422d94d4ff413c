/*
 * Wraps instance 1 of the remote network object. It reads the object's network type and data
 * format attributes and asks it to map application data instances into its read or write area.
 * Each result is also raised as an event, so listeners learn the data format and the outcome of
 * each mapping. Mapping commands are sent only while the Abcc is in SETUP; otherwise the event
 * still fires and reports that nothing was sent. One counter, shared by both mapping methods,
 * numbers every mapping request.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Threading;
using postit.applicationdata;
using postit.enums;
using postit.message;
using postit.remote;

namespace postit.network
{
	public class DataFormatEventArgs : EventArgs
	{
		public bool IsLittleEndian { get; private set; }

		public DataFormatEventArgs(bool isLittleEndian)
		{
			IsLittleEndian = isLittleEndian;
		}
	}

	public class AdiMappingEventArgs : EventArgs
	{
		public IApplicationDataInstance Adi { get; private set; }
		public bool MappingSent { get; private set; }
		public int? Offset { get; private set; }

		public AdiMappingEventArgs(IApplicationDataInstance adi, bool mappingSent, int? offset)
		{
			// Offset must be present exactly when mappingSent is true. True with offset 4 gives
			// true ^ false, and false with null gives false ^ true; the other two combinations
			// give false and fail.
			Contract.Requires<ArgumentException>(mappingSent ^ !offset.HasValue,
				"Offset shall only have a value if mappingSent is true.");

			Adi = adi;
			MappingSent = mappingSent;
			Offset = offset;
		}
	}

	public class NetworkInstance : RemoteInstance<Network>
	{
		public static readonly ushort INSTANCE_ID = 1;
		public static readonly byte LittleEndianDataFormat = 0;
		public static readonly byte BigEndianDataFormat = 1;

		public NetworkInstance(Network network)
			: base(INSTANCE_ID, network)
		{
		}

		public class Attribute
		{
			private readonly byte id;

			private Attribute(byte id)
			{
				this.id = id;
			}

			/// <summary>
			/// Lets these constants be passed straight to the byte-typed attribute helpers of
			/// RemoteInstance.
			/// </summary>
			public static implicit operator byte(Attribute attr)
			{
                Contract.Requires<ArgumentNullException>(attr != null);
                
			    return attr.id;
			}

			public static readonly Attribute NETWORK_TYPE = new Attribute(1);
			public static readonly Attribute DATA_FORMAT = new Attribute(3);
		}

		public class CommandCode
		{
			private readonly int id;

			private CommandCode(int id)
			{
				this.id = id;
			}

			public static implicit operator int(CommandCode code)
			{
                Contract.Requires<ArgumentNullException>(code != null, "code != null");
                
			    return code.id;
			}

			public static readonly CommandCode MAP_ADI_WRITE_AREA_COMMAND = new CommandCode(0x10);
			public static readonly CommandCode MAP_ADI_READ_AREA_COMMAND = new CommandCode(0x11);
		}

		public event EventHandler<DataFormatEventArgs> DataFormatRetrieved;
		protected virtual void OnDataFormatRetrieved(DataFormatEventArgs e)
		{
			var handler = DataFormatRetrieved;
			if (handler != null) handler(this, e);
		}

		public event EventHandler<AdiMappingEventArgs> ReadAdiMapped;
		protected virtual void OnReadAdiMapped(AdiMappingEventArgs e)
		{
			var handler = ReadAdiMapped;
			if (handler != null) handler(this, e);
		}

		public event EventHandler<AdiMappingEventArgs> WriteAdiMapped;
		protected virtual void OnWriteAdiMapped(AdiMappingEventArgs e)
		{
			var handler = WriteAdiMapped;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Incremented atomically by both mapping methods, so read and write mappings share one
		/// sequence that starts at 1.
		/// </summary>
		private int orderId;

		public NetworkType GetNetworkType()
		{
			// The attribute is read as 16-bit values, and only the first value is cast to
			// NetworkType.
			return (NetworkType) GetUInt16Attribute(Attribute.NETWORK_TYPE)[0];
		}

		public byte GetDataFormat()
		{
			byte format = GetAttribute(Attribute.DATA_FORMAT)[0];
			// Byte 0 is reported to listeners as little endian, and any other value as big endian.
			OnDataFormatRetrieved(new DataFormatEventArgs(format == LittleEndianDataFormat));
			return format;
		}

		public void MapAdiReadArea(IApplicationDataInstance adi)
		{
			Contract.Requires<ArgumentNullException>(adi != null, "adi != null");

			// Outside SETUP nothing is sent, and the event reports mappingSent false with no
			// offset.
			bool mappingStarted = Object.Abcc.State == State.SETUP;
			int? offset = null;
			if (mappingStarted)
			{
				var command = new Message.Builder();

				// The instance number goes into the command extension in little-endian order,
				// reversed on big-endian hosts.
				byte[] instanceNumber = BitConverter.GetBytes(adi.Id);
				if (!BitConverter.IsLittleEndian)
				{
					instanceNumber = instanceNumber.Reverse().ToArray();
				}
				command.SetCmdExt(instanceNumber);
				command.SetCommandCode(CommandCode.MAP_ADI_READ_AREA_COMMAND);

				using (var stream = new MemoryStream())
				{
					stream.WriteByte((byte) adi.DataType);
					stream.WriteByte(adi.NumberOfElements);

					// Interlocked.Add returns the incremented value. Only its two low bytes are
					// sent, after the little-endian reordering; for example, counter 258 is sent
					// as 02 01.
					byte[] orderIdBytes = BitConverter.GetBytes(Interlocked.Add(ref orderId, 1));

					if (!BitConverter.IsLittleEndian)
					{
						orderIdBytes = orderIdBytes.Reverse().ToArray();
					}

					stream.Write(orderIdBytes, 0, 2);

					command.SetData(stream.ToArray());
				}

				Message response = SendCommandReceiveResponse(command.Build());

				if (response.Error)
				{
					// The first data byte of an error response is used as the error code, and no
					// event is raised.
					throw new ErrorResponseException(response.Data[0], null);
				}

				// Only the first response byte is taken as the offset.
				offset = response.Data[0];
			}

			OnReadAdiMapped(new AdiMappingEventArgs(adi, mappingStarted, offset));
		}

		public void MapAdiWriteArea(IApplicationDataInstance adi)
		{
			Contract.Requires<ArgumentNullException>(adi != null, "adi != null");

			bool mappingStarted = Object.Abcc.State == State.SETUP;
			int? offset = null;
			if (mappingStarted)
			{
				var command = new Message.Builder();

				byte[] instanceNumber = BitConverter.GetBytes(adi.Id);
				if (!BitConverter.IsLittleEndian)
				{
					instanceNumber = instanceNumber.Reverse().ToArray();
				}
				command.SetCmdExt(instanceNumber);
				command.SetCommandCode(CommandCode.MAP_ADI_WRITE_AREA_COMMAND);

				using (var stream = new MemoryStream())
				{
					stream.WriteByte((byte) adi.DataType);
					stream.WriteByte(adi.NumberOfElements);

					byte[] orderIdBytes = BitConverter.GetBytes(Interlocked.Add(ref orderId, 1));

					if (!BitConverter.IsLittleEndian)
					{
						orderIdBytes = orderIdBytes.Reverse().ToArray();
					}

					stream.Write(orderIdBytes, 0, 2);

					command.SetData(stream.ToArray());
				}

				Message response = SendCommandReceiveResponse(command.Build());

				if (response.Error)
				{
					throw new ErrorResponseException(response.Data[0], null);
				}

				offset = response.Data[0];
			}

			OnWriteAdiMapped(new AdiMappingEventArgs(adi, mappingStarted, offset));
		}
	}
}
