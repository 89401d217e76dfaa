/*
 * A text box that shows matching items from ItemsSource in a popup list as the user types, and
 * offers filter, clear and accept commands triggered by keys or by icon borders in its template.
 * OnApplyTemplate locates the popup and list box parts and replays each list-related property onto
 * the list, because the change callbacks do nothing until the list box exists. Each typed change
 * stores the text in textCache and reassigns the list's Filter predicate, which makes the list
 * re-run FilterFunc against that cached text; the popup is then opened or closed depending on
 * whether any items remain. Choosing an item by click, Enter or Tab evaluates the Binding property
 * against that item to produce the new Text. The suppressEvent flag keeps that text change, and
 * the move of focus into the list, from refiltering or closing the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;

namespace BraveNor.Utilities.CustomControls
{
    public class AutoCompleteTextBox : TextBox
    {
        /// <summary>
        /// Template parts named PART_Popup and PART_ListBox; they stay null until OnApplyTemplate
        /// runs, or stay null if the template lacks them, so most uses are null-checked.
        /// </summary>
        private Popup popup;
        private ListBox listBox;

        /// <summary>
        /// Predicate that takes a candidate item and the current text; while it is null, the list
        /// is not narrowed.
        /// </summary>
        private Func<object, string, bool> filter;
        /// <summary>
        /// Set while this control changes Text itself or moves focus into the list, so
        /// OnTextChanged and OnLostFocus skip their popup handling for that moment.
        /// </summary>
        private bool suppressEvent;
        public Func<object, string, bool> Filter
        {
            get{ return filter; }
            set{
                // Only a changed delegate is applied; when the list box is not templated yet,
                // OnApplyTemplate installs FilterFunc later if a filter is set by then.
                if(filter!=value){
                    filter=value;
                    if(listBox!=null){
                        // The list filters through FilterFunc, which supplies the cached text as
                        // the second argument.
                        if(filter!=null)   listBox.Items.Filter=new Predicate<object>(FilterFunc);
                        else               listBox.Items.Filter=null;
                    }
                }
            }
        }
        
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        private static void OnItemsSourceChanged(DependencyObject d,DependencyPropertyChangedEventArgs e){
            // The static callback forwards to the instance overload; a sender of any other type is
            // ignored.
            AutoCompleteTextBox obj=d as AutoCompleteTextBox;    if(obj==null)  return;
            obj.OnItemsSourceChanged(e.NewValue as IEnumerable);
        }
        protected void OnItemsSourceChanged(IEnumerable itemsSource)
        {
            // Before the template is applied there is no list to fill, and OnApplyTemplate calls
            // this again with the current ItemsSource; a null source leaves the previous list
            // contents in place.
            if (listBox == null) return;
            if (itemsSource == null) return;
            // ListCollectionView must be tested before CollectionView because it derives from it;
            // either view is unwrapped to its source collection and rewrapped, so the caller's own
            // view is not what the list displays.
            if (itemsSource is ListCollectionView)
            { 
                // The source collection is cast to IList here because a LimitedListCollectionView
                // is built over a list.
                var ListCollView = new LimitedListCollectionView((IList)((ListCollectionView)itemsSource).SourceCollection);
                // MaxCompletions is read only at this point; the property has no change callback,
                // so a later change takes effect on the next ItemsSource change or template
                // application.
                ListCollView.Limit = MaxCompletions;
                listBox.ItemsSource = ListCollView;

            }
            else if (itemsSource is CollectionView)
            {
                CollectionView collView = itemsSource as CollectionView;
                LimitedListCollectionView limitedView = new LimitedListCollectionView(collView.SourceCollection);
                limitedView.Limit = MaxCompletions;
                listBox.ItemsSource = limitedView;
            }
            else if (itemsSource is IList)
            {
                LimitedListCollectionView limitedView = new LimitedListCollectionView(itemsSource as IList);
                limitedView.Limit = MaxCompletions;
                listBox.ItemsSource = limitedView;
            }
            else
            {
                LimitedCollectionView limitedView = new LimitedCollectionView(itemsSource);
                limitedView.Limit = MaxCompletions;
                listBox.ItemsSource = limitedView;
            }
            // An empty source hides any open popup at once.
            if (listBox.Items.Count == 0) InternalClosePopup();
        }

        /// <summary>
        /// Set this with a binding rather than a plain value: SetTextValueBySelection reads the
        /// Binding object attached to this property and re-applies it to each chosen item. For
        /// example, with {Binding Name} and a chosen item whose Name is Oslo, Text becomes Oslo.
        /// </summary>
        public string Binding
        {
            get { return (string)GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }
        
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        private static void OnItemTemplateChanged(DependencyObject d,DependencyPropertyChangedEventArgs e){
            AutoCompleteTextBox obj=d as AutoCompleteTextBox;    if(obj==null)  return;
            obj.OnItemTemplateChanged(e.NewValue as DataTemplate);
        }
        private void OnItemTemplateChanged(DataTemplate p)
        {
            // Deferred until the template exists; OnApplyTemplate replays the current value, as it
            // does for the container style and the template selector.
            if (listBox == null) return;
            listBox.ItemTemplate = p;
        }

        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }
        private static void OnItemContainerStyleChanged(DependencyObject d,DependencyPropertyChangedEventArgs e){
            AutoCompleteTextBox obj=d as AutoCompleteTextBox;    if(obj==null)  return;
            obj.OnItemContainerStyleChanged(e.NewValue as Style);
        }
        private void OnItemContainerStyleChanged(Style p)
        {
            if (listBox == null) return;
            listBox.ItemContainerStyle = p;
        }

        /// <summary>
        /// Passed as the limit of the wrapping view; the default int.MaxValue leaves the count in
        /// practice unbounded.
        /// </summary>
        public int MaxCompletions
        {
            get { return (int)GetValue(MaxCompletionsProperty); }
            set { SetValue(MaxCompletionsProperty, value); }
        }

        /// <summary>
        /// Default true; when false, the popup never opens, though typing still refilters the list.
        /// </summary>
        public bool PopupVisible
        {
            get { return (bool)GetValue(PopupVisibleProperty); }
            set { SetValue(PopupVisibleProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }
        private static void OnItemTemplateSelectorChanged(DependencyObject d,DependencyPropertyChangedEventArgs e){
            AutoCompleteTextBox obj=d as AutoCompleteTextBox;    if(obj==null)  return;
            obj.OnItemTemplateSelectorChanged(e.NewValue as DataTemplateSelector);
        }
        private void OnItemTemplateSelectorChanged(DataTemplateSelector p)
        {
            if (listBox == null) return;
            listBox.ItemTemplateSelector = p;
        }
        
        /// <summary>
        /// Assigned in the static constructor, where ItemsControl's existing properties are shared
        /// through AddOwner.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty BindingProperty;
        public static readonly DependencyProperty ItemTemplateProperty;
        public static readonly DependencyProperty ItemContainerStyleProperty;
        public static readonly DependencyProperty MaxCompletionsProperty;
        public static readonly DependencyProperty PopupVisibleProperty;

        public static readonly DependencyProperty ItemTemplateSelectorProperty;

        /// <summary>
        /// Switches for icons in the template; this class never reads them, so they take effect
        /// only through the template.
        /// </summary>
        public static DependencyProperty ShowAcceptButtonProperty = DependencyProperty.Register("ShowAcceptButton", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(true));
        public static DependencyProperty ShowClearButtonProperty = DependencyProperty.Register("ShowClearButton", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(true));
        public static DependencyProperty ShowFilterButtonProperty = DependencyProperty.Register("ShowFilterButton", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(true));
        public static DependencyProperty IsControlEnabledProperty = DependencyProperty.Register("IsControlEnabled", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(true));

        /// <summary>
        /// Read-only from outside: only the icon mouse handlers set these press flags through the
        /// private keys, and as dependency properties they can drive the template's look.
        /// </summary>
        private static DependencyPropertyKey IsMouseLeftButtonDownFilterPropertyKey = DependencyProperty.RegisterReadOnly("IsMouseLeftButtonDownFilter", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata());
        public static DependencyProperty IsMouseLeftButtonDownFilterProperty = IsMouseLeftButtonDownFilterPropertyKey.DependencyProperty;

        private static DependencyPropertyKey IsMouseLeftButtonDownClearFilterPropertyKey = DependencyProperty.RegisterReadOnly("IsMouseLeftButtonDownClearFilter", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata());
        public static DependencyProperty IsMouseLeftButtonDownClearFilterProperty = IsMouseLeftButtonDownClearFilterPropertyKey.DependencyProperty;

        private static DependencyPropertyKey IsMouseLeftButtonDownAcceptPropertyKey = DependencyProperty.RegisterReadOnly("IsMouseLeftButtonDownAccept", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata());
        public static DependencyProperty IsMouseLeftButtonDownAcceptProperty = IsMouseLeftButtonDownAcceptPropertyKey.DependencyProperty;

        /// <summary>
        /// Each command receives the current Text as its parameter.
        /// </summary>
        public static DependencyProperty FilterCommandProperty = DependencyProperty.Register("FilterCommand", typeof(ICommand), typeof(AutoCompleteTextBox));
        public static DependencyProperty ClearFilterCommandProperty = DependencyProperty.Register("ClearFilterCommand", typeof(ICommand), typeof(AutoCompleteTextBox));
        public static DependencyProperty AcceptCommandProperty = DependencyProperty.Register("AcceptCommand", typeof(ICommand), typeof(AutoCompleteTextBox));

        /// <summary>
        /// When true, choosing an item by click or Enter also runs AcceptCommand after the text is
        /// set; Tab never does.
        /// </summary>
        public static DependencyProperty InvokeAcceptAfterSelectionProperty = DependencyProperty.Register("InvokeAcceptAfterSelection", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(false));

        public static DependencyProperty WaterMarkTextProperty = DependencyProperty.Register("WaterMarkText", typeof(string), typeof(AutoCompleteTextBox));
        public static DependencyProperty WaterMarkTextColorProperty = DependencyProperty.Register("WaterMarkTextColor", typeof(Brush), typeof(AutoCompleteTextBox));

        /// <summary>
        /// True whenever Text is non-empty, updated on every text change, including those made by a
        /// selection.
        /// </summary>
        private static DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata());
        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;
        static AutoCompleteTextBox()
        {
            // AddOwner reuses the ItemsControl properties, so the same names and types work in
            // XAML, with this class's own change callbacks attached.
            ItemsSourceProperty = ItemsControl.ItemsSourceProperty.AddOwner(typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(null, OnItemsSourceChanged));
            
            BindingProperty = DependencyProperty.Register("Binding", typeof(string), typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(null));
            ItemTemplateProperty = ItemsControl.ItemTemplateProperty.AddOwner(typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(null, OnItemTemplateChanged));
            ItemContainerStyleProperty = ItemsControl.ItemContainerStyleProperty.AddOwner(typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(null, OnItemContainerStyleChanged));
            MaxCompletionsProperty = DependencyProperty.Register("MaxCompletions", typeof(int), typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(int.MaxValue));
            PopupVisibleProperty = DependencyProperty.Register("PopupVisible", typeof(bool), typeof(AutoCompleteTextBox),
                new PropertyMetadata(true));
            ItemTemplateSelectorProperty = ItemsControl.ItemTemplateSelectorProperty.AddOwner(typeof(AutoCompleteTextBox),
                new UIPropertyMetadata(null, OnItemTemplateSelectorChanged));

            // Makes the control look up a default style keyed by its own type instead of
            // TextBox's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteTextBox),
                new FrameworkPropertyMetadata(typeof(AutoCompleteTextBox)));
        }
        /// <summary>
        /// The text last typed, as read by FilterFunc; it is not updated when a selection sets
        /// Text.
        /// </summary>
        string textCache = "";
        /// <summary>
        /// Scratch element that evaluates the Binding against a chosen item; the same element is
        /// reused for every selection.
        /// </summary>
        FrameworkElement dummy = new FrameworkElement();

        public AutoCompleteTextBox()
            : base()
        {
            
        }

        void InternalClosePopup()
        {
            if (popup != null) popup.IsOpen = false;
        }
        /// <summary>
        /// Opens only while the text box itself has keyboard focus and PopupVisible is true; it
        /// also clears the list's selection, so Enter in the list does not accept an item left
        /// highlighted from before.
        /// </summary>
        void InternalOpenPopup()
        {
            if (!PopupVisible) return;
            if (listBox == null) return;
            if (this.IsFocused)
            {
                popup.IsOpen = true;
                if (listBox != null) listBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Closes the popup and, at Background priority so it runs after the current input has been
        /// processed, gives focus back to the text box; with moveFocus set, focus then advances to
        /// the next element, as Tab would.
        /// </summary>
        private void SetTextValueBySelection(object obj,bool moveFocus){
            if(popup!=null){
                InternalClosePopup();                this.Dispatcher.BeginInvoke(new Action(()=>{
                this.Focus();                    if(moveFocus) this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                                                                        }),System.Windows.Threading.DispatcherPriority.Background);
            }
            // If no binding is set on Binding, or no item is chosen (Enter or Tab with nothing
            // selected), the popup still closes, but Text stays unchanged.
            Binding b=BindingOperations.GetBinding(this,BindingProperty);    if(b==null || obj==null)  return;
            // With the item as DataContext, the binding's path resolves against that item.
            dummy.DataContext=obj;
            BindingOperations.SetBinding(dummy,TextBox.TextProperty,b);
            // Keeps this change made by the control from being treated as typing, which would
            // refilter with the chosen text and reopen the popup.
            suppressEvent=true;
            // A binding that yields null gives an empty text.
            Text=Convert.ToString(dummy.GetValue(TextBox.TextProperty));
            suppressEvent=false;
            // Clears the list's selection and selects the whole new text, so the next keystroke
            // replaces it.
            listBox.SelectedIndex=-1;
            this.SelectAll();
        }
        private bool FilterFunc(object obj)
        {
            // Called by the list for each item whenever Filter is reassigned.
            return filter(obj, textCache);
        }

        private void InvokeFilterCommand()
        {
            if (FilterCommand != null) FilterCommand.Execute(Text);
        }

        private void InvokeClearFilterCommand()
        {
            // Text is cleared only when a clear command exists, and only after the command has
            // seen the old text; clearing it then closes the popup through OnTextChanged.
            if (ClearFilterCommand != null)
            {
                ClearFilterCommand.Execute(Text);
                Text = string.Empty;
            }
        }

        private void InvokeAcceptCommand()
        {
            if (AcceptCommand != null) AcceptCommand.Execute(Text);
        }
        /// <summary>
        /// Lets callers open the popup for the current list; it stays closed when the template
        /// parts are missing or no item passes the filter, and InternalOpenPopup still requires
        /// focus and PopupVisible.
        /// </summary>
        public void ShowPopup()
        {
            if (listBox == null || popup == null)
            {
                InternalClosePopup();
                return;
            }
            if (listBox.Items.Count == 0) 
            {
                InternalClosePopup();
                return;
            }
            InternalOpenPopup();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The list parts are found with Template.FindName and the icon borders with
            // GetTemplateChild; any part the template lacks is skipped.
            popup = Template.FindName("PART_Popup", this) as Popup;
            listBox = Template.FindName("PART_ListBox", this) as ListBox;

            if(listBox!=null){
                // Mouse selection is taken on the tunnelling mouse-down, before the list box
                // handles the press.
                listBox.PreviewMouseDown+=new MouseButtonEventHandler(listBox_MouseUp);
                listBox.KeyDown+=new KeyEventHandler(listBox_KeyDown);
                // Caps the list height at 500 device-independent units.
                listBox.MaxHeight=500;
                // Replays values set before the template existed, since their callbacks returned
                // early while listBox was null.
                OnItemsSourceChanged(ItemsSource);
                OnItemTemplateChanged(ItemTemplate);
                OnItemContainerStyleChanged(ItemContainerStyle);
                OnItemTemplateSelectorChanged(ItemTemplateSelector);
                if(filter!=null)   listBox.Items.Filter=new Predicate<object>(FilterFunc);
            }
            Border filterIconBorder = GetTemplateChild("PART_FilterIconBorder") as Border;
            if (filterIconBorder != null)
            {
                filterIconBorder.MouseLeftButtonDown += new MouseButtonEventHandler(FilterIconBorder_MouseLeftButtonDown);
                filterIconBorder.MouseLeftButtonUp += new MouseButtonEventHandler(FilterIconBorder_MouseLeftButtonUp);
                filterIconBorder.MouseLeave += new MouseEventHandler(FilterIconBorder_MouseLeave);
            }
            Border clearFilterIconBorder = GetTemplateChild("PART_ClearFilterIconBorder") as Border;
            if (clearFilterIconBorder != null)
            {
                clearFilterIconBorder.MouseLeftButtonDown += new MouseButtonEventHandler(ClearFilterIconBorder_MouseLeftButtonDown);
                clearFilterIconBorder.MouseLeftButtonUp += new MouseButtonEventHandler(ClearFilterIconBorder_MouseLeftButtonUp);
                clearFilterIconBorder.MouseLeave += new MouseEventHandler(ClearFilterIconBorder_MouseLeave);
            }
            Border acceptIconBorder = GetTemplateChild("PART_AcceptIconBorder") as Border;
            if (acceptIconBorder != null)
            {
                acceptIconBorder.MouseLeftButtonDown += new MouseButtonEventHandler(AcceptIconBorder_MouseLeftButtonDown);
                acceptIconBorder.MouseLeftButtonUp += new MouseButtonEventHandler(AcceptIconBorder_MouseLeftButtonUp);
                acceptIconBorder.MouseLeave += new MouseEventHandler(AcceptIconBorder_MouseLeave);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Updated before the suppressEvent check so it tracks every change.
            HasText = Text.Length == 0 ? false : true;
            if (suppressEvent) return;
            // Null text is treated as empty.
            textCache=Text??"";
            // Clearing the text hides the popup without refiltering; the list keeps its last
            // filter until the next typed text.
            if(popup!=null)if(textCache==""){
                InternalClosePopup();                return;
            }


            if(listBox!=null){
                // Assigning a new predicate makes the list re-evaluate FilterFunc against the new
                // textCache. For example, with a prefix filter, items Oslo and Bergen, and typed
                // text Os, one item remains and the popup opens.
                if(filter!=null)   listBox.Items.Filter=new Predicate<object>(FilterFunc);
                if(popup!=null){
                    if(listBox.Items.Count==0)  {InternalClosePopup();}
                    else                       {InternalOpenPopup();}
                }
            }
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Down moves focus into the list with suppressEvent set, so that loss of focus leaves
            // the popup open.
            if (suppressEvent) return;
            if(popup!=null)   InternalClosePopup();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // The logically focused element in the surrounding focus scope; Down acts only when
            // that element is this text box, not the list.
            IInputElement focusedelm = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this));
            // Escape closes the popup and keeps focus here; the key is not marked handled, so
            // while the text box has focus OnKeyDown also runs the clear command for it.
            if(e.Key==Key.Escape){
                InternalClosePopup();
                this.Focus();                return;
            }
            // Moves keyboard focus into the popup list, so further arrow keys navigate the items.
            if(e.Key==Key.Down && listBox!=null && focusedelm==this){
                suppressEvent=true;
                listBox.Focus();
                suppressEvent=false;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter and Escape are not passed on to TextBox's own key handling; every other key
            // is.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                InvokeFilterCommand();
            }
            else if (e.Key == Key.Escape)
            {
                InvokeClearFilterCommand();
            }
            else base.OnKeyDown(e);
        }

        void listBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the pressed visual to its ListBoxItem container; a press outside any
            // item reaches null and is ignored.
            DependencyObject obj=(DependencyObject)e.OriginalSource;
            while(obj!=null && !(obj is ListBoxItem)){
                obj=VisualTreeHelper.GetParent(obj);
            }
            if(obj==null)   return;

            // Maps the container back to the data item it shows.
            object selected=listBox.ItemContainerGenerator.ItemFromContainer(obj);
            if(selected==null)  return;

            // Focus stays on the text box instead of moving to the next element.
            SetTextValueBySelection(selected,false);
            if (InvokeAcceptAfterSelection)
            {
                InvokeAcceptCommand();
            }
        }
        void listBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter applies the highlighted item and is marked handled, so it is not processed
            // further.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                SetTextValueBySelection(listBox.SelectedItem, false);
                if (InvokeAcceptAfterSelection)
                {
                    InvokeAcceptCommand();
                }
                e.Handled = true;
                return;
            }
            // Tab applies the highlighted item, if any, and moves focus on; the key is not marked
            // handled.
            if(e.Key==Key.Tab)
            { 
                SetTextValueBySelection(listBox.SelectedItem, true);
            }
        }

        /// <summary>
        /// Each icon border acts like a button: the press sets a flag, the release runs the command
        /// only if the flag is still set, and leaving the border clears it, so pressing on the icon
        /// and releasing elsewhere does nothing.
        /// </summary>
        void FilterIconBorder_MouseLeftButtonDown(object obj,MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDownFilter = true;
        }
        void FilterIconBorder_MouseLeftButtonUp(object obj,MouseButtonEventArgs e)
        {
            if (!IsMouseLeftButtonDownFilter) return;
            InvokeFilterCommand();
            IsMouseLeftButtonDownFilter = false;
        }
        void FilterIconBorder_MouseLeave(object obj,MouseEventArgs e)
        {
            IsMouseLeftButtonDownFilter = false;
        }

        void ClearFilterIconBorder_MouseLeftButtonDown(object obj, MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDownClearFilter = true;
        }
        void ClearFilterIconBorder_MouseLeftButtonUp(object obj, MouseButtonEventArgs e)
        {
            if (!IsMouseLeftButtonDownClearFilter) return;
            InvokeClearFilterCommand();
            IsMouseLeftButtonDownClearFilter = false;
        }
        void ClearFilterIconBorder_MouseLeave(object obj, MouseEventArgs e)
        {
            IsMouseLeftButtonDownClearFilter = false;
        }
        void AcceptIconBorder_MouseLeftButtonDown(object obj, MouseButtonEventArgs e)
        {
            IsMouseLeftButtonDownAccept = true;
        }
        void AcceptIconBorder_MouseLeftButtonUp(object obj, MouseButtonEventArgs e)
        {
            if (!IsMouseLeftButtonDownAccept) return;
            InvokeAcceptCommand();
            IsMouseLeftButtonDownAccept = false;
        }
        void AcceptIconBorder_MouseLeave(object obj, MouseEventArgs e)
        {
            IsMouseLeftButtonDownAccept = false;
        }

        public string WaterMarkText
        {
            get { return (string)GetValue(WaterMarkTextProperty); }
            set { SetValue(WaterMarkTextProperty, value); }
        }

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

        public bool IsMouseLeftButtonDownAccept
        {
            get { return (bool)GetValue(IsMouseLeftButtonDownAcceptProperty); }
            private set { SetValue(IsMouseLeftButtonDownAcceptPropertyKey, value); }
        }

        public bool InvokeAcceptAfterSelection
        {
            get { return (bool)GetValue(InvokeAcceptAfterSelectionProperty); }
            set { SetValue(InvokeAcceptAfterSelectionProperty, value); }
        }

        public ICommand FilterCommand
        {
            get { return (ICommand)GetValue(FilterCommandProperty); }
            set { SetValue(FilterCommandProperty, value); }
        }

        public ICommand ClearFilterCommand
        {
            get { return (ICommand)GetValue(ClearFilterCommandProperty); }
            set { SetValue(ClearFilterCommandProperty, value); }
        }

        public ICommand AcceptCommand
        {
            get { return (ICommand)GetValue(AcceptCommandProperty); }
            set { SetValue(AcceptCommandProperty, value); }
        }

        public bool ShowAcceptButton
        {
            get { return (bool)GetValue(ShowAcceptButtonProperty); }
            set { SetValue(ShowAcceptButtonProperty, value); }
        }

        public bool ShowClearButton
        {
            get { return (bool)GetValue(ShowClearButtonProperty); }
            set { SetValue(ShowClearButtonProperty, value); }
        }

        public bool ShowFilterButton
        {
            get { return (bool)GetValue(ShowFilterButtonProperty); }
            set { SetValue(ShowFilterButtonProperty, value); }
        }


        public bool IsControlEnabled
        {
            get { return (bool)GetValue(IsControlEnabledProperty); }
            set { SetValue(IsControlEnabledProperty, value); }
        }
    }
}
