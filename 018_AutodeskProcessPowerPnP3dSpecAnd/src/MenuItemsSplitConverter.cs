/*
 * Splits a bound collection of MenuItemModel into two views for a WPF binding. The converter
 * parameter "Top" yields the items whose IsFixed is false, and "Bottom" yields those whose IsFixed
 * is true, so one source list can feed two menu regions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class MenuItemsSplitConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var source = value as IEnumerable<MenuItemModel>;
            if (source != null)
            {
                var param = parameter as string;
                if (param != null)
                {
                    var list = source.Cast<Object>().ToList();
                    if (param == "Top")
                    {
                        // The result is a deferred LINQ query over the copied list, so items are
                        // filtered only when the binding enumerates it.
                        return list.OfType<MenuItemModel>().Where(p => p.IsFixed == false);
                    }
                    else if (param == "Bottom")
                    {
                        return list.OfType<MenuItemModel>().Where(p => p.IsFixed == true);
                    }
                }
            }
            // Any other parameter, a non-string parameter, or a value that is not an
            // IEnumerable<MenuItemModel> passes through unchanged.
            return value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
