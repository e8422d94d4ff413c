using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

using static TORRELIO.Common.AbccTypes;


namespace TORRELIO.Common
{
   /// <summary>
   ///    Static class that converts between ABCC structure elements and
   ///    C# variables.
   /// </summary>
   /// <remarks>
   ///    All ABCC interface types are serialized as little endian ordered
   ///    unsigned four byte integers,<see cref="StringEncoding"/> character
   ///    encoded strings, or structures composed of those types. This includes
   ///    the types designated as signed, i.e. ABCC_DATA_TYPE_SINT8.
   ///    Furthermore, booleans are equivalent to a byte with a value of zero
   ///    (false), or non-zero (true).
   /// </remarks>
   public static class Converter
   {
      /// <summary>
      ///    Gets the serialized version of a <see cref="bool"/> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      public static void GetBytes(IList<byte> output, bool value)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 1, "output must have space for the value." );

         output[0] = (byte)( value ? 1 : 0 );
      }

      /// <summary>
      ///    Gets the serialized version of a <c>uint8_t</c> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      public static void GetBytes(IList<byte> output, byte value)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 1, "output must have space for the value." );

         output[0] = value;
      }

      /// <summary>
      ///    Gets the serialized version of a <c>int16_t</c> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      public static void GetBytes(IList<byte> output, short value, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 2, "output must have space for the value." );

         // Each pass stores the low byte, then shifts it out, so bytes come out least significant
         // first. With bigEndian the index is mirrored (1 - i), so 0x1234 gives 34 12
         // little-endian and 12 34 big-endian.
         for (int i = 0; i < sizeof( short );)
         {
            output[bigEndian ? 1 - i++ : i++] = (byte)( value & byte.MaxValue );
            // The right shift on a signed short keeps the sign, but only two bytes are written, so
            // the filled high bits never reach the output. -2 gives FE FF.
            value >>= 8;
         }
      }

      /// <summary>
      ///    Gets the serialized version of a <c>uint16_t</c> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      public static void GetBytes(IList<byte> output, ushort value, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 2, "output must have space for the value." );

         // Same layout as the short overload. 0xABCD gives CD AB by default and AB CD with
         // bigEndian set.
         for (int i = 0; i < sizeof( ushort );)
         {
            output[bigEndian ? 1 - i++ : i++] = (byte)( value & byte.MaxValue );
            value >>= 8;
         }
      }

      /// <summary>
      ///    Gets the serialized version of a <c>int32_t</c> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      public static void GetBytes(IList<byte> output, int value, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 4, "output must have space for the value." );

         // The index is mirrored with 3 - i for big-endian. 0x01020304 gives 04 03 02 01 by
         // default and 01 02 03 04 with bigEndian.
         for (int i = 0; i < sizeof( int );)
         {
            output[bigEndian ? 3 - i++ : i++]= (byte)( value & byte.MaxValue );
            // The arithmetic shift on a negative int fills with ones. Only four bytes are stored,
            // so this has no effect on the result.
            value >>= 8;
         }
      }

      /// <summary>
      ///    Gets the serialized version of a <c>uint32_t</c> value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      public static void GetBytes(IList<byte> output, uint value, bool bigEndian=false)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentException>( output.Count >= 4, "output must have space for the value." );

         // This is the unsigned twin of the int overload, and the byte layout is the same.
         for (int i = 0; i < sizeof( uint );)
         {
            output[bigEndian ? 3 - i++ : i++] = (byte)( value & byte.MaxValue );
            value >>= 8;
         }
      }

      /// <summary>
      ///    Gets the serialized version of a <c>char[]</c> string value
      /// </summary>
      /// <param name="output">
      ///    Output container that holds the serialized value.
      /// </param>
      /// <param name="value">
      ///    The value to be serialized.
      /// </param>
      /// <remarks>
      ///    The current implementation serializes the string, but it does not maintain
      ///    fixed type length or add null termination. As such, fixed type arrays must be padded with zeros
      ///    elsewhere in code.
      /// </remarks>
      public static void GetBytes(IList<byte> output, string value)
      {
         Contract.Requires<ArgumentNullException>( output != null, "output" );
         Contract.Requires<ArgumentNullException>( value != null, "value" );
         // The space check counts characters, not encoded bytes. If StringEncoding makes more
         // bytes than characters, the indexer overruns the output and throws there.
         Contract.Requires<ArgumentException>( output.Count >= value.Length, "output must have space for the value." );

         int index = 0;

         // Bytes are written from index 0 with no terminator or padding, and anything past the
         // encoded length is left as it was.
         foreach (byte element in StringEncoding.GetBytes( value ))
         {
            output[index++] = element;
         }
      }

      /// <summary>
      ///    Gets the <see cref="bool"/> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <see cref="bool"/>.
      /// </returns>
      public static bool ToBool(IReadOnlyList<byte> input)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 1, "Not enough bytes to parse." );

         // Any non-zero byte reads as true, matching the serialization rule in the class remarks.
         return input[0] != 0;
      }

      /// <summary>
      ///    Gets the <c>uint8_t</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>uint8_t</c>.
      /// </returns>
      public static byte ToUInt8(IReadOnlyList<byte> input)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 1, "Not enough bytes to parse." );

         return input[0];
      }

      /// <summary>
      ///    Gets the <c>int16_t</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>int16_t</c>.
      /// </returns>
      public static short ToInt16(IReadOnlyList<byte> input, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 2, "Not enough bytes to parse." );

         ushort ret = default( ushort );

         // The loop reads from the highest index down and shifts the value left each time. For
         // little-endian input 34 12, byte 1 (0x12) is read first, giving 0x1234.
         for (int i = sizeof( short ); i > 0; )
         {
            // The value is built as unsigned and cast to short at the end. This way FE FF gives -2
            // without sign extension during the shifts.
            ret = (ushort)( ( ret << 8 ) | ( input[bigEndian ? 1 - --i : --i] ) );
         }

         return (short)ret;
      }

      /// <summary>
      ///    Gets the <c>uint16_t</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>uint16_t</c>.
      /// </returns>
      public static ushort ToUInt16(IReadOnlyList<byte> input, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 2, "Not enough bytes to parse." );

         ushort ret = default( ushort );

         // With bigEndian the index becomes 1 - i, so input 12 34 is read from index 0 first and
         // still gives 0x1234.
         for (int i = sizeof( ushort ); i > 0;)
         {
            ret <<= 8;
            ret |= (ushort)( input[bigEndian ? 1 - --i : --i] );
         }

         return ret;
      }

      /// <summary>
      ///    Gets the <c>int32_t</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>int32_t</c>.
      /// </returns>
      public static int ToInt32(IReadOnlyList<byte> input, bool bigEndian=false)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 4, "Not enough bytes to parse." );

         int ret = 0;

         // Once all four bytes are shifted in, a top byte of 0x80 or more makes the result
         // negative. FF FF FF FF gives -1.
         for (int i = sizeof( int ); i > 0;)
         {
            ret <<= 8;
            // A byte is promoted to int without sign extension, so OR-ing it in only sets the low
            // eight bits.
            ret |= (input[bigEndian ? 3 - --i : --i]);
         }

         return ret;
      }

      /// <summary>
      ///    Gets the <c>uint32_t</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <param name="bigEndian">
      ///    Use standard byte ordering? The default is little-endian.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>uint32_t</c>.
      /// </returns>
      public static uint ToUInt32(IReadOnlyList<byte> input, bool bigEndian = false)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );
         Contract.Requires<ArgumentException>( input.Count >= 4, "Not enough bytes to parse." );

         uint ret = 0;

         // The index mirrors as in ToInt32, so 01 02 03 04 reads as 0x04030201 little-endian and
         // 0x01020304 big-endian.
         for (int i = sizeof( uint ); i > 0;)
         {
            ret <<= 8;
            ret |= ( input[bigEndian ? 3 - --i : --i] );
         }

         return ret;
      }

      /// <summary>
      ///    Gets the <c>char[]</c> equivalent of serialized data
      /// </summary>
      /// <param name="input">
      ///    Input container that holds the serialized value.
      /// </param>
      /// <returns>
      ///    Value of the serialized data with type <c>char[]</c>.
      /// </returns>
      /// <remarks>
      ///    The current implementation simply deserializes the string, which means there is
      ///    no maintained concept of fixed type length or null termination.
      /// </remarks>
      public static string ToString(IReadOnlyList<byte> input)
      {
         Contract.Requires<ArgumentNullException>( input != null, "input" );

         // The whole input is decoded, including any trailing zero bytes, because nothing trims at
         // a terminator.
         return StringEncoding.GetString( input.ToArray() );
      }
   }
}
