namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// A project's or part's length unit family.
    /// </summary>
    public enum Units
    {
        Imperial,
        English = Imperial,
        Metric,
        Other,
        eUnitsUS = Imperial,
        eUnitsMetric = Metric,
        SAE = Imperial,
        Neutral = Other,
        Any = Other,
        eUnit_Imperial = Imperial,
        eUnit_Metric = Metric,
        Unknown = Other,
        None = Other,
        // Linear units as the equipment dialogs name them, each in its family.
        Millimeter = Metric,
        Millimeters = Metric,
        Mm = Metric,
        Inch = Imperial,
        FeetFractionalInches = Imperial,
        // The catalog editor's display units: face names only, with imperial or metric units; not set.
        ItemFaceNameOnly = Other,
        ItemFaceNameWithImperialUnit = Imperial,
        ModelBaseMetric = Metric,
        NotDefined = -1,
        // The project length units as PCF import (075) names them.
        eImperial = Imperial,
        eStandard = Metric,
        eUnknown = Other,
        // imperial as 074's pipe bend settings page names it
        ENGLISH = Imperial
    }
}
