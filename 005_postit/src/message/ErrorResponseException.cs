/*
 * Represents an error response as an exception that holds the raw error code byte and any extra
 * bytes sent with it. The message text gives the code in hex plus its ErrorCode text. Both values
 * survive serialization: GetObjectData writes them and the protected constructor reads them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace postit.message
{
    [Serializable]
    public class ErrorResponseException : Exception
    {
        #region Non-Serializable Members

        /// <summary>
        /// Written under VersionKey alongside the other entries during serialization.
        /// </summary>
        private const int CurrentVersion = 1;
        private const String VersionKey = "Version";
        private const String ErrorCodeKey = "ErrorCode";
        private const String ExtendedObjectSpecificErrorInfoKey = "ExtendedObjectSpecificErrorInfo";

        /// <summary>
        /// Not null after either constructor: the public one substitutes an empty array for null,
        /// and deserialization restores the stored array.
        /// </summary>
        [NotNull]
        private readonly IEnumerable<byte> extendedObjectSpecificErrorInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the exception for an error response with the given error code and extra bytes.
        /// </summary>
        public ErrorResponseException(byte errorCode, [CanBeNull] IEnumerable<byte> extendedObjectSpecificErrorInfo)
            : base(string.Format("The error response carries error code 0x{0:X2} ({1}).", errorCode,
                postit.enums.ErrorCode.TryGetById(errorCode) != null ? (string) postit.enums.ErrorCode.TryGetById(errorCode) : "unknown"))
        {
            // The property shares its name with the enums type, which is why the base call spells
            // out postit.enums.ErrorCode. With 0x0A the message reads "The error response carries
            // error code 0x0A (Too Much Data).", and an id with no entry, such as 0x01, shows
            // "unknown".
            ErrorCode = errorCode;
            this.extendedObjectSpecificErrorInfo = extendedObjectSpecificErrorInfo ?? new byte[0];
        }

        protected ErrorResponseException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            #region Code Contracts

            if (info == null) throw new ArgumentNullException("info", "info != null");

            #endregion

            // Uses the same keys that GetObjectData writes.
            ErrorCode = info.GetByte(ErrorCodeKey);
            // Read as byte[] because GetObjectData stores a ToArray copy rather than the original
            // enumerable.
            extendedObjectSpecificErrorInfo = (IEnumerable<byte>) info.GetValue(ExtendedObjectSpecificErrorInfoKey, typeof (byte[]));
        }

        #endregion

        #region Public members

        public byte ErrorCode
        {
            get; private set;
        } // byte ErrorCode { get; private set; }

        [NotNull]
        public IEnumerable<byte> ExtendedObjectSpecificErrorInfo
        {
            get
            {
                return extendedObjectSpecificErrorInfo;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            #region Code Contracts

            if (info == null) throw new ArgumentNullException("info", "info != null");
            
            #endregion
            
            // The base call runs first so the standard exception data is stored along with these
            // entries.
            base.GetObjectData(info, context);
            info.AddValue(VersionKey, CurrentVersion);
            info.AddValue(ErrorCodeKey, ErrorCode);
            // ToArray turns the enumerable into a byte array, the type that the deserializing
            // constructor asks for.
            info.AddValue(ExtendedObjectSpecificErrorInfoKey, ExtendedObjectSpecificErrorInfo.ToArray());
        }

        #endregion
    } // class ErrorResponseException
} // namespace postit.message
