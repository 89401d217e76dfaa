/*
 * A text box that starts a search when the user presses Enter or clicks the PART_SearchIconBorder
 * element in its template. Both paths execute SearchCommand with the current Text and then raise
 * the bubbling Search event, so callers can use a bound command, an event handler or both. A click
 * counts only as a press then release on the icon, tracked by IsMouseLeftButtonDown. An empty box
 * searches on click only when InvokeSearchWithoutText is true.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraveNor.Utilities.CustomControls
{
    public class SearchTextBox : TextBox
    {

        /// <summary>
        /// When false, which is the default, clicking the icon with an empty box does nothing;
        /// Enter ignores this flag.
        /// </summary>
        public static DependencyProperty InvokeSearchWithoutTextProperty =
           DependencyProperty.Register("InvokeSearchWithoutText", typeof(bool), typeof(SearchTextBox),
           new PropertyMetadata(false));

        public static DependencyProperty ShowSearchButtonProperty =
          DependencyProperty.Register("ShowSearchButton", typeof(bool), typeof(SearchTextBox),
          new PropertyMetadata(true));

        public static DependencyProperty WaterMarkTextProperty =
            DependencyProperty.Register("WaterMarkText", typeof(string), typeof(SearchTextBox));

        public static DependencyProperty WaterMarkTextColorProperty =
           DependencyProperty.Register("WaterMarkTextColor", typeof(System.Windows.Media.Brush), typeof(SearchTextBox));

        /// <summary>
        /// Registered read-only so bindings can read HasText but only this class, holding the key,
        /// can set it; until the first text change it reads false.
        /// </summary>
        private static DependencyPropertyKey HasTextPropertyKey =
          DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(SearchTextBox),
          new PropertyMetadata());

        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Set when the left button goes down on the search icon, cleared on release or when the
        /// pointer leaves it.
        /// </summary>
        private static DependencyPropertyKey IsMouseLeftButtonDownPropertyKey =
         DependencyProperty.RegisterReadOnly("IsMouseLeftButtonDown", typeof(bool), typeof(SearchTextBox),
         new PropertyMetadata());

        public static DependencyProperty IsMouseLeftButtonDownProperty = IsMouseLeftButtonDownPropertyKey.DependencyProperty;


        /// <summary>
        /// Executed with the current Text as its parameter; when unset, a search only raises the
        /// Search event.
        /// </summary>
        public static DependencyProperty SearchCommandProperty = DependencyProperty.Register("SearchCommand",
         typeof(System.Windows.Input.ICommand), typeof(SearchTextBox));

        /// <summary>
        /// Bubbles up through ancestors, so a parent element can handle Search without a reference
        /// to this box.
        /// </summary>
        public static readonly RoutedEvent SearchEvent =
           EventManager.RegisterRoutedEvent(nameof(Search), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }


        static SearchTextBox()
        {
            // Makes WPF look up a default style keyed by SearchTextBox instead of reusing the
            // TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        public bool InvokeSearchWithoutText
        {
            get => (bool)GetValue(InvokeSearchWithoutTextProperty);
            set => SetValue(InvokeSearchWithoutTextProperty, value);
        }

        public bool ShowSearchButton
        {
            get => (bool)GetValue(ShowSearchButtonProperty);
            set => SetValue(ShowSearchButtonProperty, value);
        }

        public string WaterMarkText
        {
            get => (string)GetValue(WaterMarkTextProperty);
            set => SetValue(WaterMarkTextProperty, value);
        }

        public System.Windows.Media.Brush WaterMarkTextColor
        {
            get => (System.Windows.Media.Brush)GetValue(WaterMarkTextColorProperty);
            set => SetValue(WaterMarkTextColorProperty, value);
        }

        public bool HasText
        {
            get => (bool)GetValue(HasTextProperty);
            private set => SetValue(HasTextPropertyKey, value);
        }

        public bool IsMouseLeftButtonDown
        {
            get => (bool)GetValue(IsMouseLeftButtonDownProperty);
            private set => SetValue(IsMouseLeftButtonDownPropertyKey, value);
        }

        public System.Windows.Input.ICommand SearchCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

    

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Runs after the base call, so HasText matches the new text; clearing the box sets it
            // back to false.
            HasText = Text.Length > 0;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without a Border of this name in the template, no mouse handlers are attached and
            // only Enter starts a search.
            if (GetTemplateChild("PART_SearchIconBorder") is Border iconBorder)
            {
                iconBorder.MouseLeftButtonDown += IconBorder_MouseLeftButtonDown;
                iconBorder.MouseLeftButtonUp += IconBorder_MouseLeftButtonUp;
                iconBorder.MouseLeave += IconBorder_MouseLeave;
            }
        }

        private void IconBorder_MouseLeftButtonDown(object obj, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDown = true;
        }

        private void IconBorder_MouseLeftButtonUp(object obj, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ignores a release that had no matching press on the icon, such as a drag that began
            // elsewhere and ended over it.
            if (!IsMouseLeftButtonDown) return;
            // Example: with an empty box and InvokeSearchWithoutText false the click is swallowed;
            // after typing "a", HasText is true and the same click searches.
            if (HasText || InvokeSearchWithoutText)
            {
                InvokeSearchCommand();
                RaiseSearchEvent();
            }
            IsMouseLeftButtonDown = false;
        }

        private void IconBorder_MouseLeave(object obj, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving mid-press cancels the click, so dragging back in and releasing does not
            // search.
            IsMouseLeftButtonDown = false;
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Enter searches regardless of HasText and InvokeSearchWithoutText; returning early
            // keeps base.OnKeyDown from handling the key.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Enter)
            {
                InvokeSearchCommand();
                RaiseSearchEvent();
                return;
            }
            base.OnKeyDown(e);
        }

        private void InvokeSearchCommand()
        {
            // Both callers run the command before raising Search.
            if (SearchCommand != null) SearchCommand.Execute(Text);
        }

        private void RaiseSearchEvent()
        {
            var newEventArgs = new RoutedEventArgs(SearchEvent);
            RaiseEvent(newEventArgs);
        }




    }
}
