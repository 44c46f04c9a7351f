using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents a discrete unit of work.
    /// </summary>
    public class JobItem
    {
        /// <summary>
        /// Gets or sets the input file path.
        /// </summary>
        public string InputFilePath { get; set; }

        /// <summary>
        /// Gets or sets the output folder path.
        /// </summary>
        public string OutputFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the product language code.
        /// </summary>
        public string LanguageCode { get; set; }

        /// <summary>
        /// Gets or sets the client product Registry root key path.
        /// </summary>
        public string ProductRegroot { get; set; }

        /// <summary>
        /// Gets or sets whether this job item encountered errors.
        /// </summary>
        public bool ErrorsEncountered { get; set; }

        /// <summary>
        /// Gets or sets whether this job item is canceled.
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Gets or sets the generated output file paths.
        /// </summary>
        public List<string> GeneratedFiles { get; set; }

        /// <summary>
        /// Gets or sets an optional client assigned unique id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobItem"/> class.
        /// </summary>
        public JobItem()
        {
            // GeneratedFiles starts empty so results can be added without a null check;
            // LanguageCode and ProductRegroot stay null unless set.
            this.GeneratedFiles = new List<string>();
        }
    }
}
