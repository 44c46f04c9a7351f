using System;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// An annotation layout reached the severity the search already has a better layout for: placing
    /// more is of no use.
    /// </summary>
    public class LayoutTooBadException : Exception
    {
        public LayoutTooBadException(int severity)
            : base(string.Format("Annotation layout severity {0} is no better than the best found", severity))
        {
            Severity = severity;
        }

        public int Severity { get; private set; }
    }
}
