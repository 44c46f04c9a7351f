/*
 * Converts between enum values and the text of their DescriptionAttribute, which the setup
 * converters compare against configuration strings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public static class EnumExtensions
    {
        public static string ToDescriptionString(this Enum val)
        {
            // A value with no single named member, such as an undefined number, makes GetField
            // return null and the call fail; a member without a description yields an empty
            // string.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }

        /// <summary>The value's own description (the settings page shows it as the value of an option).</summary>
        public static string ToDisplayString(this Enum input) => ToDescriptionString(input);

        public static string ToDisplayString<T>(this Enum input) where T : Enum
        {
            // This re-reads the value by member name in enum T, so T needs a member with that name
            // or Enum.Parse throws.
            return ToDescriptionString((T)Enum.Parse(typeof(T), input.ToString()));
        }

        /// <summary>
        /// Returns the first member of U, in declared order, whose description matches val
        /// ordinally and case-sensitively; the boxed U is cast to T.
        /// </summary>
        public static T ToEnum<U,T>(this string val) where U : Enum
        {
            foreach (var item in Enum.GetValues(typeof(U)))
            {
                DescriptionAttribute attribute = item.GetType().GetField(item.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

                if (attribute != null && string.Compare(attribute.Description, val,StringComparison.Ordinal) == 0)
                    return (T)item;
            }
            throw new Exception("No such item");
        }
    }
}
