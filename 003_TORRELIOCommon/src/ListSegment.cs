/*
 * Presents a fixed window of count elements, starting at offset, of another IList as a list of its
 * own, without copying. Reads and writes through the indexer go straight to the underlying list,
 * while operations that would change the size throw NotSupportedException. The nested enumerator
 * is built over the segment itself, so enumeration walks only the window, through the segment's
 * Count and indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace TORRELIO.Common
{
    public class ListSegment<T> : IList<T>
    {
        #region Constructors

        /// <summary>
        /// An offset equal to list.Count is rejected even when count is 0, so an empty list cannot
        /// be wrapped. Offset 2 with count 3 needs at least 5 elements. Bounds are checked only
        /// here, so if the underlying list shrinks later, indexing can fail.
        /// </summary>
        public ListSegment(IList<T> list, int offset, int count)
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

        /// <summary>
        /// Segment index i maps to underlying index offset + i, so with offset 3, this[0] is
        /// list[3]. Writes change the underlying list.
        /// </summary>
        public T this[int index]
        {
            get
            {
                Contract.Requires(index >= 0);
                Contract.Requires(index < Count);

                return list[offset + index];
            }
            set
            {
                Contract.Requires(index >= 0);
                Contract.Requires(index < Count);

                list[offset + index] = value;
            }
        }

        public void Add(T item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Scans only the window, using Object.Equals, so null items compare correctly and elements
        /// outside the window are ignored.
        /// </summary>
        public bool Contains(T item)
        {
            for (var i = offset; i < offset + count; ++i)
            {
                if (Object.Equals(list[i], item))
                {
                    return true;
                }
            }

            return false;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Contract.Requires(array != null);
            Contract.Requires(arrayIndex >= 0);
            Contract.Requires(arrayIndex <= (array.Length - Count));

            for (var i = 0; i < count; ++i)
            {
                array[arrayIndex + i] = list[offset + i];
            }
        }

        /// <summary>
        /// The enumerator receives the segment, not the underlying list, so it works with segment
        /// indices.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator<T>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator<T>(this);
        }

        public int IndexOf(T item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, T item)
        {
            Contract.Requires(index >= 0);
            Contract.Requires(index <= Count);

            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            Contract.Requires(index >= 0);
            Contract.Requires(index < Count);

            throw new NotSupportedException();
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

        /// <summary>
        /// Reflects the underlying list's flag, which matters only for indexer writes, since the
        /// size-changing methods here throw in every case.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return list.IsReadOnly;
            }
        }

        #endregion

        #region Variables

        private readonly int count;

        private readonly IList<T> list;

        private readonly int offset;

        #endregion

        /// <summary>
        /// Index-based enumerator over any IList. current starts at -1, MoveNext advances before
        /// testing against Count, and Reset returns to -1. It holds no resources, so Dispose does
        /// nothing.
        /// </summary>
        private class Enumerator<S> : IEnumerator<S>
        {
            #region Constructors

            public Enumerator(IList<S> list)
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

            private readonly IList<S> list;

            #endregion
        }
    }
}
