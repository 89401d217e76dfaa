/*
 * Two list helpers. Swap exchanges two elements in place and returns the same list for chaining,
 * and Page returns a one-based slice of a sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraveNor.Utilities.Extension
{
    public static class LinqExtension
    {
        public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
            return list;
        }

        public static IEnumerable<T> Page<T>(this IEnumerable<T> list, int? page, int pageSize = 100)
        {
            // A null or non-positive page, or a pageSize below 1, returns the whole sequence
            // without paging.
            if (page == null || page <= 0 || pageSize < 1) return list;
            // Page 3 with a size of 100 skips 200 items and takes the next 100.
            return list.Skip((page.Value - 1) * pageSize).Take(pageSize);
        }
    }
}
