namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>Names of the standard 3D class hierarchy's classes the setup dialogs look for in the class tree.</summary>
    public static class StandardItemClasses
    {
        public const string EngineeringItems = "EngineeringItems";
        public const string PipeRunComponent = "PipeRunComponent";
    }
}
