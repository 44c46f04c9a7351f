namespace Autodesk.ProcessPower.PnPDataManager
{
    using System;

    /// <summary>
    ///  The class defines an exception for the Data Manager assembly
    /// </summary>
    /// <remarks>Any exception thrown by the Data Manager must be an instance of this class</remarks>
    public class PnPDMException : Exception
    {
        /// <summary>
        /// Every constructor sets this. Those without a code use PnPDMStatus.Failed.
        /// </summary>
        private PnPDMStatus m_errorCode;

        #region Constructors
        /// <summary>
        /// Returns the exception error code.
        /// </summary>
        public PnPDMStatus ErrorCode
        { 
            get
            {
                return m_errorCode;
            } 
        }

        /// <summary>
        /// No message is passed, so Message is the base Exception default.
        /// </summary>
        public PnPDMException(PnPDMStatus errorCode)
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Protected constructors that pair a code with a message are usable only from derived
        /// classes.
        /// </summary>
        protected PnPDMException(PnPDMStatus errorCode, string msg) : base(msg)
        {
            m_errorCode = errorCode;
        }

        protected PnPDMException(PnPDMStatus errorCode, string msg, Exception ex) : base(msg, ex)
        {
            m_errorCode = errorCode;
        }
        #endregion



        /// <summary>
        /// Construct a new instance of this class with a status of PnPDMStatus.Failed.
        /// </summary>
        public PnPDMException()
        {
            m_errorCode = PnPDMStatus.Failed; 
        }

        /// <summary>
        /// Construct a new instance of this class with a status of PnPDMStatus.Failed.
        /// <param name="msg">The exception message.</param>
        /// </summary>
        public PnPDMException(string msg) : base(msg)
        {
            m_errorCode = PnPDMStatus.Failed; 
        }


        /// <summary>
        /// Construct a new instance of this class with a status of PnPDMStatus.Failed.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        /// <param name="ex">a refeption to the inner exceptions.</param>
        public PnPDMException(string msg, Exception ex) : base(msg, ex)
        {
            m_errorCode = PnPDMStatus.Failed; 
        }

        /// <summary>
        /// If the given paramter is not equal to PnPDMstatus.OK then the method will
        /// throw an instance of PnPDMException containing the error code.
        /// </summary>
        /// <param name="errorCode">The PnPDMStatus to check.</param>
        public static void ThrowException(PnPDMStatus errorCode)
        {
            // OK returns silently. Any other status throws with that status as the error code.
            if (errorCode != PnPDMStatus.OK)
                throw new PnPDMException(errorCode);
        }



    }
}
