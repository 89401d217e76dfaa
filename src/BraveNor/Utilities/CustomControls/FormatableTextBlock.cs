/*
 * Lets XAML put an Inline on any TextBlock through the attached property FormattedText. The change
 * callback moves each new value into that TextBlock's Inlines collection; on any other element
 * type the value is stored but nothing is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BraveNor.Utilities.CustomControls
{
    public class FormatableTextBlock
    {
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText",typeof(Inline),typeof(FormatableTextBlock), new PropertyMetadata(null, OnFormattedTextChanged));

        public static Inline GetFormattedText(DependencyObject obj)
        {
            return (Inline)obj.GetValue(FormattedTextProperty);
        }

        public static void SetFormattedText(DependencyObject obj, Inline value)
        {
            obj.SetValue(FormattedTextProperty, value);
        }

        private static void OnFormattedTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = o as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            // A null value empties Inlines, and any other value is appended after what is already
            // there, so earlier inlines stay unless null is set first.
            var formattedText = (Inline)e.NewValue;
            if (formattedText == null)
            {
                textBlock.Inlines.Clear();
            }
            else
            {
                textBlock.Inlines.Add(formattedText);
            }
        }
    }

}
