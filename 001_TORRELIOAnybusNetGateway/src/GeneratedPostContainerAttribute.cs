using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Marker attribute for auto-generated message channel post classes.
    /// </summary>
    /// <remarks>
    /// The sole purpose for this attribute is to filter auto-generated containers
    /// in the object browser and designer, but this is not implemented at the moment.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class)]
    public class GeneratedPostContainerAttribute : Attribute
    {
    }
}
