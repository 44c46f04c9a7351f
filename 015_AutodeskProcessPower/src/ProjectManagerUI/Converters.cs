using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    // When the list is empty but with network drive, get the list view corresponding with network drive folder
    // to show the message "List is empty".
    public class ProjectsListEmptyToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shows the empty-list message only when value[0] is non-null and value[1] is missing or
        /// empty. A false value[2] always hides it.
        /// </summary>
        public object Convert( object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            bool? partialPrjView = null;

            if( value == null || value.Length < 3  )
                return Visibility.Collapsed;

            // A null or non-bool value[2] is ignored and treated as if it were true.
            if( value[2] != null )
            {
                var tempObj = value[2];
                if( tempObj is bool )
                {
                    partialPrjView = ( bool )tempObj;
                    if( !partialPrjView.Value )
                       return Visibility.Collapsed;
                }
            }

            if( value[0] == null )
                return Visibility.Collapsed;

            ListCollectionView currListView = value[1] as ListCollectionView;
            // A value[1] that is not a ListCollectionView counts as an empty list.
            if( currListView == null || currListView.Count <= 0 )
                return Visibility.Visible;
            return Visibility.Collapsed;
        }


        /// <summary>
        /// ConvertBack throws, so bindings using this converter must be one-way.
        /// </summary>
        public object[] ConvertBack( object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotImplementedException();
        }
    }


    // Please refer to DCPIS 27841 and 27801 to know more about DP issues
    // The loggedin region tab should not be displayed if the loggedin region is not accessible
    // or if any PnPProjectLoginException exception is displayed 
    public class RegionNotAccessToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shows the element only when values[0] is not Visible and values[1] is false. Fewer than
        /// two values hide it.
        /// </summary>
        public object Convert( object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture )
        {
            if( values == null || values.Length < 2 )
                return Visibility.Collapsed;

            //If the LoggedInRegionTabItem has been removed, LoggedInRegionTabItem.Visibility above is Visibility.Collapsed
            if( values[ 0 ] != null )
            {
                var tempObj = values[ 0 ];
                if( tempObj is Visibility )
                {
                    Visibility tabItemVis = ( Visibility )tempObj;
                    if( tabItemVis == Visibility.Visible )
                        return Visibility.Collapsed;
                }
            }
            //Is the LoggedInRegion accessible ?
            if( values[ 1 ] != null )
            {
                var tempObj = values[ 1 ];
                if( tempObj is bool )
                {
                    bool isAccessible = ( bool )tempObj;
                    if( !isAccessible )
                        return Visibility.Visible;
                }
            }
            // Reached when accessibility is true, null or not a bool, all of which hide the
            // element.
            return Visibility.Collapsed;
        }


        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotImplementedException();
        }
    }

}
