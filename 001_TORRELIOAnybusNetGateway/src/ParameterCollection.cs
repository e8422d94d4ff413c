using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace TORRELIO.AnybusNetGateway
{
    /// <summary>
    /// Represents a collection of message parameters.
    /// </summary>
    public class ParameterCollection
    {
        /// <summary>
        /// A shared sentinel that marks the start of every chain. It holds no parameter of its own.
        /// </summary>
        private static ParameterCollection emptyCollection = new ParameterCollection();
        private ParameterCollection previousParameters;
        private Type parameterType;
        private int numberOfElements;

        /// <summary>
        /// Gets an empty collection.
        /// </summary>
        public static ParameterCollection EmptyCollection
        {
            get { return emptyCollection; }
        }

        /// <summary>
        /// Private so that every chain has to start from EmptyCollection.
        /// </summary>
        private ParameterCollection()
        {
        }

        /// <summary>
        /// Adds a parameter with the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="numberOfElements">The number of elements. The default value is 1.</param>
        /// <returns>
        /// A new collection with the parameter added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="type"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="numberOfElements"/> is less than 1.
        /// </exception>
        public ParameterCollection AddParameter(Type type, int numberOfElements = 1)
        {
            Contract.Requires<ArgumentNullException>(type != null);
            // A count of zero or less is rejected because each entry stands for at least one
            // element.
            Contract.Requires<ArgumentOutOfRangeException>(numberOfElements >= 1);

            // We cannot create an immutable list without subclassing List<Type>, and we do not
            // want to expose this implementation, so we create a new collection instead.
            // This collection is left unchanged, so one prefix can be shared by many collections.
            // For example, Empty.Add(int).Add(byte, 4) yields (int, 1) and then (byte, 4).
            return new ParameterCollection { previousParameters = this, parameterType = type, numberOfElements = numberOfElements };
        }

        /// <summary>
        /// Yields the entries oldest first by walking back to the sentinel. The recursion depth is
        /// as large as the number of parameters.
        /// </summary>
        internal IEnumerable<TypeAndCount> GetTypesAndCounts()
        {
            // Compared against the sentinel by reference, so the empty collection yields nothing.
            if (this != emptyCollection)
            {
                if (previousParameters != null)
                {
                    foreach (var item in previousParameters.GetTypesAndCounts())
                    {
                        yield return item;
                    }
                }
                yield return new TypeAndCount(parameterType, numberOfElements);
            }
        }
    }
}
