// Stands in for Jarvis.Components.Xamarin.Forms: the arguments of MaterialPicker.SelectedItemChanged.
using System;

namespace Jarvis.Components.Xamarin.Forms.Events
{
    public class PickerEventArgs : EventArgs
    {
        public PickerEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }
}
