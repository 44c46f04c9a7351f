namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A data objects failure with its completion code; the cause, when there is one, is the inner
    /// exception.
    /// </summary>
    public class PnPException : Exception
    {
        private PnPCompletionStatus m_errorCode;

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

        public PnPCompletionStatus ErrorCode
        {
            get { return m_errorCode; }
        }
    }
}
