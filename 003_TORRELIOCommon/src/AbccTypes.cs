/*
 * Converts values of a fixed set of primitive types, their sequences and strings to and from the
 * byte layout used on the fieldbus, in a byte order the caller chooses. SupportedTypes lists the
 * scalar types and string. IsSupportedType and GetFieldbusSizeOfType check against that list and
 * feed the preconditions of ConvertFromBytes, which needs a byte count equal to the type's
 * fieldbus size except for strings. ConvertToBytes also accepts sequences of each element type and
 * swaps bytes per element when the host order differs from the requested one. Text goes through
 * the shared ISO-8859-1 encoding from StringEncoding in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Runtime.InteropServices;

namespace TORRELIO.Common
{
    public static class AbccTypes
    {
        #region Properties

        /// <summary>
        /// Created on first access by the Lazy field and shared after that. ISO-8859-1 is a
        /// single-byte encoding, so the byte count of encoded text equals its character count.
        /// </summary>
        public static Encoding StringEncoding
        {
            get
            {
                return stringEncoding.Value;
            }
        }

        /// <summary>
        /// A ReadOnlyCollection, so Add, Remove and indexer writes through this IList throw
        /// NotSupportedException. It holds only scalar types and string, with no array or list
        /// types such as int[].
        /// </summary>
        public static IList<Type> SupportedTypes
        {
            get
            {
                return supportedTypes;
            }
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Uses exact Type equality through the list's Contains, so typeof(int[]) returns false
        /// even though ConvertToBytes accepts an int array.
        /// </summary>
        [Pure]
        public static bool IsSupportedType(Type type)
        {
            return SupportedTypes.Contains(type);
        }

        /// <summary>
        /// Returns the byte count one value occupies on the fieldbus. For string this is the size
        /// of a single character, not of any particular string, which is why ConvertFromBytes skips
        /// its length check for strings.
        /// </summary>
        [Pure]
        public static int GetFieldbusSizeOfType(Type type)
        {
            Contract.Requires<ArgumentException>(IsSupportedType(type), "Unsupported type");

            // Substitutes char so that the size lookup below measures a fixed-size type.
            if (type == typeof(string))
            {
                type = typeof(Char);
            }

            int result;
            // Marshal.SizeOf would report a bool as a 4-byte Win32 BOOL, but both conversion
            // methods use one byte per bool, so the size is pinned to 1.
            if (type == typeof(Boolean))
            {
                result = 1;
            }
            else
            {
                // Marshal.SizeOf gives the unmanaged, marshaled size, for example 4 for Int32 and
                // 8 for UInt64.
                result = Marshal.SizeOf(type);
            }

            return result;
        }

        /// <summary>
        /// Dispatches on the runtime type. Each scalar is tested by exact type before its sequence
        /// form, and string is tested before IEnumerable&lt;Char&gt;, so a string is encoded as
        /// text. Most results are deferred LINQ sequences built from Select, Reverse and Concat, so
        /// the bytes are produced only when the caller enumerates them. Multi-byte numbers are
        /// reversed only when BitConverter.IsLittleEndian differs from toLittleEndian; bytes, bools
        /// and text never depend on that flag.
        /// </summary>
        public static IEnumerable<byte> ConvertToBytes(object abccValue, bool toLittleEndian)
        {
            Contract.Requires<ArgumentNullException>(abccValue != null, "abccValue");


            IEnumerable<byte> bytes;
            // BitConverter.GetBytes(bool) yields a single byte, 1 for true and 0 for false, which
            // matches the one-byte fieldbus size.
            if (abccValue.GetType() == typeof(Boolean))
            {
                bytes = BitConverter.GetBytes((bool)abccValue);
            }
            else if (abccValue is IEnumerable<Boolean>)
            {
                // Each bool becomes one whole byte with no bit packing, so {true, false, true}
                // gives 01 00 01.
                bytes = (abccValue as IEnumerable<Boolean>).Select(item => { return item ? (byte)1 : (byte)0; });
            }
            else if (abccValue.GetType() == typeof(SByte))
            {
                bytes = new byte[] { (byte)(sbyte)abccValue };
            }
            else if (abccValue is IEnumerable<SByte>)
            {
                bytes = (abccValue as IEnumerable<SByte>).Select(item => { return (byte)item; });
            }
            else if (abccValue.GetType() == typeof(Int16))
            {
                // Example on a little-endian host with toLittleEndian false: 0x0102 gives GetBytes
                // 02 01, which is reversed to 01 02.
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((Int16)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((Int16)abccValue);
                }
            }
            else if (abccValue is IEnumerable<Int16>)
            {
                // Starts empty and appends each element's bytes. The swap happens per element, so
                // element order is kept: Int16 {1, 2} in big-endian gives 00 01 00 02, and an
                // empty sequence gives no bytes.
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<Int16>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(Int32))
            {
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((Int32)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((Int32)abccValue);
                }
            }
            else if (abccValue is IEnumerable<Int32>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<Int32>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(Int64))
            {
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((Int64)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((Int64)abccValue);
                }
            }
            else if (abccValue is IEnumerable<Int64>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<Int64>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(Byte))
            {
                bytes = new byte[] { (byte)abccValue };
            }
            else if (abccValue is IEnumerable<Byte>)
            {                
                // The input sequence itself is returned, not a copy, so later changes to it show
                // up when the result is enumerated.
                bytes = abccValue as IEnumerable<byte>;
            } 
            else if (abccValue.GetType() == typeof(UInt16))
            {
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((UInt16)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((UInt16)abccValue);
                }
            }
            else if (abccValue is IEnumerable<UInt16>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<UInt16>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(UInt32))
            {
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((UInt32)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((UInt32)abccValue);
                }
            }
            else if (abccValue is IEnumerable<UInt32>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<UInt32>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(UInt64))
            {
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = BitConverter.GetBytes((UInt64)abccValue).Reverse();
                }
                else
                {
                    bytes = BitConverter.GetBytes((UInt64)abccValue);
                }
            }
            else if (abccValue is IEnumerable<UInt64>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<UInt64>))
                {
                    if (BitConverter.IsLittleEndian != toLittleEndian)
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item).Reverse());
                    }
                    else
                    {
                        bytes = bytes.Concat(BitConverter.GetBytes(item));
                    }
                }
            }
            else if (abccValue.GetType() == typeof(string))
            {
                // Each character gives one byte, with no length prefix or terminator added.
                bytes = StringEncoding.GetBytes((string)abccValue);
            }
            else if (abccValue.GetType() == typeof(Char))
            {
                bytes = StringEncoding.GetBytes(new char[] { (char)abccValue });
            }
            else if (abccValue is IEnumerable<Char>)
            {
                // Characters from any char sequence are buffered into an array and then encoded
                // the same way as a string.
                bytes = StringEncoding.GetBytes((abccValue as IEnumerable<Char>).ToArray());
            }
            else if (abccValue.GetType() == typeof(Single))
            {
                // Applies the same per-value swap as the integer branches, here to the IEEE 754
                // single-precision bytes.
                bytes = BitConverter.GetBytes((Single)abccValue);
                if (BitConverter.IsLittleEndian != toLittleEndian)
                {
                    bytes = bytes.Reverse();
                }
            }
            else if (abccValue is IEnumerable<Single>)
            {
                bytes = new byte[0];

                foreach (var item in (abccValue as IEnumerable<Single>))
                {
                    bytes = bytes.Concat(BitConverter.IsLittleEndian != toLittleEndian
                        ? BitConverter.GetBytes(item).Reverse() : BitConverter.GetBytes(item));
                }
            }
            else
            {
                // Reached for any type without a branch, for example double or a List<double>.
                throw new NotImplementedException(string.Format("Values of type {0} is not yet supported.", abccValue.GetType().Name));
            }

            return bytes;
        }

        /// <summary>
        /// Reverses ConvertToBytes for one scalar or a string. isLittleEndian gives the byte order
        /// of value, and the bytes are brought into host order before BitConverter reads them.
        /// </summary>
        public static object ConvertFromBytes(IList<byte> value, Type type, bool isLittleEndian)
        {
            Contract.Requires<ArgumentNullException>(value != null, "value");
            Contract.Requires<ArgumentNullException>(type != null, "type");
            Contract.Requires<ArgumentException>(IsSupportedType(type), "Unsupported type");
            // Fixed-size types must get exactly their fieldbus size, for example 4 bytes for
            // Int32. A string, whose size entry covers only one character, may have any length.
            Contract.Requires<ArgumentException>(value.Count == GetFieldbusSizeOfType(type) || type == typeof(string), "Invalid length of byte sequence.");
            
            // Built only when a multi-byte branch reads Value, so the single-byte and text
            // branches skip the copy. Reversing the whole sequence is correct because it holds
            // exactly one value: big-endian 00 00 01 00 for Int32 on a little-endian host becomes
            // 00 01 00 00, which reads as 256.
            var hostOrderBytes = new Lazy<byte[]>
            (
                () => isLittleEndian == BitConverter.IsLittleEndian
                    ? value.ToArray()
                    : value.Reverse().ToArray()
            );

            object result;
            if (type == typeof(Boolean))
            {
                // Any nonzero byte reads as true, not only 1.
                result = value[0] != 0;
            }
            else if (type == typeof(SByte))
            {
                result = (sbyte)value[0];
            }
            else if (type == typeof(Int16))
            {                
               result = BitConverter.ToInt16(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(Int32))
            {
                result = BitConverter.ToInt32(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(Int64))
            {
                result = BitConverter.ToInt64(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(Byte))
            {
                result = value[0];
            }
            else if (type == typeof(UInt16))
            {
                result = BitConverter.ToUInt16(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(UInt32))
            {
                result = BitConverter.ToUInt32(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(UInt64))
            {
                result = BitConverter.ToUInt64(hostOrderBytes.Value, 0);
            }
            else if (type == typeof(Char) || type == typeof(string))
            {
                // Char and string both decode to a string, so a Char request returns a
                // one-character string rather than a char.
                result = StringEncoding.GetString(value.ToArray());
            }
            else if (type == typeof(Single))
            {
                result = BitConverter.ToSingle(hostOrderBytes.Value, 0);
            }
            else
            {
                throw new NotImplementedException(string.Format("The type {0} is not yet supported.", type.Name));
            }
            return result;
        }
        #endregion

        #region Variables

        /// <summary>
        /// The encoding is looked up once, on first use of StringEncoding. The default Lazy mode
        /// lets only one thread create it.
        /// </summary>
        private static Lazy<Encoding> stringEncoding = 
            new Lazy<Encoding>(() => Encoding.GetEncoding("ISO-8859-1"));
        /// <summary>
        /// Membership here decides what IsSupportedType, and through it GetFieldbusSizeOfType and
        /// ConvertFromBytes, accept. A type added here also needs branches in both conversion
        /// methods, or they throw NotImplementedException.
        /// </summary>
        private static readonly IList<Type> supportedTypes = new ReadOnlyCollection<Type>(
            new Type[] 
            { 
                typeof(Boolean), 
                typeof(SByte), 
                typeof(Int16), 
                typeof(Int32), 
                typeof(Int64), 
                typeof(Byte), 
                typeof(UInt16), 
                typeof(UInt32), 
                typeof(UInt64), 
                typeof(Char),
                typeof(string),
                typeof(Single)
            });

        #endregion
    }
}
