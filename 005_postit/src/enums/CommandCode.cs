/*
 * Defines a closed set of eight command codes as fixed static instances, each pairing a byte id
 * with a display name. Instances convert implicitly to their byte id or to their name, so they can
 * be passed wherever a byte or string is expected. GetById maps an incoming number back to an
 * instance by scanning Values in declaration order.
 */
using System;
using System.Collections.Generic;

namespace postit.enums
{
    public class CommandCode
    {
        public static readonly CommandCode GET_ATTRIBUTE = new CommandCode(1, "Get_Attribute");
        public static readonly CommandCode SET_ATTRIBUTE = new CommandCode(2, "Set_Attribute");
        public static readonly CommandCode CREATE = new CommandCode(3, "Create");
        public static readonly CommandCode DELETE = new CommandCode(4, "Delete");
        public static readonly CommandCode RESET = new CommandCode(5, "Reset");
        public static readonly CommandCode GET_ENUM_STRING = new CommandCode(6, "Get_Enum_String");
        public static readonly CommandCode GET_INDEXED_ATTRIBUTE = new CommandCode(7, "Get_Indexed_Attribute");
        public static readonly CommandCode SET_INDEXED_ATTRIBUTE = new CommandCode(8, "Set_Indexed_Attribute");

        private readonly byte id;
        private readonly string name;

        /// <summary>
        /// The constructor is private, so the static fields above are the only instances that can
        /// exist, and callers can compare codes by reference.
        /// </summary>
        private CommandCode(byte id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public static implicit operator byte(CommandCode code)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(code != null, "code != null");
            return code.id;
        }

        public static implicit operator string(CommandCode code)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(code != null, "code != null");
            return code.name;
        }

        /// <summary>
        /// Linear search over Values; for example id 6 returns GET_ENUM_STRING. An id that no code
        /// carries, such as 0 or 9, raises ArgumentException rather than returning null.
        /// </summary>
        public static CommandCode GetById(int id)
        {
            foreach (var value in Values)
            {
                if (value.id == id)
                {
                    return value;
                }
            }
            throw new System.ArgumentException(string.Format("Could not find a command code with id {0:d}.", id));
        }

        /// <summary>
        /// Lazily yields every code in id order 1 to 8; a new code must be added both as a field
        /// and here, or GetById will not find it.
        /// </summary>
        public static IEnumerable<CommandCode> Values
        {
            get
            {
                yield return CommandCode.GET_ATTRIBUTE;
                yield return CommandCode.SET_ATTRIBUTE;
                yield return CommandCode.CREATE;
                yield return CommandCode.DELETE;
                yield return CommandCode.RESET;
                yield return CommandCode.GET_ENUM_STRING;
                yield return CommandCode.GET_INDEXED_ATTRIBUTE;
                yield return CommandCode.SET_INDEXED_ATTRIBUTE;
            }
        }
    }
}
