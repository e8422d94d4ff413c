/*
 * Carries an index and a value of type T, both fixed at construction and exposed read-only. Value
 * may be null when T is a reference type.
 */
using System;
using JetBrains.Annotations;

namespace postit.events
{
    public class ApplicationDataReadEventArgs<T> : EventArgs
    {
        private readonly int index;
        private readonly T value;

        /// <summary>
        /// Takes the value first, then the index.
        /// </summary>
        public ApplicationDataReadEventArgs(T value, int index)
        {
            this.index = index;
            this.value = value;
        }

        public int Index
        {
            get
            {
                return index;
            }
        } // int Index { get; }

        [CanBeNull]
        public T Value
        {
            get
            {
                return value;
            }
        } // T Value { get; }
    }
}
