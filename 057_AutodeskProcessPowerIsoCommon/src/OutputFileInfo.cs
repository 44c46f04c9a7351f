using System;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents the information for an output ISO file.
    /// </summary>
    public class OutputFileInfo
    {
        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the unquie identity.
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Guid stays null when the DWG writer reported fewer GUIDs than files.
        /// </summary>
        public OutputFileInfo()
        {
        }
    }
}
