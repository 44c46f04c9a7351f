namespace Autodesk.ProcessPower.ProjectManager
{
    public partial class PnPCIPWayPoint
    {
        /// <summary>Category of the project setup dialog's way points (selection lists imported or exported).</summary>
        public const string s_ProjectSetup = "ProjectSetup";
    }
}
