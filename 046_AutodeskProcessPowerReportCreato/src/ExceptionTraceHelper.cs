/*
 * Formats an exception and its chain of inner exceptions as text. ToString walks the
 * InnerException chain, writes each level's type, message and stack trace through AppendException,
 * and caches the result in m_exceptionDetail. The walk stops at a null inner exception, at an
 * exception that is its own inner exception, or at a depth limit. That limit defaults to 100 and
 * can be set with the second constructor. GetExceptionMessages is a separate static helper that
 * joins only the messages.
 */
using System;
using System.Text;

namespace Autodesk.ProcessPower.ReportCreator
{
    public class ExceptionTraceHelper
    {
        private System.Exception m_exception;
        private string m_exceptionDetail;
        private bool m_userChoosedDepth;
        private const int MaxInnerExceptionDepth = 100;
        private int m_currentMaxInnerExceptionDepth = MaxInnerExceptionDepth;

        public ExceptionTraceHelper(System.Exception exception)
        {
			m_exception = exception;
		}

        public ExceptionTraceHelper(System.Exception exception, int maxInnerExcetionDepth)
        {
            // Marks the depth as chosen by the caller, so reaching it ends the trace without the
            // "Maximum depth reached" note.
            m_userChoosedDepth = true;
            m_exception = exception;
            m_currentMaxInnerExceptionDepth = maxInnerExcetionDepth;
        }

        public string GetMainExceptionMessage()
        {
            // A null m_exception throws here, whereas ToString returns an empty string for it.
            if (String.IsNullOrEmpty(m_exception.Message))
                return "<Empty>";

            return m_exception.Message;
        }

        /// <summary>
        /// Returns a string represeting the exception and its trace.
        /// </summary>
        public override string ToString()
        {
            // The first result is cached, so the chain is not read again on later calls.
            if (m_exceptionDetail != null)
            {
                return m_exceptionDetail;
            }

            int i = 0;
            StringBuilder sb = new StringBuilder();
            System.Exception currentException = m_exception;

            while (currentException != null)
            {
                if (i > 0)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine("Inner exception:");
                }

                AppendException(currentException, sb);

                // Catches only an exception that is directly its own inner exception; longer
                // cycles are stopped by the depth limit below.
                if (ReferenceEquals(currentException, currentException.InnerException))
                {
                    sb.AppendLine();
                    sb.Append("Circular reference found. Exception trace aborted.");
                    break;
                }

                currentException = currentException.InnerException;
                ++i;

                // i counts the exceptions already written, so a limit of 2 writes the outer
                // exception and one inner exception. A limit of 0 or less still writes the first
                // one.
                if (i >= m_currentMaxInnerExceptionDepth)
                {
                    if (!m_userChoosedDepth)
                    {
                        sb.AppendLine();
                        sb.AppendLine();
                        sb.Append("Maximum depth reached. Exception trace aborted.");
                    }

                    currentException = null;
                }
            }
            m_exceptionDetail = sb.ToString();
            return m_exceptionDetail;
        }

        //
        // STATIC
        //

        /// <summary>
        /// Composes a trace from the exception <paramref name="exception"/> using up to 
        /// <paramref name="depth"/> levels of depth. Separate each message with
        /// <paramref name="separator"/>.
        /// </summary>
        public static string GetExceptionMessages(System.Exception exception, string separator, int depth)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            for (System.Exception currentException = exception;
                    (i < depth) && (currentException != null);
                    ++i, currentException = currentException.InnerException)
            {
                // Skips the separator when the text already ends with it. With "; " as the
                // separator and the messages "Failed; " and "Inner", the result is "Failed;
                // Inner". A depth of 0 gives an empty string.
                if (i > 0 && !sb.ToString().EndsWith(separator, StringComparison.Ordinal))
                    sb.Append(separator);
                sb.Append(currentException.Message);
            }
            return sb.ToString();
        }

        //------------------------------------------------------------------------------------
        /// <summary>Appends the specified exception to the string builder.</summary>
        /// 
        /// <param name="ex">The exception.</param>
        //------------------------------------------------------------------------------------
        private static void AppendException(
            System.Exception ex,
            StringBuilder sb)
        {
            // <Exception type>:  <Exception Message>
            sb.Append("Type: ");
            sb.Append(ex.GetType().ToString());
            sb.AppendLine();
            sb.Append("Message: ");

            if (String.IsNullOrEmpty(ex.Message))
            {
                sb.Append("<Empty>");
            }
            else
            {
                sb.Append(ex.Message);
            }

            sb.AppendLine();
            sb.Append("Stack trace: ");

            // An exception that was never thrown has no stack trace and gets "<Empty>" on the same
            // line. Otherwise the trace starts on a new line.
            if (String.IsNullOrEmpty(ex.StackTrace))
            {
                sb.Append("<Empty>");
                return;
            }
            sb.AppendLine();
            sb.Append(ex.StackTrace);
        }
    }
}
