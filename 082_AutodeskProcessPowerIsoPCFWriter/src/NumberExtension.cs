/*
 * Formats a double with four decimal places, independent of the current culture.
 */
using System.Globalization;

namespace Autodesk.ProcessPower.Iso.PCFWriter;

internal static class NumberExtension
{
    public static string ToDefaultStyle(this double d)
    {
        return d.ToString("F4", CultureInfo.InvariantCulture);
    }
}
