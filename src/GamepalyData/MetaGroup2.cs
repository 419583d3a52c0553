/*
 * Does the same job as the integer-keyed group map, but keys MinHeap groups by category name.
 * GetRoot hands out the live dictionary, so changes made through it bypass the add and remove
 * methods and show up in every later lookup. The sized constructor only sets the dictionary's
 * starting capacity.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GamepalyData
{
    [System.Serializable]
    public class MetaGroup2
    {
        private Dictionary<string, MinHeap> meta;

        public MetaGroup2()
        {
            meta = new Dictionary<string, MinHeap>();
        }

        /// <summary>
        /// size is an initial capacity, not a limit, so the map still grows past it.
        /// </summary>
        public MetaGroup2(int size)
        {
            meta = new Dictionary<string, MinHeap>(size);
        }

        public MinHeap TryGetGroup(string categoryName)
        {
            MinHeap group = null;
            meta.TryGetValue(categoryName, out group);
            return group;
        }

        public MinHeap[] GetAllHeap()
        {
            MinHeap[] heaps = new MinHeap[meta.Values.Count];
            meta.Values.CopyTo(heaps, 0);
            return heaps;
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy.
        /// </summary>
        public Dictionary<string, MinHeap> GetRoot { get { return meta; } }

        /// <summary>
        /// A missing name gets a new MinHeap(10) stored under it, so later TryGetGroup calls find
        /// it.
        /// </summary>
        public MinHeap GetGroup(string categoryName)
        {
            MinHeap group = null;
            if (!meta.TryGetValue(categoryName, out group))
            {
                group = new MinHeap(10);
                meta.Add(categoryName, group);
            }
            return group;
        }

        /// <summary>
        /// Never replaces an existing heap and returns false when the name is already taken.
        /// </summary>
        public bool AddGroup(string key, MinHeap group)
        {
            bool reslut = false;
            if (!meta.ContainsKey(key))
            {
                meta.Add(key, group);
                reslut = true;
            }
            return reslut;
        }
        public bool RemoveGroup(string key)
        {
            return meta.Remove(key);
        }

        /// <summary>
        /// Returns false when the name is unknown or when the heap's Remove reports false.
        /// </summary>
        public bool RemoveGroupMember(string key, int member)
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
