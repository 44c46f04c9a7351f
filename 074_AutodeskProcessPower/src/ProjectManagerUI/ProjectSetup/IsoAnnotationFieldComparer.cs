/*
 * Case-insensitive value equality for annotation fields and per-component annotation formats,
 * usable wherever an IEqualityComparer is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class IsoAnnotationFieldComparer : IEqualityComparer<IsoAnnotationField>
    {
        /// <summary>
        /// Two fields match when tag and format agree ignoring case and their field lists hold the
        /// same names in the same order, also ignoring case.
        /// </summary>
        public bool Equals(IsoAnnotationField x, IsoAnnotationField y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Compare(x.Tag, y.Tag, StringComparison.OrdinalIgnoreCase) == 0
                    && string.Compare(x.Format, y.Format, StringComparison.OrdinalIgnoreCase) == 0
                    && x.Fields.SequenceEqual(y.Fields, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Hashes only tag and format, which is consistent with Equals because equal fields always
        /// share both; a null tag or format hashes as an empty string.
        /// </summary>
        public int GetHashCode(IsoAnnotationField field)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(field.Tag ?? string.Empty) * 31
                   ^ StringComparer.OrdinalIgnoreCase.GetHashCode(field.Format ?? string.Empty);
        }
    }

    public class IsoAnnoFormatComparer : IEqualityComparer<IsoAnnoFormat>
    {
        /// <summary>
        /// Formats match on component and format string ignoring case, and the hash below combines
        /// the same two values.
        /// </summary>
        public bool Equals(IsoAnnoFormat x, IsoAnnoFormat y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return (string.Compare(x.Component, y.Component, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(x.Format, y.Format, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public int GetHashCode(IsoAnnoFormat f)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(f.Component ?? string.Empty) * 31
                   ^ StringComparer.OrdinalIgnoreCase.GetHashCode(f.Format ?? string.Empty);
        }
    }
}
