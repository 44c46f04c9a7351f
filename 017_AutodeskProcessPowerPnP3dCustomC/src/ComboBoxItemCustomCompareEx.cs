/*
 * Orders column filter items by name for one property: the All entry first, the empty entry next,
 * then real values. For size and quantity, names are split into components and compared piece by
 * piece as nominal diameters. For other properties, names compare numerically when both parse as
 * doubles, and otherwise as case-insensitive ordinal text.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ComboBoxItemCustomCompareEx : IComparer<ColumnFilterItem>
    {
        /// <summary>
        /// Property name fixed at construction; it chooses the separator and whether component
        /// parsing is used.
        /// </summary>
        private string m_propname;

        public ComboBoxItemCustomCompareEx(string propname)
        {
            m_propname = propname;
        }

        public int Compare(ColumnFilterItem cfix, ColumnFilterItem cfiy)
        {
            try
            {
                var x = cfix.Name;
                var y = cfiy.Name;
                // These early returns put All before everything, and Empty before everything
                // except All.
                if (x == Resources.IDS_ALL)
                    return y == Resources.IDS_ALL ? 0 : -1;
                if (y == Resources.IDS_ALL)
                    return 1;
                if (x == Resources.IDS_ALL && y == Resources.IDS_EMPTY)
                    return -1;
                if (x == Resources.IDS_EMPTY && y == Resources.IDS_ALL)
                    return 1;
                if (x == Resources.IDS_EMPTY)
                    return y == Resources.IDS_EMPTY ? 0 : -1;
                if (y == Resources.IDS_EMPTY)
                    return 1;

                if (m_propname == HelperUtils.Size || m_propname == HelperUtils.Quantity)
                {
                    // parse value, which is string, split by 'x' into numbers
                    char separator = m_propname == HelperUtils.Quantity ? '-' : 'x';
                    // Both ternary branches return nd, so a component that fails to parse stays at
                    // its default value. The sequences are lazy, so Count and each ElementAt parse
                    // the components again.
                    var firstDiameters = x.Split(separator).Select(c => { NominalDiameter nd = default; return NominalDiameter.TryParse(c.Trim(), NominalDiameterMap.DefaultMap, ref nd, true) ? nd : nd; });
                    var secDiameters = y.Split(separator).Select(c => { NominalDiameter nd = default; return NominalDiameter.TryParse(c.Trim(), NominalDiameterMap.DefaultMap, ref nd, true) ? nd : nd; });
                    var minCount = Math.Min(firstDiameters.Count(), secDiameters.Count());
                    for (int i = 0; i < minCount; ++i)
                    {
                        var first = firstDiameters.ElementAt(i);
                        var sec = secDiameters.ElementAt(i);
                        // A null component takes the other side's units before CompareTo runs.
                        if (first.IsNull)
                        {
                            first.Units = sec.Units;
                        }
                        if (sec.IsNull)
                        {
                            sec.Units = first.Units;
                        }

                        int iSubcomparisonResult = first.CompareTo(sec);
                        if (iSubcomparisonResult != 0)
                            return iSubcomparisonResult;
                    }
                    // Only the shared leading components are compared, so "2x1" and "2x1x3"
                    // compare equal.
                    return 0;
                }

                //Desimal which does loses precision while converting from decimal to the double, as that causes issue while comparing the values, so treating both values as double
                if (double.TryParse(x.ToString(), out double xDec) && double.TryParse(y.ToString(), out double yDec))
                {
                    return xDec.CompareTo(yDec);
                }

                return string.Compare(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
