using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace BraveNor.Utilities.Extension
{
    /// <summary>
    /// Runs one delay binding. The binding is set on the target property of this controller, not of
    /// the target object, so it converts and formats for the target's property type. A value from
    /// the sources is copied on to the target object once UpdateTargetDelay passes with no newer
    /// value; for TwoWay and OneWayToSource a change of the target object is copied back here and
    /// written to the sources with UpdateSource once UpdateSourceDelay passes with no newer change.
    /// A zero delay copies at once. Being a Freezable in the target's DelayBindingControllerCollection,
    /// the controller takes the target as inheritance context, so the binding finds the target's
    /// DataContext and names.
    /// </summary>
    public class DelayBindingController : Freezable
    {
        private readonly DependencyObject targetObject;
        private readonly TimeSpan updateSourceDelay;
        private readonly TimeSpan updateTargetDelay;
        private readonly BindingBase binding;
        private readonly BindingMode bindingMode;

        private BindingExpressionBase bindingExpression;
        private DependencyPropertyDescriptor targetDescriptor;
        // Null for a zero delay.
        private DispatcherTimer updateSourceTimer;
        private DispatcherTimer updateTargetTimer;
        private bool listening;
        // Set while the controller writes the target or its own value, so the write is not taken
        // for a new change.
        private bool updatingTarget;
        private bool updatingValue;

        public DelayBindingController(DependencyObject targetObject, DependencyProperty targetProperty, TimeSpan updateSourceDelay, TimeSpan updateTargetDelay, BindingBase binding, BindingMode bindingMode)
        {
            this.targetObject = targetObject;
            TargetProperty = targetProperty;
            this.updateSourceDelay = updateSourceDelay;
            this.updateTargetDelay = updateTargetDelay;
            this.binding = binding;
            this.bindingMode = bindingMode;
        }

        public DependencyProperty TargetProperty { get; private set; }

        public void SetupBindingListeners()
        {
            updateTargetTimer = CreateTimer(updateTargetDelay, UpdateTarget);
            updateSourceTimer = CreateTimer(updateSourceDelay, UpdateSource);
            listening = true;

            if (bindingMode == BindingMode.TwoWay || bindingMode == BindingMode.OneWayToSource)
            {
                targetDescriptor = DependencyPropertyDescriptor.FromProperty(TargetProperty, targetObject.GetType());
                targetDescriptor.AddValueChanged(targetObject, OnTargetChanged);
            }

            bindingExpression = BindingOperations.SetBinding(this, TargetProperty, binding);

            // The first value goes to the target even when it equals the property's default and so
            // raised no change here.
            if (bindingMode != BindingMode.OneWayToSource) Schedule(updateTargetTimer, UpdateTarget);
        }

        public void ClearBinding()
        {
            listening = false;
            if (updateTargetTimer != null) updateTargetTimer.Stop();
            if (updateSourceTimer != null) updateSourceTimer.Stop();
            if (targetDescriptor != null) targetDescriptor.RemoveValueChanged(targetObject, OnTargetChanged);

            BindingOperations.ClearBinding(this, TargetProperty);
            // As BindingOperations.ClearBinding does, the target property goes back to its unbound value.
            targetObject.ClearValue(TargetProperty);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (listening && !updatingValue && e.Property == TargetProperty)
            {
                Schedule(updateTargetTimer, UpdateTarget);
            }
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            if (listening && !updatingTarget)
            {
                Schedule(updateSourceTimer, UpdateSource);
            }
        }

        private void UpdateTarget()
        {
            updatingTarget = true;
            try
            {
                targetObject.SetValue(TargetProperty, GetValue(TargetProperty));
            }
            finally
            {
                updatingTarget = false;
            }
        }

        private void UpdateSource()
        {
            updatingValue = true;
            try
            {
                SetCurrentValue(TargetProperty, targetObject.GetValue(TargetProperty));
            }
            finally
            {
                updatingValue = false;
            }
            // The trigger is Explicit, so the sources change only here.
            bindingExpression.UpdateSource();
        }

        private DispatcherTimer CreateTimer(TimeSpan delay, Action action)
        {
            if (delay <= TimeSpan.Zero) return null;

            var timer = new DispatcherTimer(DispatcherPriority.DataBind, targetObject.Dispatcher);
            timer.Interval = delay;
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                action();
            };
            return timer;
        }

        /// <summary>
        /// Restarts the timer, so the action runs only after a full delay with no newer change.
        /// </summary>
        private static void Schedule(DispatcherTimer timer, Action action)
        {
            if (timer == null)
            {
                action();
                return;
            }
            timer.Stop();
            timer.Start();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DelayBindingController(targetObject, TargetProperty, updateSourceDelay, updateTargetDelay, binding, bindingMode);
        }
    }
}
