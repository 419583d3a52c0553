/*
 * Maps integer category ids to MinHeap groups. GetGroup creates and stores a missing group, while
 * TryGetGroup only looks one up and returns null when it is absent. Member removal goes through
 * the dictionary to the matching heap.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GamepalyData
{
    [System.Serializable]
    public class MetaGroup
    {
        private Dictionary<int, MinHeap> meta;

        public MetaGroup()
        {
            meta = new Dictionary<int, MinHeap>();
        }

        public MinHeap TryGetGroup(int categoryId)
        {
            MinHeap group = null;
            meta.TryGetValue(categoryId, out group);
            return group;
        }

        /// <summary>
        /// Copies the current heaps into a new array in dictionary enumeration order, so later
        /// changes to the map do not affect the array.
        /// </summary>
        public MinHeap[] GetAllHeap()
        {
            MinHeap[] heaps = new MinHeap[meta.Values.Count];
            meta.Values.CopyTo(heaps, 0);
            return heaps;
        }

        /// <summary>
        /// A missing id gets a new MinHeap(10) stored under it, so repeated calls with the same id
        /// return that same heap.
        /// </summary>
        public MinHeap GetGroup(int categoryId)
        {
            MinHeap group = null;
            if (!meta.TryGetValue(categoryId,out group))
            {
                group = new MinHeap(10);
                meta.Add(categoryId, group);
            }
            return group;
        }

        /// <summary>
        /// An existing key keeps its heap and the call returns false.
        /// </summary>
        public bool AddGroup(int key, MinHeap group)
        {
            bool reslut = false;
            if(!meta.ContainsKey(key))
            {
                meta.Add(key, group);
                reslut = true;
            }
            return reslut;
        }
        public bool RemoveGroup(int key)
        {
            return meta.Remove(key);
        }

        /// <summary>
        /// False covers both an unknown key and a heap whose Remove reports false.
        /// </summary>
        public bool RemoveGroupMember(int key,int member)
        {
            MinHeap group = null;
            bool reslut = false;

            if (meta.TryGetValue(key, out group))
            {
                reslut = group.Remove(member);
            }

            return reslut;
        }
    }
}
