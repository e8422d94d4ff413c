using postit.enums;
using postit.local;
using System;

namespace postit.applicationdata
{
  /// <summary>
  /// An ApplicationDataFactory contains methods for creating instances of the
  /// ApplicationDataInstance class.
  /// </summary>
  public static class ApplicationDataFactory
  {
    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<Boolean> NewBoolInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      // Ids below ApplicationData.MinimumInstanceId are rejected above. Count is a Byte, so an ADI
      // array holds at most 255 elements and defaults to one.
      ApplicationDataInstance<Boolean>.Builder adiBuilder = new ApplicationDataInstance<Boolean>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      adiBuilder.SetDataType(DataType.BOOL);
      // Both lambdas drop the bigEndian flag, so the byte order requested by ApplicationData has
      // no effect on BOOL conversion.
      adiBuilder.SetProcessDataParser((input, bigEndian) => TORRELIO.Common.Converter.ToBool(input));
      // No minimum or maximum is set for BOOL, unlike the numeric factories.
      adiBuilder.SetProcessDataRenderer((output, value, bigEndian) => TORRELIO.Common.Converter.GetBytes(output, value));

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<Int32> NewIntInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<Int32>.Builder adiBuilder = new ApplicationDataInstance<Int32>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      adiBuilder.SetDataType(DataType.SINT32);
      // The limits span the whole Int32 range, so they record the type's range and never narrow
      // what the instance accepts.
      adiBuilder.SetMaxValue(Int32.MaxValue);
      adiBuilder.SetMinValue(Int32.MinValue);
      // Method groups are used here, unlike the BOOL lambdas, so the parser and renderer receive
      // the bigEndian flag and byte order is honoured.
      adiBuilder.SetProcessDataParser(TORRELIO.Common.Converter.ToInt32);
      adiBuilder.SetProcessDataRenderer(TORRELIO.Common.Converter.GetBytes);

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<Int16> NewShortInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<Int16>.Builder adiBuilder = new ApplicationDataInstance<Int16>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      adiBuilder.SetDataType(DataType.SINT16);
      // The limits span the whole Int16 range, -32768 to 32767, matching SINT16.
      adiBuilder.SetMaxValue(Int16.MaxValue);
      adiBuilder.SetMinValue(Int16.MinValue);
      // Method groups pass the bigEndian flag through, so the caller's byte order applies.
      adiBuilder.SetProcessDataParser(TORRELIO.Common.Converter.ToInt16);
      adiBuilder.SetProcessDataRenderer(TORRELIO.Common.Converter.GetBytes);

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<String> NewStringInstance(UInt16 id)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<String>.Builder adiBuilder = new ApplicationDataInstance<String>.Builder();
      adiBuilder.SetId(id);
      // A string ADI is always a single element and this factory takes no count. The string's
      // length is left to the converter.
      adiBuilder.SetNumberOfElements(1);
      adiBuilder.SetDataType(DataType.CHAR);
      // The bigEndian flag is dropped, so byte order does not affect CHAR conversion.
      adiBuilder.SetProcessDataParser((input, bigEndian) => TORRELIO.Common.Converter.ToString(input));
      adiBuilder.SetProcessDataRenderer((output, value, bigEndian) => TORRELIO.Common.Converter.GetBytes(output, value));

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<Byte> NewUnsignedByteInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<Byte>.Builder adiBuilder = new ApplicationDataInstance<Byte>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      // No limits are set for UINT8; the Byte type alone bounds values to 0 to 255.
      adiBuilder.SetDataType(DataType.UINT8);
      // A single byte has no byte order, and the lambdas ignore the bigEndian flag.
      adiBuilder.SetProcessDataParser((input, bigEndian) => TORRELIO.Common.Converter.ToUInt8(input));
      adiBuilder.SetProcessDataRenderer((output, value, bigEndian) => TORRELIO.Common.Converter.GetBytes(output, value));

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<UInt16> NewUnsignedShortInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<UInt16>.Builder adiBuilder = new ApplicationDataInstance<UInt16>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      adiBuilder.SetDataType(DataType.UINT16);
      // The limits span the whole UInt16 range, 0 to 65535.
      adiBuilder.SetMaxValue(UInt16.MaxValue);
      adiBuilder.SetMinValue(UInt16.MinValue);
      // Method groups pass the bigEndian flag through, so the caller's byte order applies.
      adiBuilder.SetProcessDataParser(TORRELIO.Common.Converter.ToUInt16);
      adiBuilder.SetProcessDataRenderer(TORRELIO.Common.Converter.GetBytes);

      return adiBuilder.Build();
    }

    /// <summary>
    /// Creates a new instance of the ADI class.
    /// </summary>
    /// <param name="id">The ADI instance id to use.</param>
    /// <param name="count">The ADI array count.</param>
    /// <returns>A new instance of the ADI class.</returns>
    public static ApplicationDataInstance<UInt32> NewUnsignedIntInstance(UInt16 id, Byte count = 1)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentException>(id >= ApplicationData.MinimumInstanceId, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");

      ApplicationDataInstance<UInt32>.Builder adiBuilder = new ApplicationDataInstance<UInt32>.Builder();
      adiBuilder.SetId(id);
      adiBuilder.SetNumberOfElements(count);
      adiBuilder.SetDataType(DataType.UINT32);
      // The limits span the whole UInt32 range, 0 to 4294967295.
      adiBuilder.SetMaxValue(UInt32.MaxValue);
      adiBuilder.SetMinValue(UInt32.MinValue);
      // Method groups pass the bigEndian flag through, so the caller's byte order applies.
      adiBuilder.SetProcessDataParser(TORRELIO.Common.Converter.ToUInt32);
      adiBuilder.SetProcessDataRenderer(TORRELIO.Common.Converter.GetBytes);

      return adiBuilder.Build();
    }
  }
}
