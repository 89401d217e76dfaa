using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
 
namespace BraveNor.Utilities.CustomControls
{
    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:BraveNor.Utilities.CustomControls"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:BraveNor.Utilities.CustomControls;assembly=DralaNo"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:FilterTextBox/>
    ///
    /// </summary>
    public class FilterTextBox : TextBox
    {
        #region Constructors

        /// <summary>
        /// Registers every dependency property in one place. For the three read-only properties the
        /// public field comes from a private key, so only this class can set HasText and the two
        /// mouse-down flags.
        /// </summary>
        static FilterTextBox()
        {
            CommandParameterProperty = DependencyProperty.Register(
              "CommandParameter",
              typeof(object),
              typeof(FilterTextBox),
              new PropertyMetadata(null)
            );

            InvokeFilterWithoutTextProperty = DependencyProperty.Register(
             "InvokeFilterWithoutText",
             typeof(bool),
             typeof(FilterTextBox),
             new PropertyMetadata(false)
           );

            WaterMarkTextProperty = DependencyProperty.Register(
                  "WaterMarkText",
                  typeof(string),
                  typeof(FilterTextBox)
                );

            WaterMarkTextColorProperty = DependencyProperty.Register(
                  "WaterMarkTextColor",
                  typeof(Brush),
                  typeof(FilterTextBox)
                );

            HasTextPropertyKey = DependencyProperty.RegisterReadOnly(
                 "HasText",
                 typeof(bool),
                 typeof(FilterTextBox),
                 new PropertyMetadata()
               );

            HasTextProperty = HasTextPropertyKey.DependencyProperty;

            IsMouseLeftButtonDownFilterPropertyKey = DependencyProperty.RegisterReadOnly(
                 "IsMouseLeftButtonDownFilter",
                 typeof(bool),
                 typeof(FilterTextBox),
                 new PropertyMetadata()
               );

            IsMouseLeftButtonDownFilterProperty = IsMouseLeftButtonDownFilterPropertyKey.DependencyProperty;

            IsMouseLeftButtonDownClearFilterPropertyKey = DependencyProperty.RegisterReadOnly(
                 "IsMouseLeftButtonDownClearFilter",
                 typeof(bool),
                 typeof(FilterTextBox),
                 new PropertyMetadata()
               );

            IsMouseLeftButtonDownClearFilterProperty = IsMouseLeftButtonDownClearFilterPropertyKey.DependencyProperty;

            FilterCommandProperty = DependencyProperty.Register(
                  "FilterCommand",
                  typeof(ICommand),
                  typeof(FilterTextBox)
                );

            ClearFilterCommandProperty = DependencyProperty.Register(
                 "ClearFilterCommand",
                 typeof(ICommand),
                 typeof(FilterTextBox)
               );

            // The default style is looked up under the SearchTextBox type key, so the theme must
            // provide a style keyed to that type for the icon parts to exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CommandParameterProperty;
        public static DependencyProperty InvokeFilterWithoutTextProperty;

        public static readonly DependencyProperty WaterMarkTextProperty;
        public static readonly DependencyProperty WaterMarkTextColorProperty;
        public static DependencyProperty HasTextProperty;
        public static readonly DependencyProperty IsMouseLeftButtonDownFilterProperty;
        public static readonly DependencyProperty IsMouseLeftButtonDownClearFilterProperty;
        public static readonly DependencyProperty FilterCommandProperty;
        public static readonly DependencyProperty ClearFilterCommandProperty;

        private static readonly DependencyPropertyKey HasTextPropertyKey;

        private static readonly DependencyPropertyKey IsMouseLeftButtonDownFilterPropertyKey;
        private static readonly DependencyPropertyKey IsMouseLeftButtonDownClearFilterPropertyKey;
        #endregion

        #region Property accessors

        /// <summary>
        /// Gets or sets whether the filter icon invokes the filter command without text. 
        /// 
        /// Default value: false
        /// </summary>
        public bool InvokeFilterWithoutText
        {
            get { return (bool)GetValue(InvokeFilterWithoutTextProperty); }
            set { SetValue(InvokeFilterWithoutTextProperty, value); }
        }

        /// <summary>
        /// Get or sets the command parameter. 
        /// 
        /// Default value: null (Nothing in VB)
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the watermark text.
        /// 
        /// Default value: null (Nothing in VB)
        /// </summary>
        public string WaterMarkText
        {
            get { return (string)GetValue(WaterMarkTextProperty); }
            set { SetValue(WaterMarkTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the watermark text color.
        /// 
        /// Default value: null (Nothing in VB)
        /// </summary>
        public Brush WaterMarkTextColor
        {
            get { return (Brush)GetValue(WaterMarkTextColorProperty); }
            set { SetValue(WaterMarkTextColorProperty, value); }
        }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }

        public bool IsMouseLeftButtonDownFilter
        {
            get { return (bool)GetValue(IsMouseLeftButtonDownFilterProperty); }
            private set { SetValue(IsMouseLeftButtonDownFilterPropertyKey, value); }
        }

        public bool IsMouseLeftButtonDownClearFilter
        {
            get { return (bool)GetValue(IsMouseLeftButtonDownClearFilterProperty); }
            private set { SetValue(IsMouseLeftButtonDownClearFilterPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the filter command.
        /// 
        /// Default value: null (Nothing in VB)
        /// </summary>
        public ICommand FilterCommand
        {
            get { return (ICommand)GetValue(FilterCommandProperty); }
            set { SetValue(FilterCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the clear filter command.
        /// 
        /// Default value: null (Nothing in VB)
        /// </summary>
        public ICommand ClearFilterCommand
        {
            get { return (ICommand)GetValue(ClearFilterCommandProperty); }
            set { SetValue(ClearFilterCommandProperty, value); }
        }

        #endregion

        #region Override properties and methods with their default behaviors

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Recomputed on every text change, including the reset after the clear command.
            HasText = Text.Length != 0;
        }

        /// <summary>
        /// Both icon parts are optional. If a part is missing or is not a Border, clicks on it do
        /// nothing, while Enter and Escape still work. Handlers are attached to the parts of the
        /// template just applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild("PART_FilterIconBorder") is Border filterIconBorder)
            {
                filterIconBorder.MouseLeftButtonDown += FilterIconBorder_MouseLeftButtonDown;
                filterIconBorder.MouseLeftButtonUp += FilterIconBorder_MouseLeftButtonUp;
                filterIconBorder.MouseLeave += FilterIconBorder_MouseLeave;
            }

            if (GetTemplateChild("PART_ClearFilterIconBorder") is Border clearFilterIconBorder)
            {
                clearFilterIconBorder.MouseLeftButtonDown += ClearFilterIconBorder_MouseLeftButtonDown;
                clearFilterIconBorder.MouseLeftButtonUp += ClearFilterIconBorder_MouseLeftButtonUp;
                clearFilterIconBorder.MouseLeave += ClearFilterIconBorder_MouseLeave;
            }
        }

        /// <summary>
        /// A click counts only if the button goes down on the filter icon and comes up there. This
        /// flag records the press.
        /// </summary>
        private void FilterIconBorder_MouseLeftButtonDown(object obj, MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDownFilter = true;
        }


        private void FilterIconBorder_MouseLeftButtonUp(object obj, MouseButtonEventArgs e)
        {
            // Ignores releases whose press started elsewhere or was cancelled by leaving the icon.
            if (!IsMouseLeftButtonDownFilter) return;

            // An icon click with empty text fires the filter only when InvokeFilterWithoutText is
            // set. The Enter key has no such check.
            if (HasText || InvokeFilterWithoutText)
            {
                InvokeFilterCommand();
            }

            IsMouseLeftButtonDownFilter = false;
        }

        /// <summary>
        /// Leaving the icon while the button is held cancels the pending click.
        /// </summary>
        private void FilterIconBorder_MouseLeave(object obj, MouseEventArgs e)
        {
            IsMouseLeftButtonDownFilter = false;
        }

        private void ClearFilterIconBorder_MouseLeftButtonDown(object obj, MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDownClearFilter = true;
        }


        /// <summary>
        /// Uses the same press-and-release pairing as the filter icon, but the clear command fires
        /// whether or not there is text.
        /// </summary>
        private void ClearFilterIconBorder_MouseLeftButtonUp(object obj, MouseButtonEventArgs e)
        {
            if (!IsMouseLeftButtonDownClearFilter) return;

            InvokeClearFilterCommand();
            IsMouseLeftButtonDownClearFilter = false;
        }

        private void ClearFilterIconBorder_MouseLeave(object obj, MouseEventArgs e)
        {
            IsMouseLeftButtonDownClearFilter = false;
        }

        /// <summary>
        /// Enter runs the filter and Escape runs the clear. Only other keys reach the base TextBox
        /// handling.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                InvokeFilterCommand();
            }
            else
            {
                if (e.Key == Key.Escape)
                {
                    InvokeClearFilterCommand();
                }
                else
                {
                    base.OnKeyDown(e);
                }
            }
        }

        #endregion

        private void InvokeFilterCommand()
        {
            // Does nothing without a FilterCommand. A non-null CommandParameter takes precedence;
            // otherwise the current text is the parameter. CanExecute is not consulted.
            if (FilterCommand == null) return;

            if (CommandParameter != null)
            {
                FilterCommand.Execute(CommandParameter);
            }
            else
            {
                FilterCommand.Execute(Text);
            }
        }

        private void InvokeClearFilterCommand()
        {
            // Without a ClearFilterCommand this returns before the text is cleared, so Escape and
            // the clear icon leave the text unchanged.
            if (ClearFilterCommand == null) return;

            if (CommandParameter != null)
            {
                ClearFilterCommand.Execute(CommandParameter);
            }
            else
            {
                ClearFilterCommand.Execute(Text);
            }

            // The text is cleared after the command runs, so the command still receives the old
            // text when no CommandParameter is set. This also sets HasText to false.
            Text = string.Empty;
        }
    }
}
