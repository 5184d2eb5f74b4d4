// Stand-in for the BloomFilter library's Filter<T>: an exact set, so Contains never gives a false positive.
using System.Collections.Generic;

namespace BloomFilter
{
    public class Filter<T>
    {
        private readonly HashSet<T> m_Items;

        public Filter(int capacity, float errorRate)
        {
            m_Items = new HashSet<T>();
        }

        public void Add(T item)
        {
            m_Items.Add(item);
        }

        public bool Contains(T item)
        {
            return m_Items.Contains(item);
        }
    }
}
