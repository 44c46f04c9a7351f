namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        /// <summary>What the search box's button does next: search for the typed text, or clear the search.</summary>
        public enum SearchBoxStatus
        {
            Search,
            Clear
        }
    }
}
