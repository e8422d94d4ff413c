using System;
using JetBrains.Annotations;

namespace postit.events
{
    /// <summary>
    /// Event data for a change in one instance's value, carrying both the new and the previous
    /// value.
    /// </summary>
    public class ApplicationDataChangedEventArgs<T> : EventArgs
    {
        private readonly T value;
        private readonly T previous;
        private readonly int index;

        public ApplicationDataChangedEventArgs(T value, T previous, int index)
        {
            this.index = index;
            this.previous = previous;
            this.value = value;
        }

        /// <summary>
        ///  Index of the instance which has changed.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
        } // int Index { get; }

        /// <summary>
        /// The previous value.
        /// </summary>
        [CanBeNull]
        public T Previous
        {
            get
            {
                return previous;
            }
        } // T Previous { get; }

        /// <summary>
        /// The current value.
        /// </summary>
        [CanBeNull]
        public T Value
        {
            get
            {
                return value;
            }
        } // T Value { get; }
    } // class ApplicationDataChangedEventArgs
} // namespace postit.events
