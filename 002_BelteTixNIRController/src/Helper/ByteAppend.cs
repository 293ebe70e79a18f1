/*
 * Keeps appended arrays as chunks in a linked list and exposes them as one flat sequence without
 * copying them on Add. Indexing walks the chunks from the start, so each access takes time that
 * grows with the number of chunks. ToArray flattens the sequence by indexing every position in
 * turn.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelteTix.NIR.Controller.Helper
{
    internal class ByteAppend<T> : IEnumerable<T>
    {
        private readonly LinkedList<T[]> _lstItems = new LinkedList<T[]>();

        public int Count { get; private set; }

        public T[] ToArray()
        {
            var result = new T[Count];
            for (int i = 0; i < Count; i++)
            {
                result[i] = this[i];
            }
            return result;
        }

        public void Add(T[] aItems)
        {
            if (aItems == null)
            {
                return;
            }

            // Null and empty arrays are ignored, so every stored chunk holds at least one element
            // and Count is the sum of the chunk lengths.
            if (aItems.Length == 0)
            {
                return;
            }

            _lstItems.AddLast(aItems);
            Count += aItems.Length;
        }

        /// <summary>
        /// Returns the chunk that holds the flat index, and in nOffset the flat index of that
        /// chunk's first element. For example, with chunks of 3 and 4 and index 5, it returns the
        /// second chunk with offset 3, which is element 2 of that chunk. An index at or past Count
        /// returns null.
        /// </summary>
        private T[] GetItemIndex(int nRealIndex, out int nOffset)
        {
            nOffset = 0;
            int nCurIndex = 0;
            foreach (T[] element in _lstItems)
            {
                nCurIndex += element.Length;

                if (nCurIndex > nRealIndex)
                {
                    return element;
                }

                nOffset = nCurIndex;
            }

            return null;
        }

        public T this[int nIndex]
        {
            get
            {
                // An index at or past Count gives a null chunk and so a NullReferenceException. A
                // negative index gives the first chunk and an IndexOutOfRangeException.
                var element = GetItemIndex(nIndex, out var nOffset);
                return element[nIndex - nOffset];
            }
            set
            {
                T[] element = GetItemIndex(nIndex, out var nOffset);
                // The write goes into the stored chunk itself, which is the same array the caller
                // passed to Add.
                element[nIndex - nOffset] = value;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T[] element in _lstItems)
            {
                foreach (T item in element)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
