/*
 * A markup extension that wraps a MultiBinding and delays updates in both directions by the two
 * TimeSpans. ProvideValue reads the target object and property from the XAML service provider.
 * Outside design mode it calls SetBinding, which resolves the binding mode and makes source
 * updates explicit. SetBinding then passes the mode down to child bindings, builds a
 * DelayBindingController, registers it with DelayBindingManager and starts its listeners.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using System.ComponentModel;

namespace BraveNor.Utilities.Extension
{
    public class DelayMultiBindingExtension : MultiBindingExtensionBase
    {

        /// <summary>
        /// Both delays go straight to the controller and are TimeSpan.Zero when they are not set in
        /// markup.
        /// </summary>
        public TimeSpan UpdateTargetDelay { get; set; }
        public TimeSpan UpdateSourceDelay { get; set; }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));

            DependencyObject targetObject = target.TargetObject as DependencyObject;
            DependencyProperty targetProperty = target.TargetProperty as DependencyProperty;

            // When the target is not a dependency object and a dependency property, no controller
            // can be attached, so the base extension's value is used instead.
            if (targetObject == null || targetProperty == null)
            {
                return base.ProvideValue(serviceProvider);
            }

            // The designer gets the property's current value, as the runtime branch returns.
            if (DesignerProperties.GetIsInDesignMode(targetObject))
            {
                return targetObject.GetValue(targetProperty);
            }
            else
            {
                SetBinding(targetObject, targetProperty);
                return targetObject.GetValue(targetProperty);
            }
        }

        public override void SetBinding(DependencyObject targetObject, DependencyProperty targetProperty)
        {
            FrameworkPropertyMetadata metadata = targetProperty.GetMetadata(targetObject.GetType()) as FrameworkPropertyMetadata;

            MultiBinding.Mode = GetBindingMode(metadata);

            // With Explicit, the MultiBinding writes target changes to its sources only when
            // UpdateSource is called, never on its own trigger.
            MultiBinding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;

            // Each child is cast to Binding, so a child of any other BindingBase type throws
            // InvalidCastException here.
            foreach (Binding childBinding in MultiBinding.Bindings)
            {
                // Only children left at Default inherit the parent's mode, and only for TwoWay or
                // OneWayToSource. Under a OneWay parent they stay at Default.
                if (childBinding.Mode == BindingMode.Default)
                {
                    if (MultiBinding.Mode == BindingMode.TwoWay)
                    {
                        childBinding.Mode = BindingMode.TwoWay;
                    }
                    else if (MultiBinding.Mode == BindingMode.OneWayToSource)
                    {
                        childBinding.Mode = BindingMode.OneWayToSource;
                    }
                }


            }


            DelayBindingController dbc = new DelayBindingController(targetObject, targetProperty, UpdateSourceDelay, UpdateTargetDelay, MultiBinding, MultiBinding.Mode);
            // The controller is registered per object so DelayBindingOperations.ClearBinding can
            // later find it by its TargetProperty.
            DelayBindingManager.GetDelayBindingControllers(targetObject).Add(dbc);
            dbc.SetupBindingListeners();
        }



        /// <summary>
        /// An explicit mode is kept as it is. Default becomes TwoWay when the property's metadata
        /// binds two-way by default, and OneWay otherwise, including when the metadata is not
        /// FrameworkPropertyMetadata.
        /// </summary>
        private BindingMode GetBindingMode(FrameworkPropertyMetadata metadata)
        {
            if (MultiBinding.Mode == BindingMode.Default)
            {
                if (metadata != null && metadata.BindsTwoWayByDefault)
                {
                    return BindingMode.TwoWay;
                }
                else
                {
                    return BindingMode.OneWay;
                }
            }
            else
            {
                return MultiBinding.Mode;
            }
        }
    }
}
