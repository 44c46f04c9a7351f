/*
 * Observable list of editor properties. Lookup and removal by name ignore case, and an Add
 * overload raises an extra PropertyChanged notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CatalogBuilderUI
{
    public class PED_UserDefinedPropertyCollection : ObservableCollection<PED_UserDefinedProperty>, INotifyPropertyChanged
    {
        public bool Contains(string propertyName)
        {
            foreach (PED_UserDefinedProperty property in this)
                if (String.Compare(property.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Removes only the first match and returns at once, so the enumeration ends before the
        /// list change can affect it. Returns false when no name matches.
        /// </summary>
        public bool Remove(string propertyName)
        {
            foreach (PED_UserDefinedProperty property in this)
                if (String.Compare(property.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.Remove(property);
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Calls made through a variable of this type pick this method. It raises PropertyChanged
        /// for "PropertyCollection" after the base insertion has raised its own notifications.
        /// </summary>
        public void Add(PED_UserDefinedProperty pedUserDefinedProperty)
        {
            base.Add(pedUserDefinedProperty);
            this.OnPropertyChanged(new PropertyChangedEventArgs("PropertyCollection"));
            
        }
    }
}
