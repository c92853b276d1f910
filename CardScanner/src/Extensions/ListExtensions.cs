/*
 * Lazily splits a list into consecutive chunks of nSize items, so 25 items with the default of 10
 * yield chunks of 10, 10 and 5.
 */
namespace CardScanner.Extensions
{
    public static class ListExtensions
    {
        public static IEnumerable<List<T>> SplitList<T>(this List<T> mylist, int nSize = 10)
        {
            for (int i = 0; i < mylist.Count; i += nSize)
            {
                yield return mylist.GetRange(i, Math.Min(nSize, mylist.Count - i));
            }
        }

    }
}
