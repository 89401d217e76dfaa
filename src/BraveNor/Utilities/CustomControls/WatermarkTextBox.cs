/*
 * A text box that holds watermark text and colour for its template and keeps a read-only HasText
 * flag in step with its content, so a style can show the watermark only while the box is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraveNor.Utilities.CustomControls
{
    public class WatermarkTextBox : TextBox
    {

        public static DependencyProperty WaterMarkTextProperty =
            DependencyProperty.Register("WaterMarkText", typeof(string), typeof(WatermarkTextBox));

        /// <summary>
        /// Read-only outside this class; only OnTextChanged sets it, and it reads false until the
        /// text first changes.
        /// </summary>
        private static DependencyPropertyKey HasTextPropertyKey =
        DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(WatermarkTextBox),
        new PropertyMetadata());

        public static DependencyProperty WaterMarkTextColorProperty =
         DependencyProperty.Register("WaterMarkTextColor", typeof(System.Windows.Media.Brush), typeof(WatermarkTextBox));

        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public string WaterMarkText
        {
            get => (string)GetValue(WaterMarkTextProperty);
            set => SetValue(WaterMarkTextProperty, value);
        }

        public bool HasText
        {
            get => (bool)GetValue(HasTextProperty);
            private set => SetValue(HasTextPropertyKey, value);
        }

        public System.Windows.Media.Brush WaterMarkTextColor
        {
            get => (System.Windows.Media.Brush)GetValue(WaterMarkTextColorProperty);
            set => SetValue(WaterMarkTextColorProperty, value);
        }
        static WatermarkTextBox()
        {
            // Points WPF at a default style keyed by WatermarkTextBox rather than the TextBox
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Recomputed after the base handler on every change.
            HasText = Text.Length > 0;
        }


    }
}
