/*
 * Treats two IsoModelPropertyInName values as equal when both Name and Delimiter match ignoring
 * case, so they can key hash sets and dictionaries. GetHashCode combines case-insensitive hashes
 * of the same two fields, so equal values hash alike.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Implements IEqualityComparer to compare
    /// IsoModelPropertyInName objects.
    /// </summary>
    public class IsoModelPropertyComparer : IEqualityComparer<Iso.Config.IsoModelPropertyInName>
    {
        public bool Equals(Iso.Config.IsoModelPropertyInName first, Iso.Config.IsoModelPropertyInName second)
        {
            // Two references to the same object are equal, and so are two nulls, before the null
            // check below runs.
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if ((first is null) || (second is null))
            {
                return false;
            }

            return string.Compare(first.Name, second.Name, StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(first.Delimiter, second.Delimiter, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public int GetHashCode(Iso.Config.IsoModelPropertyInName property)
        {
            if (property is null)
            {
                return 0;
            }

            // Hashes ignore case, matching Equals, so "A" and "a" hash the same.
            int namehash = property.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(property.Name);
            int delimHash = property.Delimiter == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(property.Delimiter);
            // XOR is symmetric, so swapping the Name and Delimiter strings gives the same hash;
            // Equals still tells such values apart.
            return namehash ^ delimHash;
        }
    }
}
