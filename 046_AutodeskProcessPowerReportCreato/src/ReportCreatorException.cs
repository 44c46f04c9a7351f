/*
 * Defines a serializable exception for report creator failures, whose constructors pass the
 * message and inner exception to System.Exception.
 */
using System;

namespace Autodesk.ProcessPower.ReportCreator {
    [Serializable]
    public class ReportCreatorException : System.Exception {
        public ReportCreatorException() {
        }

        public ReportCreatorException(string message) : base(message) {
        }

        public ReportCreatorException(string message, System.Exception inner) : base(message, inner) {
        }
    }
}
