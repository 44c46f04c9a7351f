namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// The project's vent/drain sorting and filtering for iso PCF export (030 imports its members statically).
    /// </summary>
    public static class IsoVentDrainSortingAndFilteringMgd
    {
    }
}
