namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class Part
    {
        /// <summary>Ends the edit BeginEdit started, putting back the values it had.</summary>
        public void CancelEdit()
        {
            m_row.CancelEdit();
        }
    }
}
