/*
 * Exception for a style problem, recording the style name alongside the message and optional inner
 * exception.
 */
using System;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDStyleException : PnIDException
    {
        #region Constructors

        public PnIDStyleException(string styleName, string message, Exception innerException)
            : base(message, innerException)
        {
            mStyleName = styleName;
        }

        public PnIDStyleException(string styleName, string message)
            : base(message)
        {
            mStyleName = styleName;
        }

        /// <summary>
        /// With only a name, the parameterless base constructor runs, so Message is the default
        /// System.Exception text.
        /// </summary>
        public PnIDStyleException(string styleName)
        {
            mStyleName = styleName;
        }

        #endregion

        #region Member variables

        /// <summary>
        /// StyleName returns this field unchanged, so a null name passed to a constructor stays
        /// null.
        /// </summary>
        private String mStyleName = null;

        #endregion

        #region Methods

        public string StyleName
        {
            get { return mStyleName; }
        }

        #endregion
    }
}
