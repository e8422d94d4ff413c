/*
 * Defines a closed set of error codes, each pairing a numeric id with a message text, as static
 * readonly instances of a class with a private constructor, so no other values can exist. Callers
 * turn an instance into its id through the implicit byte or int conversion, or into its text
 * through the string conversion. They turn an id back into an instance with GetById, which throws
 * when nothing matches, or with TryGetById, which returns null instead. Both lookups scan Values,
 * so every constant must also be yielded there to be found.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace postit.enums
{
    public class ErrorCode
    {
        /// <summary>
        /// The shown instances use ids 0x02 to 0x10 and 0xFF, which leaves 0x00, 0x01 and 0x11 to
        /// 0xFE without an entry.
        /// </summary>
        private readonly int id;
        [NotNull]
        private readonly string error;

        /// <summary>
        /// Nothing checks that ids are unique, so a repeated id would make both lookups return
        /// whichever instance Values yields first.
        /// </summary>
        private ErrorCode(int id, [NotNull] string error)
        {
            this.error = error;
            this.id = id;
        }

        /// <summary>
        /// Every shown id fits in a byte, so the cast returns it unchanged; for example,
        /// OBJECT_SPECIFIC_ERROR gives 0xFF.
        /// </summary>
        public static implicit operator byte([NotNull] ErrorCode code)
        {
            #region Code Contracts
            
            // A null argument throws rather than yielding a default value, here and in the int and
            // string conversions.
            if (code == null) throw new ArgumentNullException("code", "code != null");

            #endregion

            return (byte) code.id;
        }

        public static implicit operator int([NotNull] ErrorCode code)
        {
            #region Code Contracts
            
            if (code == null) throw new ArgumentNullException("code", "code != null");

            #endregion

            return code.id;
        }

        /// <summary>
        /// Yields the message text; for example, TOO_MUCH_DATA converts to "Too Much Data".
        /// </summary>
        [NotNull]
        public static implicit operator string([NotNull] ErrorCode code)
        {
            #region Code Contracts
            
            if (code == null) throw new ArgumentNullException("code", "code != null");

            #endregion

            return code.error;
        }

        /// <exception cref="ArgumentException">Could not find an error code with the given id.</exception>
        [NotNull]
        public static ErrorCode GetById(int id)
        {
            // Linear scan over the 16 entries in Values, in which the first matching id wins.
            foreach (ErrorCode ec in Values)
            {
                if (ec.id == id)
                {
                    return ec;
                }
            }

            // Reached for any id with no entry, such as 0x01 or 0x11.
            throw new ArgumentException(string.Format("Could not find an error code with id {0:d}.", id));
        }

        /// <summary>
        ///     Attempts to find an <see cref="ErrorCode" /> with the given id.
        /// </summary>
        /// <returns>
        ///     An <see cref="ErrorCode" />, <b>or</b> <c>null</c> if an <see cref="ErrorCode" /> with the given id could not be found.
        /// </returns>
        [CanBeNull]
        public static ErrorCode TryGetById(int id)
        {
            foreach (ErrorCode ec in Values)
            {
                if (ec.id == id)
                {
                    return ec;
                }
            }

            // Unlike GetById, a miss returns null, so callers must check the result before
            // converting or using it.
            return null;
        }

        /// <summary>
        /// As an iterator it runs again on each enumeration and yields the constants in ascending
        /// id order. A constant left out here still exists but can't be found by id.
        /// </summary>
        [NotNull, ItemNotNull]
        public static IEnumerable<ErrorCode> Values
        {
            get
            {
                yield return INVALID_MESSAGE_FORMAT;
                yield return UNSUPPORTED_OBJECT;
                yield return UNSUPPORTED_INSTANCE;
                yield return UNSUPPORTED_COMMAND;
                yield return INVALID_CMD_EXT_0;
                yield return INVALID_CMD_EXT_1;
                yield return ATTRIBUTE_NOT_SET_ABLE;
                yield return ATTRIBUTE_NOT_GET_ABLE;
                yield return TOO_MUCH_DATA;
                yield return NOT_ENOUGH_DATA;
                yield return OUT_OF_RANGE;
                yield return INVALID_STATE;
                yield return OUT_OF_RESOURCES;
                yield return SEGMENTATION_FAILURE;
                yield return SEGMENTATION_BUFFER_OVERFLOW;
                yield return OBJECT_SPECIFIC_ERROR;
            }
        }

        [NotNull]
        public static readonly ErrorCode INVALID_MESSAGE_FORMAT = new ErrorCode(0x02, "Invalid message format");

        [NotNull]
        public static readonly ErrorCode UNSUPPORTED_OBJECT = new ErrorCode(0x03, "Unsupported object");

        [NotNull]
        public static readonly ErrorCode UNSUPPORTED_INSTANCE = new ErrorCode(0x04, "Unsupported instance");

        [NotNull]
        public static readonly ErrorCode UNSUPPORTED_COMMAND = new ErrorCode(0x05, "Unsupported command");

        [NotNull]
        public static readonly ErrorCode INVALID_CMD_EXT_0 = new ErrorCode(0x06, "Invalid CmdExt[0]");

        [NotNull]
        public static readonly ErrorCode INVALID_CMD_EXT_1 = new ErrorCode(0x07, "Invalid CmdExt[1]");

        [NotNull]
        public static readonly ErrorCode ATTRIBUTE_NOT_SET_ABLE = new ErrorCode(0x08, "Attribute not Set-able");

        [NotNull]
        public static readonly ErrorCode ATTRIBUTE_NOT_GET_ABLE = new ErrorCode(0x09, "Attribute not Get-able");

        [NotNull]
        public static readonly ErrorCode TOO_MUCH_DATA = new ErrorCode(0x0A, "Too Much Data");

        [NotNull]
        public static readonly ErrorCode NOT_ENOUGH_DATA = new ErrorCode(0x0B, "Not Enough Data");

        [NotNull]
        public static readonly ErrorCode OUT_OF_RANGE = new ErrorCode(0x0C, "Out of range");

        [NotNull]
        public static readonly ErrorCode INVALID_STATE = new ErrorCode(0x0D, "Invalid state");

        [NotNull]
        public static readonly ErrorCode OUT_OF_RESOURCES = new ErrorCode(0x0E, "Out of resources");

        [NotNull]
        public static readonly ErrorCode SEGMENTATION_FAILURE = new ErrorCode(0x0F, "Segmentation failure");

        [NotNull]
        public static readonly ErrorCode SEGMENTATION_BUFFER_OVERFLOW = new ErrorCode(0x10, "Segmentation buffer overflow");

        [NotNull]
        public static readonly ErrorCode OBJECT_SPECIFIC_ERROR = new ErrorCode(0xFF, "Object Specific Error");
    } // class ErrorCode
} // namespace postit.enums
