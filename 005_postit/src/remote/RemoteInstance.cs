/*
 * Gives one instance of a remote object typed attribute access. Every request stamps this instance
 * id on the message and hands it to the owning Remote, which adds the object id and sends it. The
 * command extension carries the attribute id and an index, which is 0 for plain attributes. Error
 * responses throw ErrorResponseException with their first data byte as the code. Typed getters
 * split or check the returned bytes, and typed setters convert values to bytes through Converter
 * before a byte-list setter sends them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using TORRELIO.Common;
using postit.enums;
using postit.message;

namespace postit.remote
{
	public abstract class RemoteInstance<T> where T : Remote
	{
		private readonly ushort id;

		public T Object { get; private set; }

		protected RemoteInstance(ushort id, T remote)
		{
			Contract.Requires<ArgumentNullException>(remote != null, "remote != null");

			this.id = id;
			Object = remote;
		}

		protected Message SendCommandReceiveResponse(Message command)
		{
			Contract.Requires<ArgumentNullException>(command != null, "command != null");

			return Object.SendCommandReceiveResponse(command.NewCommandFromInstanceId(id));
		}

		protected IReadOnlyList<byte> GetAttribute(byte attr)
		{
			var attrRequest = new Message.Builder();
			// The index byte is 0 for a plain attribute, and the request carries no data.
			attrRequest.SetCmdExt(new[] {attr, (byte) 0});
			attrRequest.SetCommandCode((byte) CommandCode.GET_ATTRIBUTE);
			attrRequest.SetData(new byte[0]);

			Message rsp = SendCommandReceiveResponse(attrRequest.Build());

			if (rsp.Error)
			{
				throw new ErrorResponseException(rsp.Data[0], null);
			}
			return rsp.Data;
		}

        /// <summary>
        /// Returns the raw bytes unchanged; interpreting them as an enum value is left to the
        /// caller.
        /// </summary>
        protected IReadOnlyList<byte> GetEnumValueAttribute(byte attr)
        {
            return GetAttribute(attr);
        }

		protected IReadOnlyList<UInt16> GetUInt16Attribute(byte attr)
		{
			IReadOnlyList<byte> data = GetAttribute(attr);

			// A length not divisible by 2 is rejected. For example, 6 bytes give three values from
			// bytes 0-1, 2-3 and 4-5, while 5 bytes throw InvalidDataException.
			if (data.Count%2 != 0)
				throw new InvalidDataException("Unexpected attribute length ({0} bytes): Not a multiple of the data type length ({1} bytes)."
				                               .Format(data.Count, 2));
			var convertedData = new UInt16[data.Count/2];
			for (int i = 0; i < convertedData.Length; i++)
			{
				convertedData[i] = Converter.ToUInt16(new ReadOnlyListSegment<byte>(data, i*2, 2));
			}
			return convertedData;
		}

		protected IReadOnlyList<UInt32> GetUInt32Attribute(byte attr)
		{
			IReadOnlyList<byte> data = GetAttribute(attr);

			// Works like the 16-bit case in 4-byte steps: 8 bytes yield two values, and 6 bytes
			// throw.
			if (data.Count%4 != 0)
				throw new InvalidDataException("Unexpected attribute length ({0} bytes): Not a multiple of the data type length ({1} bytes)."
				                               .Format(data.Count, 4));
			var convertedData = new UInt32[data.Count/4];
			for (int i = 0; i < convertedData.Length; i++)
			{
				convertedData[i] = Converter.ToUInt32(new ReadOnlyListSegment<byte>(data, 4*i, 4));
			}
			return convertedData;
		}

		protected IReadOnlyList<byte> GetIndexedAttribute(byte attr, byte index)
		{
			var attrRequest = new Message.Builder();
			attrRequest.SetCmdExt(new[] {attr, index});
			attrRequest.SetCommandCode((byte) CommandCode.GET_INDEXED_ATTRIBUTE);
			attrRequest.SetData(new byte[0]);

			Message rsp = SendCommandReceiveResponse(attrRequest.Build());

			if (rsp.Error)
			{
				throw new ErrorResponseException(rsp.Data[0], null);
			}

			return rsp.Data;
		}

		protected byte GetIndexedEnumValueAttribute(byte attr, byte index)
		{
			IReadOnlyList<byte> data = GetIndexedAttribute(attr, index);
			// Exactly one byte is accepted; any other length throws InvalidDataException.
			if (data.Count != 1)
				throw new InvalidDataException("Unexpected length of enum value indexed attribute: Expected 1 byte, received {0} bytes"
				                               .Format(data.Count));

			return data[0];
		}

		protected UInt16 GetIndexedUInt16Attribute(byte attr, byte index)
		{
			IReadOnlyList<byte> data = GetIndexedAttribute(attr, index);
			// The response must be exactly 2 bytes; the indexed numeric getters reject any other
			// length.
			if (data.Count != 2)
				throw new InvalidDataException("Unexpected length of value indexed attribute: Expected {0} bytes, received {1} bytes"
				                               .Format(2, data.Count));

			return Converter.ToUInt16(data);
		}

		protected UInt32 GetIndexedUInt32Attribute(byte attr, byte index)
		{
			IReadOnlyList<byte> data = GetIndexedAttribute(attr, index);
			if (data.Count != 4)
				throw new InvalidDataException("Unexpected length of value indexed attribute: Expected {0} bytes, received {1} bytes"
				                               .Format(4, data.Count));

			return Converter.ToUInt32(data);
		}

		protected string GetStringAttribute(byte attr)
		{
			return Converter.ToString(GetAttribute(attr));
		}

		protected void SetAttribute(byte attribute, bool value)
		{
			// new[] {value} is a bool array, so this call goes to the IReadOnlyList<bool>
			// overload, which converts each flag into one byte.
			SetAttribute(attribute, new[] {value});
		}

		protected void SetAttribute(byte attribute, byte value)
		{
			// A byte array binds to the IReadOnlyList<byte> overload, which sends the request
			// directly.
			SetAttribute(attribute, new[] {value});
		}

		protected void SetAttribute(byte attribute, string value)
		{
			Contract.Requires<ArgumentNullException>(value != null, "value != null");

			// The buffer is sized at one byte per character, so a 5-character string is sent as 5
			// bytes.
			var data = new byte[value.Length];
			Converter.GetBytes(data, value);
			SetAttribute(attribute, data);
		}

		protected void SetAttribute(byte attribute, ushort value)
		{
			// Goes through the IReadOnlyList<ushort> overload, which produces 2 bytes per value.
			SetAttribute(attribute, new[] {value});
		}

		protected void SetAttribute(byte attribute, IReadOnlyList<bool> values)
		{
			Contract.Requires<ArgumentNullException>(values != null, "values != null");

			var valueBytes = new byte[values.Count];
			for (int i = 0; i < values.Count; i++)
			{
				// Each flag fills its own one-byte slot of the buffer at position i.
				Converter.GetBytes(new ListSegment<byte>(valueBytes, i, 1), values[i]);
			}

			SetAttribute(attribute, valueBytes);
		}

		protected void SetAttribute(byte attribute, IReadOnlyList<ushort> values)
		{
			Contract.Requires<ArgumentNullException>(values != null, "values != null");

			var valueBytes = new byte[2*values.Count];
			for (int i = 0; i < values.Count; i++)
			{
				// Value i occupies bytes 2i and 2i+1, so for three values the buffer is 6 bytes
				// long.
				Converter.GetBytes(new ListSegment<byte>(valueBytes, 2*i, 2), values[i]);
			}

			SetAttribute(attribute, valueBytes);
		}

		protected void SetAttribute(byte attribute, IReadOnlyList<byte> values)
		{
			Contract.Requires<ArgumentNullException>(values != null, "values != null");

			var attrRequest = new Message.Builder();
			// Uses the same framing as GetAttribute with index 0, but the values are sent as the
			// data and SET_ATTRIBUTE is the code.
			attrRequest.SetCmdExt(new[] {attribute, (byte) 0});
			attrRequest.SetCommandCode((byte) CommandCode.SET_ATTRIBUTE);
			attrRequest.SetData(values);

			Message rsp = SendCommandReceiveResponse(attrRequest.Build());

			if (rsp.Error)
			{
				throw new ErrorResponseException(rsp.Data[0], null);
			}
		}

		protected void SetIndexedAttribute(byte attribute, byte index, bool value)
		{
			var data = new byte[1];
			// Unlike the plain setters, the indexed single-value setters convert into a fixed-size
			// array and call the byte-list overload directly.
			Converter.GetBytes(data, value);
			SetIndexedAttribute(attribute, index, data);
		}

		protected void SetIndexedAttribute(byte attribute, byte index, byte value)
		{
			SetIndexedAttribute(attribute, index, new[] {value});
		}

		protected void SetIndexedAttribute(byte attribute, byte index, ushort value)
		{
			var data = new byte[2];
			Converter.GetBytes(data, value);
			SetIndexedAttribute(attribute, index, data);
		}

		protected void SetIndexedAttribute(byte attribute, byte index, IReadOnlyList<byte> value)
		{
			Contract.Requires<ArgumentNullException>(value != null, "value != null");

			var attrRequest = new Message.Builder();
			// Both the attribute and the index go into the command extension, as in
			// GetIndexedAttribute.
			attrRequest.SetCmdExt(new[] {attribute, index});
			attrRequest.SetCommandCode((byte) CommandCode.SET_INDEXED_ATTRIBUTE);
			attrRequest.SetData(value);

			Message rsp = SendCommandReceiveResponse(attrRequest.Build());

			if (rsp.Error)
			{
				throw new ErrorResponseException(rsp.Data[0], null);
			}
		}
	}
}
