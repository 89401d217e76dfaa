/*
 * Abstract XAML markup extension that passes common binding options (fallback value, binding group
 * name, string format, target-null value) straight through to a BindingBase supplied by a derived
 * class. ProvideValue hands the XAML service provider to that same binding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace BraveNor.Utilities.Extension
{
    /// <summary>
    /// BindingBase Extension Base Class. Ref. BindingBaseExtension.
    /// </summary>
    public abstract class BindingBaseExtensionBase : MarkupExtension
    {
        protected BindingBaseExtensionBase()
        {
        }

        /// <summary>
        /// Every property and ProvideValue read this on each call, so a derived class must return
        /// the same non-null instance every time, or settings land on one binding while another is
        /// provided.
        /// </summary>
        protected abstract BindingBase BindingBase { get; }
        public abstract void SetBinding(DependencyObject targetObject, DependencyProperty targetProperty);

        [DefaultValue(null)]
        public object FallbackValue
        {
            get { return BindingBase.FallbackValue; }
            set { BindingBase.FallbackValue = value; }
        }

        [DefaultValue("")]
        public string BindingGroupName
        {
            get { return BindingBase.BindingGroupName; }
            set { BindingBase.BindingGroupName = value; }
        }

        [DefaultValue(null)]
        public string StringFormat
        {
            get { return BindingBase.StringFormat; }
            set { BindingBase.StringFormat = value; }
        }

        public object TargetNullValue
        {
            get { return BindingBase.TargetNullValue; }
            set { BindingBase.TargetNullValue = value; }
        }

        /// <summary>
        /// The result is whatever the wrapped binding's own ProvideValue returns.
        /// </summary>
        public override object ProvideValue(IServiceProvider provider)
        {
            return BindingBase.ProvideValue(provider);
        }
    }
}
