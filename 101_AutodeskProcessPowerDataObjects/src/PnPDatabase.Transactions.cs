namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        private int m_transactionDepth;

        /// <summary>Starts a group of edits (groups nest); the outermost CommitTransaction writes them.</summary>
        public void StartTransaction()
        {
            m_transactionDepth++;
        }

        /// <summary>Ends the innermost group of edits; ending the outermost accepts and writes every pending edit.</summary>
        public void CommitTransaction()
        {
            if (m_transactionDepth > 0)
                m_transactionDepth--;
            if (m_transactionDepth == 0)
                AcceptChanges();
        }
    }
}
