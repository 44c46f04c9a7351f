/*
 * WPF binding converters for the isometric project setup page that turn configuration objects into
 * selected indexes for lists and into a visibility. Most of them look names up in
 * PnPIsoSettingsAccess.CurrentIsoTypeSettings and return -1 when nothing matches.
 * EnclosureIndexConverter is the only one whose ConvertBack returns a value; the others throw.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Maps an aggregated list's index characters to 0 for numeric, 1 for alphabetic and 2 for
    /// anything else, or to -1 when there is no item, no index name or no list of that name.
    /// </summary>
    public class TableIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = -1;
            IsoTableIDItem item = value as IsoTableIDItem;

            if (item == null) return index;
            if (String.IsNullOrEmpty(item.IndexName)) return index;

            // Unlike the other lookups, this chain has no null checks, so it needs the current
            // settings to be loaded.
            IsoDataListConfig list = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Data.AggregatedLists.FirstOrDefault(c => c.Name == item.IndexName);
            if (list != null)
            {
                // The numeric match is case-sensitive, while the alphabetic match below ignores
                // case.
                if (list.Index.Characters == AnnotationIndexEnum.Numeric.ToDescriptionString())
                {
                    index = 0;
                }
                else if (String.Compare(list.Index.Characters, AnnotationIndexEnum.Alphabetic.ToDescriptionString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    index = 1;
                }
                else
                {
                    index = 2;
                }
            }

            return index;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// values[0] is the annotation style name and values[1] is the list of enclosure images shown.
    /// </summary>
    public class EnclosureIndexConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int index = -1;
            string item = values[0]?.ToString();

            if (String.IsNullOrEmpty(item)) return index;

            // A null anywhere along this chain, or no style with that name, leaves the result at
            // -1.
            IsoAnnoStyle style = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations
                ?.AnnotationStyles?.FirstOrDefault(c => c.Name == item);
            if (style != null)
            {
                if (String.IsNullOrEmpty(style.BlockName))
                {
                    return 0; //The standard out the box "None"
                }
                else if (Enum.TryParse(style.BlockName, out AnnotationStyleEnum type))
                {
                    return index = (int)type;
                }
                else
                {
                    //Navigate to last item which is User Defined style
                    List<ImageItem> list = values[1] as List<ImageItem>;
                    // A block name that is neither empty nor an enum name selects the last image;
                    // with no list or an empty list the result stays -1.
                    if (list != null && list != null && list.Count > 0)
                    {
                        index = list.Count - 1;
                    }
                }
            }

            return index;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // A selected index such as 2 parses to the member with that value and goes back as its
            // name; text that does not parse throws.
            if (Enum.TryParse(value.ToString(), out AnnotationStyleEnum result))
            {
                return new object[] { result.ToString() };
            }
            else
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Returns the scheme's Alignment as an integer index, taking the scheme from an AnnotationItem
    /// first and otherwise from the item's Tag; it returns -1 when neither gives one.
    /// </summary>
    public class PanelIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = -1;
            IsoListItem item = value as IsoListItem;

            if (item == null) return index;

            IsoAnnoScheme annoStyle = null;

            AnnotationItem annoItem = item as AnnotationItem;
            if (annoItem !=null)
            {
                annoStyle = annoItem.Scheme;
            }
            else if (item.Tag != null)
            {
                IsoAnnoScheme style = item.Tag as IsoAnnoScheme;
                if (style != null)
                {
                    annoStyle = style;
                }
            }

            return annoStyle != null ? (int)annoStyle.Alignment : index;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Finds the leader style named by the item's scheme and returns its LeaderLineStyleEnum value
    /// as an index, or -1 if the scheme or the style is missing.
    /// </summary>
    public class LeaderStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = -1;

            if (!(value is IsoListItem)) return index;

            IsoAnnoScheme scheme = null;

            AnnotationItem annoItem = value as AnnotationItem;
            if (annoItem != null)
            {
                scheme = annoItem.Scheme;
            }
            else
            {
                IsoListItem item = value as IsoListItem;
                if (item?.Tag != null)
                {
                    IsoAnnoScheme style = item.Tag as IsoAnnoScheme;
                    if (style != null)
                    {
                        scheme = style;
                    }
                }
            }

            if (scheme == null) return index;

            IsoAnnoLeaderStyle leaderStyle = PnPIsoSettingsAccess.CurrentIsoTypeSettings
                ?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationLeaderStyles
                ?.FirstOrDefault(c => c.Name == scheme.LeaderStyle);

            if (leaderStyle == null)
            {
                return index;
            }

            return (int)GetLeaderLineStyleEnum(leaderStyle);
        }

        /// <summary>
        /// Standard usage means no leader. OnlyNeed picks an only-when-needed variant, and any
        /// other usage picks an always variant. Within each pair, UseArrow equal to false selects
        /// the non-arrowed one.
        /// </summary>
        private LeaderLineStyleEnum GetLeaderLineStyleEnum(IsoAnnoLeaderStyle annoLeaderStyle)
        {
            if (annoLeaderStyle.LeaderUsage == LeaderUsage.Standard) return LeaderLineStyleEnum.NoLeader;
            if (annoLeaderStyle.LeaderUsage == LeaderUsage.OnlyNeed)
            {
                return annoLeaderStyle.UseArrow == false ? LeaderLineStyleEnum.AlwaysNonArrowedOnlyNeed : LeaderLineStyleEnum.AlwaysOnlyNeed;
            }
            return annoLeaderStyle.UseArrow == false ? LeaderLineStyleEnum.AlwaysNonArrowed : LeaderLineStyleEnum.Always;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the element only for the table item whose display name equals the localized
    /// component-list text, so the match follows the current resource language.
    /// </summary>
    public class BOMConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IsoTableIDItem item = value as IsoTableIDItem;
            return (item != null && item.DisplayName == Local_Resources.Isometric_Annotation_Tab_List_Component) ?
                Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
