/*
 * Keeps ints so the smallest sits at index 0. Push appends at the end and sifts up. Pop and Remove
 * move the last item into the freed slot and sift it into place. Duplicates are allowed.
 */
namespace GamepalyData
{
    /// <summary>
    /// Binary min-heap of ints; the array doubles when it is full.
    /// </summary>
    [System.Serializable]
    public class MinHeap
    {
        private int[] items;
        private int count;

        public MinHeap(int capacity)
        {
            // Capacity is at least 1, so doubling in Push never leaves the array at length 0.
            items = new int[System.Math.Max(1, capacity)];
            count = 0;
        }

        public int Count { get { return count; } }

        public void Push(int value)
        {
            if (count == items.Length)
            {
                // For example, a full heap of 4 grows to 8 before the new value is written.
                System.Array.Resize(ref items, items.Length * 2);
            }
            items[count] = value;
            // Sifts before count grows. SiftUp only reads parents, which lie below the new slot.
            SiftUp(count);
            count++;
        }

        /// <summary>
        /// Removes and returns the smallest value; throws when empty.
        /// </summary>
        public int Pop()
        {
            int top = Peak();
            RemoveAt(0);
            return top;
        }

        /// <summary>
        /// The smallest value, left in the heap; throws when empty.
        /// </summary>
        public int Peak()
        {
            if (count < 1)
                throw new System.InvalidOperationException("The heap is empty.");
            return items[0];
        }

        /// <summary>
        /// Removes one occurrence of value; false when it is absent.
        /// </summary>
        public bool Remove(int value)
        {
            for (int i = 0; i < count; i++)
            {
                if (items[i] == value)
                {
                    RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        private void RemoveAt(int index)
        {
            count--;
            // Removing the last slot needs no reordering.
            if (index == count)
                return;
            // The moved last item may be smaller than its new parent or larger than its children,
            // so it is sifted both ways; at most one of the two moves it.
            items[index] = items[count];
            SiftDown(index);
            SiftUp(index);
        }

        private void SiftUp(int index)
        {
            while (index > 0)
            {
                // Children of i are 2i+1 and 2i+2, so index 4's parent is (4-1)/2 = 1.
                int parent = (index - 1) / 2;
                if (items[parent] <= items[index])
                    break;
                Swap(parent, index);
                index = parent;
            }
        }

        private void SiftDown(int index)
        {
            while (true)
            {
                int smallest = index;
                int left = index * 2 + 1;
                int right = left + 1;
                if (left < count && items[left] < items[smallest])
                    smallest = left;
                if (right < count && items[right] < items[smallest])
                    smallest = right;
                if (smallest == index)
                    break;
                Swap(smallest, index);
                index = smallest;
            }
        }

        private void Swap(int a, int b)
        {
            int temp = items[a];
            items[a] = items[b];
            items[b] = temp;
        }
    }
}
