using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The results of a query, read one row at a time (Next, then CurrentRow).</summary>
    public class PnPQueryResults : System.IDisposable
    {
        private readonly PnPQueryRelation m_relation;
        private readonly DataView m_view;
        private int m_position = -1;

        internal PnPQueryResults(PnPQuery query, PnPQueryRelation relation, DataView view)
        {
            m_relation = relation;
            m_view = view;
        }

        /// <summary>Ends reading: no result is current any more.</summary>
        public void Close() => m_position = m_view.Count;

        public void Dispose() => Close();

        /// <summary>Moves to the next result; false after the last.</summary>
        public bool Next()
        {
            if (m_position < m_view.Count)
                m_position++;
            return m_position < m_view.Count;
        }

        /// <summary>
        /// The current result as a row: its values are the result columns, its id and class those of
        /// the row of the first (leftmost) table.
        /// </summary>
        public PnPRow CurrentRow
        {
            get
            {
                if (m_position < 0 || m_position >= m_view.Count)
                    return null;
                DataRow dataRow = m_view[m_position].Row;
                PnPRow principal = m_relation.Tuples[(int)dataRow[PnPQueryResultTable.TupleColumn]][0];
                return new PnPQueryResultRow(principal, dataRow);
            }
        }
    }
}
