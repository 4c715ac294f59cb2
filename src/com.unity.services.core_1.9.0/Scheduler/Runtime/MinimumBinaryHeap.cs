/*
 * Keeps items in an array-backed binary min-heap ordered by a supplied comparer, so the smallest
 * item sits at index 0. Insert writes a new item at the end and swaps it upward past parents that
 * do not compare smaller. ExtractMin and removal move the last item into the vacated slot and sift
 * it down with MinHeapify. The array grows by IncreaseFactor when full and may be reallocated on
 * removal once Count falls below half its length, never below the minimum capacity. Removal by
 * value matches elements only when they are ScheduledInvocation instances, comparing their
 * ActionId.
 */
using System;
using System.Collections.Generic;

namespace Unity.Services.Core.Scheduler.Internal
{
    internal abstract class MinimumBinaryHeap
    {
        /// <summary>
        /// Multiplier applied to the array length when Insert finds the array full.
        /// </summary>
        internal const float IncreaseFactor = 1.5f;
        /// <summary>
        /// ExtractMin and RemoveAt reallocate only when Count is below the array length divided by
        /// this value, e.g. Count 12 against length 30 with minimum capacity 10.
        /// </summary>
        internal const float DecreaseFactor = 2f;
    }

    internal class MinimumBinaryHeap<T> : MinimumBinaryHeap
    {
        /// <summary>
        /// Exposes the whole backing array, so entries at Count and beyond hold default values,
        /// either never filled or cleared by removals.
        /// </summary>
        internal IReadOnlyList<T> HeapArray => m_HeapArray;
        T[] m_HeapArray;

        public int Count { get; private set; }
        IComparer<T> m_Comparer;
        /// <summary>
        /// At least 1, and the array is never reallocated below this length.
        /// </summary>
        int m_MinimumCapacity;

        public T Min
        {
            get
            {
                if (Count == 0)
                {
                    throw new InvalidOperationException("Unable to get the minimum when the heap is emtpy.");
                }

                // Index 0 holds the smallest element because every operation keeps each parent
                // ordered before its children.
                return m_HeapArray[0];
            }
        }

        public MinimumBinaryHeap(int minimumCapacity = 10) : this(Comparer<T>.Default, minimumCapacity) { }

        public MinimumBinaryHeap(IComparer<T> comparer, int minimumCapacity = 10)
        {
            // A zero or negative capacity is clamped to 1 so the array always has a slot.
            m_MinimumCapacity = minimumCapacity > 0 ? minimumCapacity : 1;
            m_HeapArray = new T[m_MinimumCapacity];
            m_Comparer = comparer;
        }

        internal MinimumBinaryHeap(ICollection<T> collection, IComparer<T> comparer, int minimumCapacity = 10)
        {
            if (collection == null)
            {
                throw new ArgumentException("Unable to initialise heap with null collection");
            }

            m_MinimumCapacity = minimumCapacity > 0 ? minimumCapacity : 1;
            if (collection.Count > minimumCapacity)
            {
                // The array is sized to hold every element when the collection is larger than the
                // requested capacity.
                m_HeapArray = new T[collection.Count];
            }
            else
            {
                m_HeapArray = new T[m_MinimumCapacity];
            }

            m_Comparer = comparer;
            var i = 0;

            foreach (var element in collection)
            {
                m_HeapArray[i++] = element;
            }

            Count = collection.Count;

            // Builds the heap bottom-up: indices past Count/2 are leaves, so sifting down from the
            // middle to the root leaves every subtree ordered.
            for (var j = Count / 2; j >= 0; j--)
            {
                MinHeapify(j);
            }
        }

        /// <summary>Insert one time scheduled command.</summary>
        /// <param name="data">TimeScheduleData that needs to be inserted.</param>
        public void Insert(T data)
        {
            // The array grows before the write because the new element goes into slot Count.
            if (Count == m_HeapArray.Length)
            {
                IncreaseHeapSize();
            }

            m_HeapArray[Count] = data;
            Count += 1;
            var index = Count - 1;

            while (index > 0)
            {
                var parentIndex = GetParentIndex(index);
                // Stops once the parent compares strictly smaller; a zero result still swaps the
                // two.
                if (m_Comparer.Compare(m_HeapArray[parentIndex], m_HeapArray[index]) < 0)
                {
                    break;
                }

                Swap(parentIndex, index);
                index = parentIndex;
            }
        }

        /// <summary>Removes an element from the heap.</summary>
        /// <param name="data"> The element to be removed from the heap</param>
        public void Remove(T data)
        {
            // Throws on an empty heap; on a non-empty heap with no matching element it returns
            // without change.
            if (Count == 0)
            {
                throw new ArgumentException("Unable to remove data from an empty heap");
            }

            for (var i = 0; i < Count; ++i)
            {
                var element = m_HeapArray[i];
                // Only ScheduledInvocation elements are matched, by ActionId alone, so a different
                // instance with the same ID is removed; for other element types nothing is
                // removed.
                if (element is ScheduledInvocation invocation && data is ScheduledInvocation removedInvocation)
                {
                    if (invocation.ActionId == removedInvocation.ActionId)
                    {
                        RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>Removes the minimum element from the heap.</summary>
        /// <returns>The first action in queue.</returns>
        public T ExtractMin()
        {
            if (Count == 0)
            {
                throw new InvalidOperationException("Heap is empty, unable to extract.");
            }

            // The shrink check runs before Count is decremented, so it sees the size including the
            // element being extracted.
            if (Count >= m_MinimumCapacity && Count < m_HeapArray.Length / DecreaseFactor)
            {
                DecreaseHeapSize();
            }

            var min = m_HeapArray[0];
            Count -= 1;

            // The last element fills the root and its old slot is cleared to default, then it
            // sifts down into place.
            m_HeapArray[0] = m_HeapArray[Count];
            m_HeapArray[Count] = default;
            MinHeapify(0);

            return min;
        }

        void RemoveAt(int removeIndex)
        {
            if (Count >= m_MinimumCapacity && Count < m_HeapArray.Length / DecreaseFactor)
            {
                DecreaseHeapSize();
            }

            Count -= 1;

            // Example: removing index 1 of 5 copies index 4 into slot 1 and clears slot 4.
            m_HeapArray[removeIndex] = m_HeapArray[Count];
            m_HeapArray[Count] = default;
            MinHeapify(removeIndex);

            // The moved element came from another subtree and may be smaller than the parent of
            // the hole, so after sifting down it is also sifted up.
            var index = removeIndex;
            while (index > 0 && index < Count && m_Comparer.Compare(m_HeapArray[GetParentIndex(index)], m_HeapArray[index]) > 0)
            {
                Swap(GetParentIndex(index), index);
                index = GetParentIndex(index);
            }
        }

        void MinHeapify(int i)
        {
            // Recursive sift-down: picks the smallest of the node and its children, choosing the
            // right child only if it is strictly smaller than both, then swaps and repeats at that
            // child's index.
            var smallest = m_HeapArray[i];
            var l = GetLeftChildIndex(i);
            var r = GetRightChildIndex(i);
            var smallestIndex = i;

            if (l < Count && m_Comparer.Compare(m_HeapArray[l], smallest) < 0)
            {
                smallest = m_HeapArray[l];
                smallestIndex = l;
            }

            if (r < Count && m_Comparer.Compare(m_HeapArray[r], smallest) < 0)
            {
                smallestIndex = r;
            }

            if (smallestIndex != i)
            {
                Swap(i, smallestIndex);
                MinHeapify(smallestIndex);
            }
        }

        void IncreaseHeapSize()
        {
            var tempArray = m_HeapArray;
            // Example: a full array of 10 becomes (int)(10 * 1.5) + 1 = 16 slots; the +1 also lets
            // length 1 grow to 2.
            m_HeapArray = new T[(int)(tempArray.Length * IncreaseFactor) + 1];
            CopyArray(tempArray, m_HeapArray);
        }

        void DecreaseHeapSize()
        {
            var tempArray = m_HeapArray;
            var newCapacity = tempArray.Length / (int)IncreaseFactor > m_MinimumCapacity ? tempArray.Length / (int)IncreaseFactor : m_MinimumCapacity;
            m_HeapArray = new T[newCapacity];
            CopyArray(tempArray, m_HeapArray);
        }

        static void CopyArray(T[] source, T[] destination)
        {
            // Copies every slot of the source, so the destination must be at least as long.
            for (var i = 0; i < source.Length; i++)
            {
                destination[i] = source[i];
            }
        }

        void Swap(int firstIndex, int secondIndex)
        {
            var tempData = m_HeapArray[firstIndex];
            m_HeapArray[firstIndex] = m_HeapArray[secondIndex];
            m_HeapArray[secondIndex] = tempData;
        }

        /// <summary>
        /// Example: index 5 has parent (5 - 1) / 2 = 2, whose children are 2 * 2 + 1 = 5 and 6.
        /// </summary>
        static int GetParentIndex(int i) => (i - 1) / 2;

        static int GetLeftChildIndex(int i) => 2 * i + 1;

        static int GetRightChildIndex(int i) => 2 * i + 2;
    }
}
