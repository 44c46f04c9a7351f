using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Implements a class that compares for picklist values feature.
    /// </summary>
    internal class PnPPicklistValueComparer : IComparer<string>
    {
        /// <summary>
        /// Compare two string and sort them out in increasing order.
        /// </summary>
        /// <param name="firstStr">First string</param>
        /// <param name="secondStr">Second string</param>
        /// <returns>Returns a signed number.<br/>
        /// 1. If value is 0, first string is same as second string.<br/>
        /// 2. If value is negative, first string is lesser than second string.<br/>
        /// 3. If value is positive, first string is greater than second string. </returns>
        public int Compare(string firstStr, string secondStr)
        {
            // Denotes the condition when no string passed.
            if (string.IsNullOrEmpty(firstStr) || string.IsNullOrEmpty(secondStr))
            {
                // If either side is null or empty, ordinal order is used, where null sorts first
                // and empty sorts before any text.
                return string.Compare(firstStr, secondStr, StringComparison.Ordinal);
            }
            Regex pattern = new Regex(@"[\d]");

            // Denotes the condition when both strings contain digits
            if (pattern.IsMatch(firstStr) && pattern.IsMatch(secondStr) )
            {
                // When both contain a digit they are compared as architectural distances, so "2"
                // sorts before "10", unlike ordinal order.
                try
                {
                    double firstStrDistance = Converter.StringToDistance(firstStr,
                          DistanceUnitFormat.Architectural);
                    double secondStrDistance = Converter.StringToDistance(secondStr,
                          DistanceUnitFormat.Architectural);
                    int charValue = firstStrDistance.CompareTo(secondStrDistance);
                    // Equal lengths written differently fall back to ordinal order, so only
                    // identical strings compare as 0.
                    if (charValue == 0 && string.Compare(firstStr, secondStr, StringComparison.Ordinal) != 0)
                    {
                        return string.Compare(firstStr, secondStr, StringComparison.Ordinal);                      
                    }
                    return charValue;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception) { }

                // If the distance parse fails, culture-dependent decimals are tried next, then
                // plain ordinal text.
                decimal firstStrDecimal, secondStrDecimal;
                if (decimal.TryParse(firstStr, out firstStrDecimal) && decimal.TryParse(secondStr, out secondStrDecimal))
                {
                    return firstStrDecimal.CompareTo( secondStrDecimal);                   
                }
            }

            // Denotes the condition when strings are alphabets.
           return  string.Compare(firstStr, secondStr, StringComparison.Ordinal);            
        }
    }
}
