/*
 * Static helpers attach and detach delayed bindings on a dependency property. SetBinding checks
 * its arguments and hands the work to the binding extension. ClearBinding looks up the controllers
 * registered on the target object and removes the one bound to the given property.
 */
using System;
using System.Windows;

namespace BraveNor.Utilities.Extension
{
    public static class DelayBindingOperations
    {
        public static void ClearBinding(DependencyObject targetObject, DependencyProperty targetProperty)
        {
            if (targetObject == null) throw new ArgumentNullException("target");
            if (targetProperty == null) throw new ArgumentNullException("dp");


            // DelayBindingManager keeps a controller list per target object, and every controller
            // created by an extension's SetBinding is added to it.
            var delayBindings = DelayBindingManager.GetDelayBindingControllers(targetObject);

            for (int i = 0; i < delayBindings.Count; i++)
            {
                var dbc = delayBindings[i];

                // Only the first controller for this property is cleared and removed. The break
                // stops the loop as soon as the list changes, so the index is never reused on the
                // shortened list.
                if (dbc.TargetProperty == targetProperty)
                {
                    dbc.ClearBinding();
                    delayBindings.Remove(dbc);
                    break;
                }
            }
        }

        public static void SetBinding(DependencyObject targetObject, DependencyProperty targetProperty, BindingBaseExtensionBase delayBinding)
        {
            if (targetObject == null) throw new ArgumentNullException("targetObject");
            if (targetProperty == null) throw new ArgumentNullException("targetProperty");
            if (delayBinding == null) throw new ArgumentNullException("delayBinding");

            delayBinding.SetBinding(targetObject, targetProperty);
        }
    }
}
