/*
 * Min-heap kept in a list, where the children of index i sit at 2i+1 and 2i+2 and neither compares
 * lower than its parent. Enqueue appends and sifts up; Dequeue moves the last item to the root and
 * sifts down.
 */
using System;
using System.Collections.Generic;

namespace LSCollections
{
    /// <summary>
    /// A priority queue of IComparable items kept as a binary heap: Dequeue returns the lowest
    /// item first.
    /// </summary>
    public class PriorityQueue
    {
        private List<IComparable> heap = new List<IComparable>();

        public int Count
        {
            get { return heap.Count; }
        }

        /// <summary>
        /// Items that are not IComparable fail this cast with InvalidCastException, and nothing is
        /// added.
        /// </summary>
        public void Enqueue(object item)
        {
            heap.Add((IComparable)item);
            int i = heap.Count - 1;
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                // Stopping at an equal parent as well means a new item never climbs past an equal
                // one already above it.
                if (heap[parent].CompareTo(heap[i]) <= 0) break;
                Swap(i, parent);
                i = parent;
            }
        }

        public object Dequeue()
        {
            if (heap.Count == 0) throw new InvalidOperationException("The queue is empty.");
            IComparable top = heap[0];
            // With one item left, this copies it onto itself, RemoveAt empties the list, and the
            // loop below exits at once.
            heap[0] = heap[heap.Count - 1];
            heap.RemoveAt(heap.Count - 1);
            int i = 0;
            while (true)
            {
                int smallest = i;
                int left = 2 * i + 1, right = left + 1;
                if (left < heap.Count && heap[left].CompareTo(heap[smallest]) < 0) smallest = left;
                if (right < heap.Count && heap[right].CompareTo(heap[smallest]) < 0) smallest = right;
                if (smallest == i) break;
                Swap(i, smallest);
                i = smallest;
            }
            return top;
        }

        private void Swap(int a, int b)
        {
            IComparable t = heap[a];
            heap[a] = heap[b];
            heap[b] = t;
        }
    }
}
