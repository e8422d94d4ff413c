/*
 * Read-only counterpart of ListSegment. It exposes count elements, starting at offset, of an
 * IReadOnlyList without copying, and enumerates them through a nested index-based enumerator that
 * walks the segment itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace TORRELIO.Common
{
    public class ReadOnlyListSegment<T> : IReadOnlyList<T>
    {
        #region Constructors

        /// <summary>
        /// Offset must be below list.Count, so an empty list cannot be wrapped even for count 0,
        /// and offset + count must not exceed list.Count.
        /// </summary>
        public ReadOnlyListSegment(IReadOnlyList<T> list, int offset, int count)
        {
            Contract.Requires<ArgumentNullException>(list != null, "list");
            Contract.Requires<ArgumentOutOfRangeException>(offset >= 0 && offset < list.Count, "offset");
            Contract.Requires<ArgumentOutOfRangeException>(count >= 0 && (offset + count) <= list.Count, "count");

            this.count = count;
            this.list = list;
            this.offset = offset;
        }

        #endregion

        #region Methods

        public T this[int index]
        {
            get 
            {
                // Maps index to offset + index, so offset 2 and index 1 read list[3]. No range
                // check against Count is made here; only the underlying list's own check applies.
                return list[offset + index];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Passing the segment makes the enumerator stop at Count rather than at the end of the
            // underlying list.
            return new Enumerator<T>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator<T>(this);
        }
        
        #endregion

        #region Properties

        public int Count
        {
            get 
            {
                return count;
            }
        }
        
        #endregion

        #region Variables

        private readonly int count;

        private readonly IReadOnlyList<T> list;

        private readonly int offset;
        
        #endregion

        private class Enumerator<S> : IEnumerator<S>
        {
            #region Constructors

            public Enumerator(IReadOnlyList<S> list)
            {
                this.list = list;
            }

            #endregion

            #region Methods

            public S Current
            {
                get
                {
                    return list[current];
                }
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get 
                {
                    return Current;
                }
            }

            /// <summary>
            /// current starts at -1 and is incremented before it is compared with Count, so an
            /// empty segment yields nothing.
            /// </summary>
            public bool MoveNext()
            {
                ++current;
                return current < list.Count;
            }

            public void Reset()
            {
                current = -1;
            }

            #endregion

            #region Variables

            private int current = -1;

            private readonly IReadOnlyList<S> list;
            
            #endregion
        }
    }
}
