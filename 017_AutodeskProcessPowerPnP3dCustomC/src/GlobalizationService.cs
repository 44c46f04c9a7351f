/*
 * Converts between strings, objects and doubles under a given NumberFormatInfo. Every string is
 * passed through CaseConvert.ConvertSBC2DBC before parsing, so full-width digits and signs parse
 * like ASCII. Overloads without a format argument use the invariant culture. The settable display
 * culture is not read by these methods. FractionToDouble separately accepts simple and mixed
 * fractions.
 */
using System;
using System.Globalization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class GlobalizationService
    {
        #region Variablens
        public static readonly CultureInfo NumericNeutralInfo =CultureInfo.InvariantCulture;
        /// <summary>
        /// Starts as the invariant culture. The setter ignores null, so the value is never null.
        /// </summary>
        private static CultureInfo S_NumberDisplayCultrulInfo = CultureInfo.InvariantCulture;

        #endregion

        #region Properties

        public static CultureInfo NumberDisplayCultrulInfo
        {
            get { return S_NumberDisplayCultrulInfo; }
            set 
            {
                if ( value != null)
                    S_NumberDisplayCultrulInfo = value; 
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A null format falls back to the invariant culture. A null string fails inside
        /// ConvertSBC2DBC, which calls ToCharArray, before double.Parse is reached.
        /// </summary>
        public static double Parse(string numStr, NumberFormatInfo numberFormatInfo)
        {
            NumberFormatInfo localNumFormatInfo = numberFormatInfo;
            if (localNumFormatInfo == null)
                localNumFormatInfo = NumericNeutralInfo.NumberFormat;

            // Full-width "１２．５" becomes "12.5" first and then parses as 12.5 under the invariant
            // format.
            return double.Parse(CaseConvert.ConvertSBC2DBC(numStr), localNumFormatInfo);
        }

        public static double Parse(string numStr)
        {
            return Parse(numStr, NumericNeutralInfo.NumberFormat);
        }

        public static double Parse(object obj)
        {
            return GetDoubleFromObj(obj);
        }

        public static double Parse(object obj, NumberFormatInfo numberFormatInfo)
        {
            return GetDoubleFromObj(obj, numberFormatInfo);
        }
        public static string Format(double val)
        {
            return Format(val, NumericNeutralInfo.NumberFormat);
        }

        public static string Format(double val, NumberFormatInfo numberDisplayInfo)
        {
            return val.ToString(numberDisplayInfo);
        }

        /// <summary>
        /// A null or empty string returns "" without parsing. Otherwise the text is parsed with one
        /// format and written with the other: "1,5" parsed with a comma-decimal format becomes 1.5
        /// and is written as "1.5" under the invariant format.
        /// </summary>
        public static string Format(string numStr, NumberFormatInfo numberFormatInfo, NumberFormatInfo numberDisplayInfo)
        {
            if (string.IsNullOrEmpty(numStr))
                return string.Empty;
            return Format(Parse(numStr, numberFormatInfo), numberDisplayInfo);
        }

        private static double GetDoubleFromObj(Object obj)
        {
            return GetDoubleFromObj(obj, NumericNeutralInfo.NumberFormat);
        }

        /// <summary>
        /// support fraction format, for example:
        /// 1 3/2
        /// 3/2
        /// </summary>
        /// <param name="fraction"></param>
        /// <returns></returns>
        public static double FractionToDouble(String fraction)
        {
            if (string.IsNullOrEmpty(fraction))
                throw new FormatException("Not a valid fraction.");

            double result;
            // This double.TryParse overload uses the current culture, so plain decimal text
            // returns here before any fraction handling.
            if (double.TryParse(fraction, out result))
            {
                return result;
            }

            // "3/2" splits into 3 and 2, giving 1.5. "1 3/2" splits into 1, 3 and 2: num holds the
            // whole part, denom holds the numerator and value holds the denominator, giving 1 +
            // 3/2 = 2.5. A zero divisor uses double division, so the result is infinity or NaN
            // rather than an exception.
            string[] digitArray = fraction.Split(new char[] { ' ','/'});
            if (digitArray.Length == 2 || digitArray.Length == 3)
            {
                int num,denom;
                
                // 3/2
                if (int.TryParse(digitArray[0], out num) && int.TryParse(digitArray[1], out denom))
                {
                    if (digitArray.Length == 2)
                        return ((double)num) / denom;

                    int value;
                    if (int.TryParse(digitArray[2], out value))
                    {
                        // has a whole
                        return num + (double)denom / value;
                    }
                }
            }
          
            // Any other shape throws here, including more than one space, non-integer parts, or a
            // missing denominator.
            throw new FormatException("Not a valid fraction.");
        }

        /// <summary>
        /// Null and DBNull throw a plain Exception. A boxed double is unboxed directly, and
        /// anything else is converted with ToString and parsed with the given format.
        /// </summary>
        private static double GetDoubleFromObj(Object obj, NumberFormatInfo numberFormatInfo)
        {
            if (obj == null)
                throw new Exception("The Parameter for GetDoubleFromObj should not be null.");
            Type DataType = obj.GetType();

            if (DataType == DBNull.Value.GetType())
                throw new Exception("The Parameter for GetDoubleFromObj should not be DBNull.");

            if (DataType == typeof(System.Double))
                return (double)obj;

            return Parse(obj.ToString(), numberFormatInfo);
        }

        public static String Format(object obj, NumberFormatInfo fromFormatInfo, NumberFormatInfo targetFormatInfo)
        {
            // InvariantCulture PC return "" for DBNull, not "DBNull" for C# regardless of culture 
            String value = String.Empty;
            if (obj != null)
            {
                // The cast succeeds only for a boxed double. Any other numeric type goes through
                // the string path.
                double? d = obj as double?;     // safely try to cast
                if (d.HasValue)
                    value = Format(d.Value, targetFormatInfo);
                else
                    value = Format(obj.ToString(), fromFormatInfo, targetFormatInfo);
            }
            return value;
        }
        #endregion
    }
}
