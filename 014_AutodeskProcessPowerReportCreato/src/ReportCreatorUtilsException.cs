using System;


namespace Autodesk.ProcessPower.ReportCreatorUtils
{
#if false // An older copy of ErrorCode; the one built is in ReportCreatorOperations.cs (the members the code uses).
    /// <summary>
    /// Class describing error codes
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>The specified exception.</summary>
        ReportCreatorUtilsException,
        /// <summary>Invalid XML file.</summary>
        InvalidXmlFile,
        /// <summary>Invalid XML node.</summary>
        XmlNodeNotFound,
        /// <summary>Invalid XML att.</summary>
        XmlAttributeNotFound,
        /// <summary>Only invaild XML file vaue.</summary>
        NoValidXmlNodeFound,
        /// <summary>Invalid XPath.</summary>
        InvalidXPathExpression,
        /// <summary>Database not opened.</summary>
        NotAValidDatabase,
        /// <summary>Invalid table.</summary>
        InvalidDataTable,
        /// <summary>The Database does not contain required table.</summary>
        RequiredTableNotFound,
        /// <summary>The Database does not contain required column for a table.</summary>
        RequiredColumnNotFound,
        /// <summary>A class does not have required property definition.</summary>
        RequiredClassPropertyNotFound,
        /// <summary>Invalid file type.</summary>
        InvalidFileType
    }
#endif

    /// <summary>
    /// Report Creator Utils Exception class
    /// </summary>
    [Serializable]
    public class ReportCreatorUtilsException : Exception
    {
        /// <summary>
        /// This defaults to ErrorCode.AcadException, the first enum value, when a constructor
        /// without a code is used.
        /// </summary>
        private ErrorCode m_errorCode;

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException
        /// </summary>
        public ReportCreatorUtilsException()
        {
        }

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException with a given message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ReportCreatorUtilsException(string message) : base(message) { }

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException with a given message.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="ex">Inner exception</param>
        public ReportCreatorUtilsException(string message, Exception ex) : base(message, ex) { }

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException with a <see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/>.
        /// </summary>
        /// <param name="errorCode"><see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/> code</param>
        public ReportCreatorUtilsException(ErrorCode errorCode)
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException with a <see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/>
        /// and message.
        /// </summary>
        /// <param name="errorCode"><see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/> code</param>
        /// <param name="message">Exception message</param>
        public ReportCreatorUtilsException(ErrorCode errorCode, string message) : base(message) 
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Create an instance of the ReportCreatorUtilsException with a <see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/>
        /// and message.
        /// </summary>
        /// <param name="errorCode"><see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/> code</param>
        /// <param name="message">Exception message</param>
        /// <param name="inner">Inner exception</param>
        public ReportCreatorUtilsException(ErrorCode errorCode, string message, System.Exception inner) : base(message, inner) 
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Get the <see cref="Autodesk.ProcessPower.ReportCreatorUtils.ErrorCode"/> code for this error.
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return m_errorCode; }
        }
    }

    /// <summary>
    /// Exception class used to show message boxes. The message boxes from this exception 
    /// will not ask users about reporting error.
    /// </summary>
    [Serializable]
    public class ReportCreatorUtilsMessageOnlyException : ReportCreatorUtilsException
    {
        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Message to be displayed in message box.</param>
        public ReportCreatorUtilsMessageOnlyException(string message) : base(message)
        {
        }
    }
}
