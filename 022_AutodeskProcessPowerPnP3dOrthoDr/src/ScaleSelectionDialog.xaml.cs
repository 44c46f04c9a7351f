/*
 * Checks that a bound text value is a strictly positive number. Text that cannot be read as a
 * number fails with one message, and empty or non-positive text fails with another.
 */
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class DoubleRangeRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
                                                  System.Globalization.CultureInfo cultureInfo)
        {
            double number = -1;

            try
            {
                // A null or non-string value throws inside the try and is reported as illegal
                // characters. Empty text skips parsing, so number stays -1 and fails the positive
                // check below.
                if (((string)value).Length > 0)
                    number = double.Parse((string)value);
            }
            catch (System.Exception)
            {
                return new ValidationResult(false,
                  "Illegal characters");
            }
            if (number > 0.0)
            {
                return new ValidationResult(true, null);
            }
            return new ValidationResult(false, "Please enter a correct positive number.");
        }
    }
}
