using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnIDSpecUI
{
    public static partial class PnPSpecUIHelper
    {
        /// <summary>
        /// Part properties the non-graphic spec check never reports: static ones (BranchNumber), read-only ones
        /// (Length, FlangeRatingID) and ones that are not updated from the spec (UnitBoundingBox).
        /// </summary>
        public static readonly StringCollection SpecUpdateCheckNonGraphicFilter = new StringCollection
        {
            "BranchNumber", "Length", "FlangeRatingID", "UnitBoundingBox"
        };

        private const double DoubleTolerance = 1e-6;

        /// <summary>Whether two values are the same within 1e-6.</summary>
        public static bool IsDoubleEqual(double value1, double value2)
        {
            return System.Math.Abs(value1 - value2) <= DoubleTolerance;
        }
    }
}
