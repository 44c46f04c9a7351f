/*
 * Compares two strings so that runs of digits are ordered by numeric value and all other runs
 * ordinally, giving a natural order such as "A9" before "A10". CompareAlphaNumericStrings pads the
 * shorter string with spaces and then walks both strings in lockstep. For each string it asks
 * StrSlip for the next run of digits or non-digits, and it compares the two strings run by run
 * until one pair of runs differs.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class AlphaNumericSorting
    {
        public static int CompareAlphaNumericStrings(string ln1, string ln2)
        {
            // Padding with trailing spaces makes the lengths equal; a space sorts before letters
            // and digits ordinally, so "a" (padded to "a  ") comes before "abc".
            if (ln1.Length > ln2.Length)
                ln2 = ln2.PadRight(ln1.Length);
            else if (ln1.Length < ln2.Length)
                ln1 = ln1.PadRight(ln2.Length);

            int i = 0, j = 0;
            while (i < ln1.Length && j < ln2.Length)
            {
                bool? lnFirstIsNum = null;
                bool? lnSecondIsNum = null;
                string strFirst = StrSlip(ln1, ref i, ref lnFirstIsNum);
                string strSecond = StrSlip(ln2, ref j, ref lnSecondIsNum);
                // Example: "A10" against "A9 " yields runs "A" and "A", then "10" and "9"; both
                // are numeric, so 10 is compared with 9 and the result is positive.
                if (lnFirstIsNum.Value && lnSecondIsNum.Value)
                {
                    long lnFirst = long.Parse(strFirst);
                    long lnSecond = long.Parse(strSecond);
                    // Equal numbers such as "007" and "7" count as a tie, and the walk continues
                    // with the next runs.
                    if (lnFirst == lnSecond)
                        continue;
                    return lnFirst.CompareTo(lnSecond);
                }
                else if (strFirst != strSecond)
                    return string.Compare(strFirst, strSecond, StringComparison.Ordinal);

            }
            return 0;
        }

        /// <summary>
        /// Appends characters from index while each one has the same digit-or-not kind as the
        /// first, leaving index on the first character of the next run; the flag is set from that
        /// first character when it arrives null.
        /// </summary>
        private static string StrSlip(string str, ref int index, ref bool? bIsnumber)
        {
            string strRet = string.Empty;
            while (index < str.Length)
            {
                if (!bIsnumber.HasValue)
                    bIsnumber = char.IsNumber(str[index]);

                if (bIsnumber.Value == char.IsNumber(str[index]))
                {
                    strRet += str[index];
                    index++;
                }
                else
                    break;
            }
            return strRet;
        }
    }
}
