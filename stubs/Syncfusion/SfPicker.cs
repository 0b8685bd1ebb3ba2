/*
 * Stand-in for Syncfusion.SfPicker.XForms, which no registry here serves: a picker over
 * ItemsSource that, when opened, loads a view per item and, when an item is picked (Pick, the
 * user's tap), sets SelectedItem and raises SelectionChanged and OkButtonClicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    public class PickerViewEventArgs : EventArgs
    {
        public int Column { get; set; }
        public object Item { get; set; }
        public View View { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object NewValue { get; set; }
        public object OldValue { get; set; }
    }

    public class SfPicker : ContentView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object ItemsSource { get; set; }

        public List<View> ItemViews { get; } = new List<View>();

        bool isOpen;

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                isOpen = value;
                ItemViews.Clear();
                if (!value)
                    return;
                foreach (var item in Items)
                {
                    var args = new PickerViewEventArgs { Column = 0, Item = item };
                    OnPickerItemLoaded?.Invoke(this, args);
                    ItemViews.Add(args.View);
                }
            }
        }

        public IEnumerable<object> Items => (ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>
        /// These layout and colour settings are only stored in this stub, and nothing reads them,
        /// whereas the library's picker lays itself out and draws with them.
        /// </summary>
        public double ColumnHeaderHeight { get; set; }
        public double PickerHeight { get; set; }
        public double PickerWidth { get; set; }
        public double ItemHeight { get; set; }
        public PickerMode PickerMode { get; set; }
        public string HeaderText { get; set; }
        public string ColumnHeaderText { get; set; }
        public Color ColumnHeaderTextColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public Color SelectedItemTextColor { get; set; }
        public Color SelectionBackgroundColor { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowColumnHeader { get; set; }

        public event EventHandler<PickerViewEventArgs> OnPickerItemLoaded;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SelectionChangedEventArgs> OkButtonClicked;

        public void Pick(object item)
        {
            var args = new SelectionChangedEventArgs { OldValue = SelectedItem, NewValue = item };
            SelectedItem = item;
            SelectionChanged?.Invoke(this, args);
            OkButtonClicked?.Invoke(this, args);
            IsOpen = false;
        }
    }
}
