using System;
using Autodesk.ProcessPower.Common;
using DevExpress.XtraReports.UI;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Class contains methods for using in report creator template.
    /// </summary>
    public static class ReportTemplateTools
    {
        /// <summary>
        /// Turns a double pefixed with inches into a feet-inch string
        /// </summary>
        /// <param name="value">Length in inches</param>
        /// <param name="precision">number of decimal places after the slash</param>
        public static string FeetInchesFromDouble(double value, int precision)
        {
            return FeetInches.FeetInchesFromDouble(value, precision);
        }

        /// <summary>
        /// Turns an object made out of a double pefixed with inches into a feet-inch string
        /// </summary>
        /// <param name="obj">Length in inches</param>
        /// <returns>value in feet and inches, base 12. For example if value is 43.0 this method returns "3' 7"</returns>
        public static string FeetInchesFromObject( object obj )
        {
            // A null cell gives an empty string rather than a conversion error.
            if( obj == null ) return String.Empty;
            // Four is the fixed precision handed on for template cells.
            return FeetInchesFromDouble( Convert.ToDouble( obj ), 4 );
        }

        /// <summary>
        /// Converts value in inches to string in feet and inches (ie "3' 7"),
        /// if unit is imperial (IN).
        /// If unit is metric (MM) then value is returned unchanged.
        /// </summary>
        /// <param name="xr">Extended report for extracting the unit value</param>
        /// <param name="unitColumnName">Name of the unit column</param>
        /// <param name="value">Value in inches</param>
        /// <returns>value in feet and inches, if unit is imperial. Otherwise value.</returns>
        public static string FeetInchesIfColumnImperial( XtraReport xr, string unitColumnName, string value )
        {
            string retval = value;

            // A missing value, report or column name skips the lookup and returns the value as
            // given, null included.
            if( value != null && xr != null && unitColumnName != null )
            {
                string unitValue = xr.GetCurrentColumnValue( unitColumnName ) as string;
                // Surrounding spaces and letter case are ignored, so " in " counts as inches; any
                // other unit, an empty cell or a non-string column value leaves the value
                // unchanged.
                if( unitValue != null && unitValue.Trim().ToUpperInvariant() == "IN" )
                {
                    retval = FeetInchesFromObject( value );
                }
            }

            return retval;
        }
    }
}
