/*
 * Carries the search term, record count and cache flag of an autocomplete request, fixed at
 * construction. Only Page can change later, and it starts at 1 by default.
 */
namespace DralaNo.Reactive
{
    public class AutoCompleteQuery
    {
        public string Term { get; private set; }
        public int NumberOfRecords { get; private set; }
        public bool WillUseCache { get; private set; }
        public int Page { get; set; }

        public AutoCompleteQuery(string term, int numberOfRecords, bool useCache, int page = 1)
        {
            Term = term;
            NumberOfRecords = numberOfRecords;
            WillUseCache = useCache;
            Page = page;
        }
    }
}
