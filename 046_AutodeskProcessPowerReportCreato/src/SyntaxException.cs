using System;

namespace Autodesk.ProcessPower.ReportCreator {
    /// <summary>
    /// Thrown when a path with variables (see PathVariables) is not well formed.
    /// </summary>
    [Serializable]
    public class SyntaxException : ReportCreatorException {
        public SyntaxException(string message) : base(message) {
        }
    }
}
