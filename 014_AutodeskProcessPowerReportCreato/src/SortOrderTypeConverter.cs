/*
 * Converts SortOrderType values to localized resource strings and back, handing any other value or
 * target type to the base EnumConverter. Both directions read the resource strings at call time,
 * so if the resource culture changes between the two calls, converted text may no longer match and
 * comes back as None.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;
using ReportCreatorUtilsStrings = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    public class SortOrderTypeConverter : System.ComponentModel.EnumConverter
    {
        public SortOrderTypeConverter(Type enumType)
            : base(enumType)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any non-null value is cast to SortOrderType, so a value of another type throws
            // InvalidCastException here.
            if (value != null && destinationType == typeof(string))
            {
                switch ((SortOrderType)value)
                {
                    case SortOrderType.None:
                        return ReportCreatorUtilsStrings.SortOrder_None; 

                    case SortOrderType.Ascending:
                        return ReportCreatorUtilsStrings.SortOrder_Ascending; 

                    case SortOrderType.Descending:
                        return ReportCreatorUtilsStrings.SortOrder_Descending;

                    // A numeric value outside the three named members converts to an empty string.
                    default:
                        return string.Empty;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only an exact string type is handled here, and matching uses == (ordinal,
            // case-sensitive).
            if ((value != null) && value.GetType() == typeof(string))
            {
                string v = value as string;

                if (ReportCreatorUtilsStrings.SortOrder_Ascending == v)
                {
                    return SortOrderType.Ascending;
                }
                else if (ReportCreatorUtilsStrings.SortOrder_Descending == v)
                {
                    return SortOrderType.Descending;
                }

                // Unmatched text, including the None text and the empty string, becomes None
                // instead of throwing.
                return SortOrderType.None;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
