namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class CreateProjectWizard
    {
        /// <summary>The kind of name checked for characters SQL Server does not take.</summary>
        public enum FieldType : int { eUserName = 0, ePwd = 1, eDatabase = 2 }
    }
}
