/*
 * Hands out table ids. It reuses ids that were handed back through the heap and otherwise issues
 * the next value of a counter that starts at 1. RemoveSuitId consumes an id, while GetSuitId only
 * previews the id the next RemoveSuitId would return.
 */
using UnityEngine;

namespace GamepalyData
{
    [System.Serializable]
    public class MetaTable
    {
        private int tableCounter;
        private MinHeap heap;

        public MetaTable()
        {
            tableCounter = 1;
            heap = new MinHeap(10);
        }

        /// <summary>
        /// The setter can only raise the counter. With the counter at 5, setting 3 keeps 5 and
        /// setting 8 makes it 8.
        /// </summary>
        public int TableCount { get { return tableCounter; } set { tableCounter = Mathf.Max(value, tableCounter); } }

        /// <summary>
        /// Example: with an empty heap and a counter of 1, this returns 1 and the counter becomes
        /// 2. After AddRemovedTable(1), the next call pops 1 instead and the counter stays at 2.
        /// </summary>
        public int RemoveSuitId ()
        {
            int result = -5;
            if (heap.Count < 1)
            {
                result = tableCounter;
                ++tableCounter;
            }
            else
            {
                result = heap.Pop();
            }
            return result;
        }

        /// <summary>
        /// Neither branch changes the counter or the heap.
        /// </summary>
        public int GetSuitId()
        {
            int result = -5;
            if (heap.Count < 1)
            {
                result = tableCounter;
            }
            else
            {
                result = heap.Peak();
            }
            return result;
        }

        public void AddRemovedTable(int tableId)
        {
            heap.Push(tableId);
        }
    }
}
