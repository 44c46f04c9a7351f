using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.AcPp3dObjectsUtils
{
    /// <summary>The current project's units: lengths (CurrentLinearUnit) and nominal sizes (CurrentNDUnit); millimetres until the project sets them.</summary>
    public static class ProjectUnits
    {
        public static Units CurrentLinearUnit { get; set; } = Units.Millimeter;
        public static Units CurrentNDUnit { get; set; } = Units.Millimeter;
    }

    public static partial class CenterOfGravityUtils
    {
        /// <summary>The weight unit the project's weights are in.</summary>
        public static string CurrentWeightUnit { get; set; } = "kg";
    }
}
