using System;

namespace Autodesk.ProcessPower.Common
{
	/// <summary>
	/// Formats lengths given in inches as feet and inches, base 12.
	/// </summary>
	public static class FeetInches
	{
		/// <summary>
		/// Turns a length in inches into a feet-inch string. For example 43.0 gives 3' 7" and
		/// 43.5 at precision 4 gives 3' 7 1/2".
		/// </summary>
		/// <param name="value">Length in inches</param>
		/// <param name="precision">How fine the inch fraction is: the length is rounded to
		/// 1/2^precision of an inch (0 whole inches, 1 halves, 2 quarters, 3 eighths, 4 sixteenths)
		/// and the fraction is shown reduced.</param>
		/// <returns>Feet, inches and any fraction, with a leading minus for a negative length.</returns>
		public static string FeetInchesFromDouble(double value, int precision)
		{
			long denominator = 1L << Math.Max(precision, 0);

			// The length is rounded once, in steps of the fraction, so a fraction that rounds up
			// carries into the next inch and twelve inches into the next foot.
			long steps = (long)Math.Round(Math.Abs(value) * denominator, MidpointRounding.AwayFromZero);
			long feet = steps / (12 * denominator);
			long inches = steps % (12 * denominator) / denominator;
			long numerator = steps % denominator;

			string text = feet + "' " + inches;
			if (numerator != 0)
			{
				while (numerator % 2 == 0)
				{
					numerator /= 2;
					denominator /= 2;
				}
				text += " " + numerator + "/" + denominator;
			}
			text += "\"";

			return value < 0 && steps != 0 ? "-" + text : text;
		}
	}
}
