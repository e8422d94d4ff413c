using System;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Represents a type and the number of objects with this type.
    /// Used by <see cref="ParameterCollection"/>.
    /// </summary>
    internal class TypeAndCount
    {
        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public Type ParameterType { get; set; }

        /// <summary>
        /// Gets the parameter count.
        /// </summary>
        public int ParameterCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeAndCount"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="count">The count.</param>
        public TypeAndCount(Type type, int count)
        {
            // The values are not checked here. ParameterCollection has already made sure the type
            // is not null and the count is at least 1.
            ParameterType = type;
            ParameterCount = count;
        }
    }
}
