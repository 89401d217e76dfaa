/*
 * Binding contract exposing a queried collection and a wait message, with property-change
 * notification.
 */
using System.Collections;
using System.ComponentModel;

namespace BraveNor.Utilities
{
    public interface IAutoCommpleteBindingObject:  IGenericBindingObject,INotifyPropertyChanged
    {
        IEnumerable DataQueryCollection { get;}
        string WaitMessage { get;}
    }
}
