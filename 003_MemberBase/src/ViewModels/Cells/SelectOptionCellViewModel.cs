/*
 * Backs a selectable option cell that holds a title, a display value and a list of options, and
 * reports selection changes to an optional callback.
 */
using App.Platform.ViewModels;
using System;
using System.Collections.Generic;

namespace Member.Base.ViewModels.Cells
{
    public class SelectOptionCellViewModel : ExtendedBindableObject
    {
        private object _selectedItem;
        private string _value;

        public List<object> OptionItems { get; set; }

        private Action<object> _callback;
        public object SelectedItem
        {
            get {
                return _selectedItem;
            }
            set {
                // The callback runs only when SetField returns true, so it is skipped when
                // SetField reports no change.
                if (SetField(ref _selectedItem, value))
                {
                    _callback?.Invoke(_selectedItem);
                }
            }
        }

        public string Title { get; set; }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                SetField(ref _value, value);
            }
        }

        public SelectOptionCellViewModel(object seledtedItem = null, Action<object> callback = null)
        {
            _callback = callback;
            // The initial selection is written straight to the field, bypassing the setter, so the
            // callback is not called for it.
            _selectedItem = seledtedItem;
        }
    }
}
