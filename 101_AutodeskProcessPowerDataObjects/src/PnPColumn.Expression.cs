namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPColumn
    {
        private string m_expression;

        /// <summary>A computed column: its value is given by an expression over the table's other columns.</summary>
        public PnPColumn(string name, Type columnType, int size, string expression)
            : this(name, columnType, size)
        {
            m_expression = expression;
        }

        /// <summary>The expression of a computed column; empty for a plain data column.</summary>
        public string Expression
        {
            get { return m_expression ?? string.Empty; }
            set { m_expression = value; }
        }

        public bool IsExpression
        {
            get { return !string.IsNullOrEmpty(m_expression); }
        }
    }
}
