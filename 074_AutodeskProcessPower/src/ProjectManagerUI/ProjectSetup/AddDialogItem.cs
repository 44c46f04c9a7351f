using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Class for add dialog item.
    /// </summary>
    public class AddDialogItem
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        /// <value>
        /// The name of the filter.
        /// </value>
        public string FilterName { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        public List<string> Fields { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AddDialogItem"/> is existing.
        /// </summary>
        /// <value><c>true</c> if existing; otherwise, <c>false</c>.</value>
        public bool Existing { get; set; }
    }
}
