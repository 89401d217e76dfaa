/*
 * Serves as a bindable descriptor for one form field. Most settable properties store their value
 * and raise PropertyChanged with their own name so that bound controls refresh. SelectedValue and
 * SelectedObj skip the event when the same reference is set again, while most other setters raise
 * it on every set. Setting SelectedObj, DisplayValue or PopupVisible also calls a virtual hook
 * that is empty here, so subclasses can react after listeners are notified. Commands, the item
 * source and dependent objects are only held for bindings and subclasses; nothing in this class
 * calls them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml.Serialization;
using static BraveNor.Utilities.Enumerations;

namespace BraveNor.Utilities
{
    public class GenericBindingObject : IGenericBindingObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty rather than null, as dependsOn does, so readers need no null check.
        /// </summary>
        private string fieldName = string.Empty;

        private bool _isMajorClientEnabled;

        public bool IsMajorClientEnabled
        {
            get { return _isMajorClientEnabled; }
            set { _isMajorClientEnabled = value;
                  OnPropertyChanged("IsMajorClientEnabled");
                }
        }


        #region ctor

        public GenericBindingObject()
        {


        }

        #endregion ctor

        #region attribute

        public String FieldName
        {
            get { return fieldName; }
            set { fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        private string dependsOn = string.Empty;

        public string DependsOn
        {
            get
            {
                return dependsOn;
            }

            set
            {
                dependsOn = value;
                OnPropertyChanged("DependsOn");
            }
        }

        /// <summary>
        /// Replacing the whole dictionary raises a notification, but adding or removing entries
        /// does not.
        /// </summary>
        Dictionary<String, GenericBindingObject> dependentObjectDict = new Dictionary<string, GenericBindingObject>();
        public Dictionary<String, GenericBindingObject> DependentObjectDict
        {
            get { return dependentObjectDict; }
            set { dependentObjectDict = value;
                  OnPropertyChanged("DependentObjectDict");
                }
        }
        /// <summary>
        /// Starts as a fresh object, so it matches no other value until first set. The check below
        /// compares references, because both sides are typed object: two separately boxed 5s count
        /// as a change and raise the event.
        /// </summary>
        object selectedValue = new Object();
        [XmlIgnore]
        public object SelectedValue
        {
            [DebuggerStepThrough]
            get { return selectedValue; }
            [DebuggerStepThrough]
            set
            {
                if (selectedValue == value)
                    return;

                selectedValue = value;
                OnPropertyChanged("SelectedValue");
            }
        }

        object selectedObj;
        [XmlIgnore]
        public object SelectedObj
        {
            get { return selectedObj; }
            set {
                if (selectedObj == value)
                    return;

                selectedObj = value;
                OnPropertyChanged("SelectedObj");
                // Listeners are notified before the hook runs. Because of the reference check
                // above, setting the same reference again runs neither the event nor the hook.
                AfterUpdateSelectedObj(value);
            }
        }

        protected object displayValue = new Object();
        [XmlIgnore]
        public object DisplayValue
        {
            get { return displayValue; }
            // No equality check: every set, even with the same value, notifies listeners and runs
            // the hook.
            set { displayValue = value;
                  OnPropertyChanged("DisplayValue");
                  AfterUpdateDisplayValue();
                }
        }

        private bool popupVisible = true;

        public bool PopupVisible
        {
            get { return popupVisible; }
            set
            {
                popupVisible = value;
                OnPropertyChanged("PopupVisible");
                // Visibility changes reuse the display-value hook, so an override of
                // AfterUpdateDisplayValue runs for both kinds of change.
                AfterUpdateDisplayValue();
            }
        }

        protected List<ItemSourceType> itemSource = new List<ItemSourceType>();
        [XmlIgnore]
        public List<ItemSourceType> ItemSource
        {
            get { return itemSource; }
            set { itemSource = value;
                  OnPropertyChanged("ItemSource");
                }
        }

        object defaultValue;
        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value;
                  OnPropertyChanged("DefaultValue");
                }
        }

        bool isRequire;
        public bool IsRequire
        {
            get { return isRequire; }
            set { isRequire = value;
                  OnPropertyChanged("IsRequire");
                }
        }

        bool isReadonly;
        public bool IsReadonly
        {
            get { return isReadonly; }
            set
            {
                isReadonly = value;
                OnPropertyChanged("IsReadonly");
                // IsNotReadonly is computed from isReadonly and has no setter, so this is the only
                // place its change is announced.
                OnPropertyChanged("IsNotReadonly");
            }
        }

        private bool? allowEdit = true;

        public bool? AllowEdit
        {
            get
            {
                return allowEdit;
            }

            set
            {
                allowEdit = value;
                OnPropertyChanged("AllowEdit");
            }
        }

        private bool isOriginalReadonly;

        public bool IsNotReadonly
        {
            get { return !isReadonly; }
        }

        object isReadonlyBindingObject;
        public object IsReadonlyBindingObject
        {
            get { return isReadonlyBindingObject; }
            set { isReadonlyBindingObject = value;
                  OnPropertyChanged("IsReadonlyBindingObject");
                }
        }


        bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Unlike most properties here, DataType raises no notification, so bindings are not told
        /// when it changes.
        /// </summary>
        Type dataType;
        public Type DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        int? searchMode;
        public int? SearchMode
        {
            get { return searchMode; }
            set
            {
                searchMode = value;
                OnPropertyChanged("SearchMode");
            }
        }

        private int searchType = 1;

        public int SearchType
        {
            get
            {
                return searchType;
            }

            set
            {
                searchType = value;
                OnPropertyChanged("SearchType");
            }
        }

        object selectedSource;
        public object SelectedSource
        {
            get { return selectedSource; }
            set { selectedSource = value;
                  OnPropertyChanged("SelectedSource");
                }
        }

        private bool _isFreeTypeTextEnabled;

        public bool IsFreeTypeTextEnabled
        {
            get { return _isFreeTypeTextEnabled; }
            set
            {
                _isFreeTypeTextEnabled = value;
                OnPropertyChanged("IsFreeTypeTextEnabled");
            }
        }

        private IDictionary<string, object> _filterItems = new Dictionary<string, object>();

        public IDictionary<string, object> FilterItems
        {
            // FilterItems likewise changes without notification, whether it is replaced or edited
            // in place.
            get { return _filterItems; }
            set { _filterItems = value; }
        }

        /// <summary>
        /// Genericized single command below will work for any CYSANEX lookup and its on change 
        /// events below this
        /// </summary>
        protected ICommand genericCommand;
        public ICommand GenericCommand
        {
            get { return genericCommand; }
            set
            {
                genericCommand = value;
                OnPropertyChanged("GenericCommand");
            }
        }

        protected ICommand genericSecondCommand;
        public ICommand GenericSecondCommand
        {
            get { return genericSecondCommand; }
            set
            {
                genericSecondCommand = value;
                OnPropertyChanged("GenericSecondCommand");
            }
        }


        protected ICommand additionalCommand;
        public ICommand AdditionalCommand
        {
            get { return additionalCommand; }
            set
            {
                additionalCommand = value;
                OnPropertyChanged("AdditionalCommand");
            }
        }

        public ICommand AutoSelectGenericCommand { get; set; }

        #endregion attribute

        #region methods

        /// <summary>
        /// Empty hooks, overridden by subclasses to react to changes. They run synchronously inside
        /// the setter that called them.
        /// </summary>
        protected virtual void AfterUpdateDisplayValue()
        {
        }

        protected virtual void AfterUpdateSelectedObj(object obj)
        {

        }

        /// <summary>
        /// Left empty for subclasses; no setter in this class triggers it.
        /// </summary>
        public virtual void DoFilterItemSource()
        {

        }

        #endregion methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so that subclasses can extend notification. An exception from a listener is
        /// caught and reported only as a fixed console message, so the setter that raised the event
        /// still completes. Listeners after the throwing one in the invocation list are not called.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                    this.PropertyChanged(this, args);
                }
            }
            catch (Exception)
            {

                Console.Write("Error:OnPropertyChanged");
            }
        }
        #endregion
    }
}
