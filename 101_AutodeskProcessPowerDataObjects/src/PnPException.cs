namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A data objects failure with its completion code; the cause, when there is one, is the inner
    /// exception.
    /// </summary>
    public class PnPException : Exception
    {
        public const string PARAM_TABLENAME = "TableName";
        public const string PARAM_COLUMNNAME = "ColumnName";

        private PnPCompletionStatus m_errorCode;
        private Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        public PnPException(PnPCompletionStatus errorCode)
            : this(errorCode, errorCode.ToString(), null)
        {
        }

        public PnPException(PnPCompletionStatus errorCode, string message)
            : this(errorCode, message, null)
        {
        }

        public PnPException(PnPCompletionStatus errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// The failure names what it is about (a table, a column) under a parameter name.
        /// </summary>
        public PnPException(PnPCompletionStatus errorCode, string message, string parameterName, string parameterValue)
            : this(errorCode, message, null)
        {
            m_parameters[parameterName] = parameterValue;
        }

        public Dictionary<string, string> Parameters
        {
            get { return m_parameters; }
        }

        public PnPCompletionStatus ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
