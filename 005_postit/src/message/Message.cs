using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static TORRELIO.Common.AbccTypes;
using JetBrains.Annotations;
using postit.enums;

namespace postit.message
{
    /// <summary>
    ///     This class provides read only access to a message, plus a message <see cref="Builder" />.
    /// </summary>
    public class Message
    {
        #region Non-Serializable Members

        /// <summary>
        /// Flags byte layout: bit 7 is the error flag, bit 6 the command flag, and bits 0 to 5 the
        /// command code.
        /// </summary>
        private const byte ErrorMask = 0x80;
        private const byte CommandMask = 0x40;
        private const byte CommandCodeMask = 0x3F;
        /// <summary>
        /// Position of the data-size byte in the header, after source (1), object (1), instance (2)
        /// and flags (1).
        /// </summary>
        private const int DataSizeOffset = 5;

        private readonly byte sourceId;
        private readonly byte destinationObjectId;
        private readonly ushort instanceId;
        private readonly byte flags;

        [NotNull]
        private readonly IReadOnlyList<byte> cmdExt;

        [NotNull]
        private readonly IReadOnlyList<byte> data;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance using the specified <see cref="Builder" />.
        /// </summary>
        /// <param name="builder">
        ///     The <see cref="Builder" /> to use to initialize a new <see cref="Message" />.
        /// </param>
        private Message([NotNull] Builder builder)
        {
            #region Code Contracts

            if (builder == null) throw new ArgumentNullException("builder", "builder != null");
            // A builder with no SetData call leaves data null, so Build fails here.
            if (builder.GetData() == null) throw new ArgumentException("No Data value specified.", "builder.GetData() != null");
            // A message cannot be both an error response and a command. For example, flags 0xC1
            // are rejected.
            if ((builder.GetFlags() & (ErrorMask | CommandMask)) == (ErrorMask | CommandMask)) throw new ArgumentException("Both Error and Command flags may not be set.", "( builder.GetFlags() & ( ErrorMask | CommandMask ) ) != ( ErrorMask | CommandMask )");

            #endregion

            // cmdExt itself is not checked, so a builder with no SetCmdExt call produces a message
            // whose CmdExt is null and whose Render throws.
            cmdExt = builder.GetCmdExt();
            data = builder.GetData();
            flags = builder.GetFlags();
            instanceId = builder.GetInstanceId();
            destinationObjectId = builder.GetDestinationObjectId();
            sourceId = builder.GetSourceId();
        }

        #endregion

        #region Public members

        /// <summary>
        ///     The header is <see cref="MessageHeaderLength" /> length.
        /// </summary>
        public static readonly int MessageHeaderLength = 8;

        /// <summary>
        ///     The value of <see cref="Error" /> for a message that is not an error response.
        /// </summary>
        public const bool NoError = false;
        
        public byte SourceId
        {
            get { return sourceId; }
        }

        public byte DestinationObjectId
        {
            get { return destinationObjectId; }
        } // byte DestinationObjectId { get; }

        /// <summary>
        ///  Gets the instance ID for this <see cref="Message" />. May be used as an index.
        /// </summary>
        public ushort InstanceId
        {
            get { return instanceId; }
        } // ushort InstanceId { get; }
        /// <summary>
        ///  If set, this message is an error response. May not be set together with <see cref="Command"/>.
        /// </summary>
        public bool Error
        {
            get { return (flags & ErrorMask) == ErrorMask; }
        }

        /// <summary>
        ///     Gets a value indicating whether the command flag is set.
        /// </summary>
        public bool Command
        {
            get { return (flags & CommandMask) == CommandMask; }
        }

        /// <summary>
        ///     Gets the command code.
        /// </summary>
        public int CommandCode
        {
            get
            {
                // Only the low 6 bits, so the result is always in the range 0 to 63.
                return flags & CommandCodeMask;
            }
        }

        /// <summary>
        ///     Gets the command extension section.
        /// </summary>
        [NotNull]
        public IReadOnlyList<byte> CmdExt
        {
            get
            {
                return cmdExt;
            }
        }

        [NotNull]
        public IReadOnlyList<byte> Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        ///     Creates a new command
        /// </summary>
        [NotNull]
        public Message NewCommand(byte sourceId)
        {
            // The command flag is set before the code because SetCommandCode touches only the low
            // 6 bits.
            var builder = new Builder();
            builder.SetSourceId(sourceId);
            builder.SetDestinationObjectId(destinationObjectId);
            builder.SetInstanceId(instanceId);
            builder.SetCommandFlag(true);
            builder.SetCommandCode(CommandCode);
            builder.SetCmdExt(cmdExt);
            builder.SetData(data);

            return builder.Build();
        }

        /// <summary>
        /// These copy methods keep every field except the one passed in, and that includes the
        /// existing flags.
        /// </summary>
        [NotNull]
        public Message NewCommandFromSourceId(byte sourceId)
        {
            var builder = new Builder();
            builder.SetSourceId(sourceId);
            builder.SetDestinationObjectId(destinationObjectId);
            builder.SetInstanceId(instanceId);
            builder.SetFlags(flags);
            builder.SetCmdExt(cmdExt);
            builder.SetData(data);

            return builder.Build();
        }

        [NotNull]
        public Message NewCommandFromDestinationObjectId(byte objectId)
        {
            var builder = new Builder();
            builder.SetSourceId(sourceId);
            builder.SetDestinationObjectId(objectId);
            builder.SetInstanceId(instanceId);
            builder.SetFlags(flags);
            builder.SetCmdExt(cmdExt);
            builder.SetData(data);

            return builder.Build();
        }

        [NotNull]
        public Message NewCommandFromInstanceId(ushort instanceId)
        {
            var builder = new Builder();
            builder.SetSourceId(sourceId);
            builder.SetDestinationObjectId(destinationObjectId);
            builder.SetInstanceId(instanceId);
            builder.SetFlags(flags);
            builder.SetCmdExt(cmdExt);
            builder.SetData(data);

            return builder.Build();
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with an empty payload.
        /// </summary>
        [NotNull]
        public Message NewResponse()
        {
            // An empty payload still renders a full 8-byte header with a data size of 0.
            return NewResponse(new byte[0]);
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="value" /> as a single byte payload.
        /// </summary>
        [NotNull]
        public Message NewResponse(bool value)
        {
            return NewResponse(new byte[] {(byte) (value ? 1 : 0)});
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="value" /> as payload.
        /// </summary>
        [NotNull]
        public Message NewResponse(byte value)
        {
            return NewResponse(new byte[] {value});
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="value" /> as little endian payload.
        /// </summary>
        [NotNull]
        public Message NewResponse(ushort value)
        {
            // The ushort is written little endian whatever the host order. For example, 0x1234
            // becomes the bytes 34 12.
            var buffer = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer);
            }
            return NewResponse(buffer);
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="value" /> as little endian payload.
        /// </summary>
        [NotNull]
        public Message NewResponse(uint value)
        {
            var buffer = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer);
            }
            return NewResponse(buffer);
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="str" /> as payload.
        /// </summary>
        [NotNull]
        public Message NewResponse([NotNull] String str)
        {
            #region Code Contracts

            if (str == null) throw new ArgumentNullException("str", "str != null");
            
            #endregion
            
            // The payload uses the bytes produced by StringEncoding, so its length is not
            // necessarily the character count.
            return NewResponse(StringEncoding.GetBytes(str));
        }

        /// <summary>
        ///     Creates a new, resulting <see cref="Message" /> with the specified <paramref name="data" /> as payload.
        /// </summary>
        [NotNull]
        public Message NewResponse([NotNull] IList<byte> data)
        {
            #region Code Contracts

            if (data == null) throw new ArgumentNullException("data", "data != null");
            
            #endregion

            // No flags are set apart from the command code, so the reply clears both the command
            // and error flags.
            var builder = new Builder();
            builder.SetSourceId(sourceId);
            builder.SetDestinationObjectId(destinationObjectId);
            builder.SetInstanceId(instanceId);
            builder.SetCommandCode(CommandCode);
            builder.SetCmdExt(cmdExt.ToList());
            builder.SetData(data.ToList());

            return builder.Build();
        }

        /// <summary>
        ///     Creates a new, resulting error <see cref="Message" /> with the specified <paramref name="code" /> as payload.
        /// </summary>
        /// <param name="code">
        ///     The <see cref="ErrorCode" /> to send as the payload.
        /// </param>
        [NotNull]
        public Message NewErrorResponse([NotNull] ErrorCode code)
        {
            #region Code Contracts

            if (code == null) throw new ArgumentNullException("code", "code != null");
            
            #endregion

            // One byte holding the error code id, for example 0x0C for OUT_OF_RANGE.
            var data = new byte[] {(byte) code};

            return NewErrorResponse(data);
        }

        /// <summary>
        ///     Creates a new, resulting error <see cref="Message" /> with the specified <paramref name="data" /> as payload.
        /// </summary>
        [NotNull]
        public Message NewErrorResponse([NotNull] IList<byte> data)
        {
            #region Code Contracts

            if (data == null) throw new ArgumentNullException("data", "data != null");
            
            #endregion

            // Same as NewResponse, except that the error flag is set. The command flag stays
            // clear, so construction succeeds.
            var builder = new Builder();
            builder.SetInstanceId(instanceId);
            builder.SetDestinationObjectId(destinationObjectId);
            builder.SetSourceId(sourceId);
            builder.SetCmdExt(cmdExt.ToList());
            builder.SetCommandCode(CommandCode);
            builder.SetData(data.ToList());
            builder.SetErrorFlag(true);

            return builder.Build();
        }

        /// <summary>
        ///     Renders a stream with the contents of this instance.
        /// </summary>
        [NotNull]
        public byte[] Render()
        {
            // Wire layout: source, object, instance (2 bytes LE), flags, data size, CmdExt (2
            // bytes), data. The first six fields plus CmdExt make the 8-byte header.
            using (var stream = new MemoryStream())
            {
                stream.WriteByte(sourceId);
                stream.WriteByte(destinationObjectId);
                var buffer = BitConverter.GetBytes(instanceId);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(buffer);
                }
                stream.Write(buffer, 0, 2);
                stream.WriteByte(flags);
                // The size is a single byte, so a payload of more than 255 bytes gets a truncated
                // size, while all of its bytes are still written.
                stream.WriteByte((byte) data.Count);
                foreach (byte b in cmdExt)
                {
                    stream.WriteByte(b);
                }
                foreach (byte b in data)
                {
                    stream.WriteByte(b);
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        ///     Create a new instance of this class based on the contents of the buffer.
        /// </summary>
        /// <param name="buffer">
        ///     Has to be a minimum of <see cref="MessageHeaderLength" /> bytes in length.
        /// </param>
        [NotNull]
        public static Message Parse([NotNull] byte[] buffer)
        {
            #region Code Contracts

            if (buffer == null) throw new ArgumentNullException("buffer", "buffer != null");

            #endregion

            // Each field is read in wire order. A buffer that runs out at any point throws
            // InvalidDataException rather than producing a partial message.
            using (var stream = new MemoryStream(buffer))
            {
                var builder = new Builder();
                var reading = stream.ReadByte();
                if (reading < 0)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                builder.SetSourceId((byte) reading);

                reading = stream.ReadByte();
                if (reading < 0)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                builder.SetDestinationObjectId((byte) reading);

                var instanceIdBuffer = new byte[2];
                if (stream.Read(instanceIdBuffer, 0, 2) < 2)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(instanceIdBuffer);
                }
                builder.SetInstanceId(BitConverter.ToUInt16(instanceIdBuffer, 0));

                reading = stream.ReadByte();
                if (reading < 0)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                builder.SetFlags((byte) reading);

                reading = stream.ReadByte();
                if (reading < 0)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                // The data-size byte comes before CmdExt on the wire, but the data itself comes
                // after CmdExt, so only the length is taken here.
                var data = new byte[reading];
                var cmdExt = new byte[2];
                if (stream.Read(cmdExt, 0, cmdExt.Length) < cmdExt.Length)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                builder.SetCmdExt(cmdExt);
                // Bytes beyond the declared data size are ignored.
                if (stream.Read(data, 0, data.Length) < data.Length)
                {
                    throw new InvalidDataException("Cannot parse data: The message buffer is too short.");
                }
                builder.SetData(data);

                // Build can still throw ArgumentException if the parsed flags have both the error
                // and command bits set.
                return builder.Build();
            }
        }

        /// <summary>
        /// Reads the data size from a received header so the caller knows how many payload bytes
        /// follow. The header needs at least 6 bytes.
        /// </summary>
        public static ushort GetDataFieldSizeFromHeader([NotNull] IEnumerable<byte> messageHeader)
        {
            #region Code Contracts

            if (messageHeader == null) throw new ArgumentNullException("messageHeader", "messageHeader != null");
            
            #endregion
            
            return messageHeader.ElementAt(DataSizeOffset);
        }

        #endregion

        #region Auxiliaries

        /// <summary>
        ///     Provides a message builder that may be used when creating a new message. Call <see cref="Build" /> to
        ///     initialise a new <see cref="Message" />.
        /// </summary>
        public class Builder
        {
            [NotNull]
            private List<byte> cmdExt;

            [NotNull]
            private List<byte> data;

            /// <summary>
            /// Kept as an int so the mask operations need no casts. GetFlags returns the low byte.
            /// </summary>
            private int flags;
            private ushort instanceId;
            private byte destinationObjectId;
            private byte sourceId;

            [Pure]
            public byte GetSourceId()
            {
                return sourceId;
            }

            [NotNull]
            public Builder SetSourceId(byte sourceId)
            {
                this.sourceId = sourceId;

                return this;
            }

            public byte GetDestinationObjectId()
            {
                return destinationObjectId;
            }

            [NotNull]
            public Builder SetDestinationObjectId(byte objectId)
            {
                destinationObjectId = objectId;
                return this;
            }

            [Pure]
            public ushort GetInstanceId()
            {
                return instanceId;
            }

            [NotNull]
            public Builder SetInstanceId(ushort instanceId)
            {
                this.instanceId = instanceId;

                return this;
            }

            [NotNull]
            public Builder SetErrorFlag(bool error)
            {
                if (error)
                {
                    flags |= ErrorMask;
                }
                else
                {
                    // Clears only bit 7 and leaves the command flag and command code unchanged.
                    flags &= ~ErrorMask;
                }

                return this;
            }

            [Pure]
            public byte GetFlags()
            {
                return (byte) flags;
            }

            [NotNull]
            public Builder SetFlags(byte flags)
            {
                this.flags = flags;
                return this;
            }

            [NotNull]
            public Builder SetCommandFlag(bool command)
            {
                if (command)
                {
                    flags |= CommandMask;
                }
                else
                {
                    flags &= ~CommandMask;
                }
                return this;
            }

            /// <summary>
            ///     Sets the command code, which is the lowest 6 bits of the Flags field.
            /// </summary>
            [NotNull]
            public Builder SetCommandCode(int commandCode)
            {
                #region Code Contracts

                // Values of 64 and above are rejected. A negative value passes this check and then
                // sets the high flag bits through the OR below.
                if (commandCode >= 1 << 6) throw new ArgumentOutOfRangeException("commandCode", "commandCode <= 63");
                
                #endregion
                
                // The old code bits are cleared first, so setting a new code replaces the previous
                // one instead of ORing into it.
                flags &= ~CommandCodeMask;
                flags |= commandCode;

                return this;
            }

            [Pure]
            public IReadOnlyList<byte> GetCmdExt()
            {
                return cmdExt;
            }

            [NotNull]
            public Builder SetCmdExt([NotNull] IReadOnlyList<byte> cmdExt)
            {
                #region Code Contracts

                if (cmdExt == null) throw new ArgumentNullException("cmdExt", "cmdExt != null");
                // CmdExt is always exactly 2 bytes, matching the fixed header layout.
                if (cmdExt.Count != 2) throw new ArgumentException("Unexpected length of the CmdExt content.", "cmdExt.Count == 2");
                
                #endregion
                
                // Copied so that later changes to the caller's list do not change the built
                // message.
                this.cmdExt = cmdExt.ToList();

                return this;
            }

            [Pure]
            public IReadOnlyList<byte> GetData()
            {
                return data;
            }

            [NotNull]
            public Builder SetData([NotNull] IReadOnlyList<byte> data)
            {
                #region Code Contracts

                if (data == null) throw new ArgumentNullException("data", "data != null");
                
                #endregion

                // Copied for the same reason as CmdExt. The length is not limited here, but Render
                // can store a size of at most 255.
                this.data = data.ToList();

                return this;
            }

            public Message Build()
            {
                return new Message(this);
            }
        }

        #endregion

    }
}
