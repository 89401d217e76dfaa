/*
 * Autocomplete contracts: a result carries an id and a name, and a source turns an
 * AutoCompleteQuery into an observable of result sets, offers a cache-refresh action and accepts
 * filter values.
 */
using System;
using System.Collections.Generic;

namespace DralaNo.Reactive
{
    public interface IAutoCompleteQueryResult
    {
        object QID { get; }

        string QName { get; }
    }

    public interface IAutoCompleteQuerySource
    {
        string Title { get; }

        Func<AutoCompleteQuery, IObservable<IEnumerable<IAutoCompleteQueryResult>>> QueryResultFunction { get; }

        Action RefreshCacheAction { get; }

        void Filter(IDictionary<string, object> filterValues);
    }
}
