/*
 * Typed freezable collection of DelayBindingController items, adding no members.
 */
using System.Windows;

namespace BraveNor.Utilities.Extension
{
    public class DelayBindingControllerCollection : FreezableCollection<DelayBindingController>
    {
    }
}
