using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Checks and converts strings from the editor into typed values using the display culture.
    /// </summary>
    public class ConverterHelper
    {
        /// <summary>
        /// Validate the value, if it can be converted to expected type, return true. 
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Boolean ValidateInput(Type targetType, string value)
        {
            bool blValidInput = false;
            try
            {
                Convert(targetType, value);
                blValidInput = true;
            }
            catch { }
            return blValidInput;
        }

        public static object Convert(Type targetType, string value)
        {
            return Convert(targetType, value, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);
        }

        /// <summary>
        /// Convert a string to specific type based on a certain number format info
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="value"></param>
        /// <param name="numberFormatInfo"></param>
        /// <returns></returns>
        public static object Convert(Type targetType, string value, NumberFormatInfo numberFormatInfo)
        {
            if (targetType == typeof(System.Double))
            {
                // A string is never a double, so this branch never returns; every value goes on to
                // be parsed.
                if (value.GetType() == typeof(double))
                    return value;
                // A null value is treated as an empty string, so the parse throws a
                // FormatException.
                return GlobalizationService.Parse(CaseConvert.ConvertSBC2DBC((value ?? string.Empty).ToString()), numberFormatInfo);
            }

            TypeConverter converter = TypeDescriptor.GetConverter(targetType);
            string strValue = (value ?? string.Empty).ToString();
            try
            {
                // The text is tried as typed first, and again after full-width to half-width
                // conversion only if that fails.
                return converter.ConvertFrom(strValue);
            }
            catch (Exception)
            {

                try
                {
                    return converter.ConvertFrom(CaseConvert.ConvertSBC2DBC(strValue));
                }
                catch
                {
                    throw;
                }
            }

        }

        
    }
}
