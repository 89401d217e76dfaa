using System.Windows;

namespace BraveNor.Utilities.Extension
{
    /// <summary>
    /// Keeps the delay binding controllers of each object in an attached property, so
    /// DelayBindingOperations.ClearBinding can find them by target property.
    /// </summary>
    public static class DelayBindingManager
    {
        public static readonly DependencyProperty DelayBindingControllersProperty =
            DependencyProperty.RegisterAttached("DelayBindingControllers", typeof(DelayBindingControllerCollection), typeof(DelayBindingManager),
            new PropertyMetadata(null));

        /// <summary>
        /// The collection is created and set on the object on first use; a shared default value
        /// would hand one list to every object.
        /// </summary>
        public static DelayBindingControllerCollection GetDelayBindingControllers(DependencyObject obj)
        {
            var controllers = (DelayBindingControllerCollection)obj.GetValue(DelayBindingControllersProperty);
            if (controllers == null)
            {
                controllers = new DelayBindingControllerCollection();
                obj.SetValue(DelayBindingControllersProperty, controllers);
            }
            return controllers;
        }
    }
}
