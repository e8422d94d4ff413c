using postit.local;
using System;
using System.Collections.Generic;

namespace postit.applicationdata
{
  /// <summary>
  /// ApplicationData is the Local object containing the Application Data ADI:s.
  /// </summary>
  public class ApplicationData : Local<IApplicationDataInstance>
  {
    /// <summary>
    /// The id value of the Application Data object.
    /// </summary>
    public const Byte AbccObjectID = 0xFE;

    /// <summary>
    /// The supported revision number of this implementation of Application Data.
    /// </summary>
    private const Byte SupportedRevision = 0x02;

    /// <summary>
    /// The Application Data name.
    /// </summary>
    private const String ObjectName = "Application Data";

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationData"/> class.
    /// </summary>
    public ApplicationData()
      : base(AbccObjectID)
    {
    }

    /// <summary>
    /// Copies the Application Data ADI Instances's Process Data into the subsequent memory
    /// locations in the Input Process Data description, starting from the location indicated
    /// in the mapping.
    /// </summary>
    /// <param name="input">The collection the process data is stored in.</param>
    /// <param name="instanceId">The instance index of the ADI process data refers to.</param>
    /// <param name="isBigEndian">True if process data should be converted into big endian, else false.</param>
    public void HandleReceivedAdiProcessData(IReadOnlyList<byte> input, ushort instanceId, Boolean isBigEndian)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentNullException>(input != null, "input");

      // Parse and translate to host
      IApplicationDataInstance appDataInstance = Get(instanceId);
      // The endianness flag is passed through unchanged. The instance's parser decides whether
      // byte order matters for its type.
      appDataInstance.SetValues(input, isBigEndian);
    }

    /// <summary>
    /// Copies the subsequent process data in the Output Process Data description, starting
    /// from the location indicated in the mapping, into the respective instances of
    /// the Application Data object.
    /// </summary>
    /// <param name="output">The collection the process data shall be stored in.</param>
    /// <param name="instanceId">The instance index of the ADI process data refers to.</param>
    /// <param name="toBigEndian">True if process data should be converted into big endian, else false.</param>
    public void HandleTransmitAdiProcessData(IList<byte> output, ushort instanceId, Boolean toBigEndian)
    {
      // Precondition(s)
      System.Diagnostics.Contracts.Contract.Requires<ArgumentNullException>(output != null, "output");

      // Render host bytes to bytes
      IApplicationDataInstance appDataInstance = Get(instanceId);
      // The instance renders its values into the caller's list, so output must be writable and is
      // filled in place.
      appDataInstance.GetValues(output, toBigEndian);
    }

    /// <summary>
    /// Creates the local object's <see cref="LocalStatic"/> component.
    /// </summary>
    /// <returns>The <see cref="LocalStatic"/> component.</returns>
    protected override LocalStatic CreateStatic()
    {
      LocalStatic.Builder staticBuilder = new LocalStatic.Builder();
      // Name and revision come from constants; the revision reported is always 0x02.
      staticBuilder.SetNameCallback(() => ObjectName);
      staticBuilder.SetRevisionCallback(() => SupportedRevision);
      // Method groups are passed, not values, so the instance count and highest instance number
      // are read each time they are queried. They reflect instances added after this component is
      // created.
      staticBuilder.SetNumberOfInstancesCallback(NumberOfInstances);
      staticBuilder.SetHighestInstanceNoCallback(HighestInstanceNo);

      // The static component describes instance 0, the object itself, which is why ADI ids start
      // above it.
      return staticBuilder.Build();
    }
  }
}
