/*
 * Base for objects that answer request messages by looking up a registered command handler and,
 * for attribute requests, a registered attribute. Subclasses call Register during construction to
 * fill two lists that HandleReceivedCommand and the four attribute handlers then search. Attribute
 * handlers pick the attribute by the first command extension byte, check access and sizes, and
 * reply with either data or an error code built from the request. Attributes hold one or more
 * elements of a single data type, with CHAR attributes treated as one string rather than an
 * indexed array.
 */
using System;
using System.Collections.Generic;
using TORRELIO.Common;
using postit.enums;
using postit.message;

namespace postit.local
{
    public abstract class LocalInstance : ILocalInstance
    {
        private readonly ushort id;
        public ushort Id { get { return this.id; } }

        /// <summary>
        /// Lookups are linear through these lists; Register keeps ids unique within each list, so
        /// Find returns the only match.
        /// </summary>
        private readonly List<LocalAttribute> attributeList = new List<LocalAttribute>();
        private readonly List<LocalCommand> commandList = new List<LocalCommand>();

        protected LocalInstance(ushort id)
        {
            this.id = id;
        }

        /// <summary>
        /// Dispatch compares each registered command id with the message's command code; an
        /// unregistered code gets an UNSUPPORTED_COMMAND error reply instead of an exception.
        /// </summary>
        public Message HandleReceivedCommand(Message command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            var candidate = this.commandList.Find(cand => cand.Id == command.CommandCode);
            return candidate != null ? candidate.CommandFunction(command) : command.NewErrorResponse(ErrorCode.UNSUPPORTED_COMMAND);
        }

        protected Message HandleGetAttribute(Message command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            var attribute = this.attributeList.Find(cand => cand.Id == command.CmdExt[0]);
            if (attribute == null) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_0);
            if (attribute.GetFunction == null) return command.NewErrorResponse(ErrorCode.ATTRIBUTE_NOT_GET_ABLE);
            
            // Non-string attributes are read element by element: a UINT16 attribute with Count 3
            // gets a 6-byte buffer and the getter for element i writes into bytes 2i to 2i+1.
            if (DataType.CHAR != attribute.DataType)
            {
                var buffer = new byte[attribute.DataType.Size * attribute.Count];
                for (int i = 0; i < attribute.Count; i++)
                {
                    attribute.GetFunction(new ListSegment<byte>(buffer, attribute.DataType.Size * i, attribute.DataType.Size), i);
                }

                return command.NewResponse(buffer);
            }
            
            // A string getter writes into a fixed 255-byte buffer at index 0; the reply keeps only
            // the bytes before the first zero byte, or all 255 if no zero appears.
            var stringBuffer = new byte[255];
            attribute.GetFunction(stringBuffer, 0);
            var length = 0;
            for (; length < stringBuffer.Length && stringBuffer[length] != 0; length++);
            return command.NewResponse(new ListSegment<byte>(stringBuffer, 0, length));
        }

        protected Message HandleGetIndexedAttribute(Message command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            var attribute = this.attributeList.Find(cand => cand.Id == command.CmdExt[0]);
            if (attribute == null) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_0);
            if (attribute.GetFunction == null) return command.NewErrorResponse(ErrorCode.ATTRIBUTE_NOT_GET_ABLE);
            // The element index in the second extension byte must be below Count; strings cannot
            // be read by index and report the same extension error.
            if (command.CmdExt[1] >= attribute.Count) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_1);
            if (DataType.CHAR == attribute.DataType) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_1);

            var buffer = new byte[attribute.DataType.Size];
            attribute.GetFunction(buffer, command.CmdExt[1]);

            return command.NewResponse(buffer);
        }

        protected Message HandleSetAttribute(Message command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            var attribute = this.attributeList.Find(cand => cand.Id == command.CmdExt[0]);
            if (attribute == null) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_0);
            if (attribute.SetFunction == null) return command.NewErrorResponse(ErrorCode.ATTRIBUTE_NOT_SET_ABLE);

            if (DataType.CHAR != attribute.DataType)
            {
                // The payload must be exactly DataType.Size times Count bytes, so a 4-element
                // UINT16 attribute accepts only 8 bytes; each element's slice is then passed to
                // the setter with its index.
                if (command.Data.Count > attribute.DataType.Size * attribute.Count)
                {
                    return command.NewErrorResponse(ErrorCode.TOO_MUCH_DATA);
                }
                if (command.Data.Count < attribute.DataType.Size * attribute.Count)
                {
                    return command.NewErrorResponse(ErrorCode.NOT_ENOUGH_DATA);
                }

                for (int i = 0; i < attribute.Count; i++)
                {
                    attribute.SetFunction(new ReadOnlyListSegment<byte>(command.Data, attribute.DataType.Size * i, attribute.DataType.Size), i);
                }
            }
            else
            {
                // A string attribute receives the whole payload at once, with no length check.
                attribute.SetFunction(command.Data, 0);
            }

            return command.NewResponse();
        }

        protected Message HandleSetIndexedAttribute(Message command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            var attribute = this.attributeList.Find(cand => cand.Id == command.CmdExt[0]);
            if (attribute == null) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_0);
            if (attribute.SetFunction == null) return command.NewErrorResponse(ErrorCode.ATTRIBUTE_NOT_SET_ABLE);
            // Checks run in this order, so for a CHAR attribute the reply is an extension error
            // even when the payload size is also wrong, and a wrong payload size is reported
            // before a bad index.
            if (DataType.CHAR == attribute.DataType) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_1);
            if (command.Data.Count > attribute.DataType.Size) return command.NewErrorResponse(ErrorCode.TOO_MUCH_DATA);
            if (command.Data.Count < attribute.DataType.Size) return command.NewErrorResponse(ErrorCode.NOT_ENOUGH_DATA);
            if (command.CmdExt[1] >= attribute.Count) return command.NewErrorResponse(ErrorCode.INVALID_CMD_EXT_1);

            attribute.SetFunction(new ReadOnlyListSegment<byte>(command.Data, 0, attribute.DataType.Size), command.CmdExt[1]);

            return command.NewResponse();
        }

        /// <summary>
        /// Duplicate attribute ids throw InvalidOperationException, so a subclass registering the
        /// same id twice fails during construction.
        /// </summary>
        protected void Register(LocalAttribute attribute)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(attribute != null, "attribute != null");
            if (this.attributeList.Exists(item => item.Id == attribute.Id))
            {
                throw new InvalidOperationException("An attribute with ID {0} has already been registered".Format(attribute.Id));
            }

            this.attributeList.Add(attribute);
        }

        /// <summary>
        /// Same uniqueness rule as for attributes, keyed on the command id.
        /// </summary>
        protected void Register(LocalCommand command)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(command != null, "command != null");
            if (this.commandList.Exists(item => item.Id == command.Id))
            {
                throw new InvalidOperationException("A command with ID {0} has already been registered".Format(command.Id));
            }

            this.commandList.Add(command);
        }
    }
}
