/*
 * Wraps one MultiBinding for use as a markup extension. The base class reaches it through the
 * BindingBase override, and Converter, Mode and ConverterParameter read and write straight through
 * to it. Bindings written inside the markup element land in MultiBinding.Bindings through the
 * ContentProperty attribute.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Markup;

namespace BraveNor.Utilities.Extension
{
    /// <summary>
    /// MultiBinding Extension Base Class. Holds one MultiBinding; the child bindings written inside
    /// the markup element go to its Bindings.
    /// </summary>
    [ContentProperty("Bindings")]
    public abstract class MultiBindingExtensionBase : BindingBaseExtensionBase
    {
        /// <summary>
        /// Created with the object and never replaced, so MultiBinding, BindingBase and Bindings
        /// all expose this same instance, and a setting made through one of them is seen by the
        /// others.
        /// </summary>
        private readonly MultiBinding multiBinding = new MultiBinding();

        protected MultiBindingExtensionBase()
        {
        }

        public MultiBinding MultiBinding
        {
            get { return multiBinding; }
        }

        protected override BindingBase BindingBase
        {
            get { return multiBinding; }
        }

        public Collection<BindingBase> Bindings
        {
            get { return multiBinding.Bindings; }
        }

        public IMultiValueConverter Converter
        {
            get { return multiBinding.Converter; }
            set { multiBinding.Converter = value; }
        }

        public BindingMode Mode
        {
            get { return multiBinding.Mode; }
            set { multiBinding.Mode = value; }
        }

        public object ConverterParameter
        {
            get { return multiBinding.ConverterParameter; }
            set { multiBinding.ConverterParameter = value; }
        }
    }
}
