/*
 * Plain holder for one page of entries plus its paging counters.
 */
using UnityEngine;

namespace Data
{
    public class Pager<T>
    {
        public int totalPages;
        public int currentPage;
        public int perPage;
        public T[] entries;
    }
}
