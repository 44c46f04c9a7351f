using Autodesk.ProcessPower.Iso.Config;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents an abstraction of a batch job which encapsulates a collection of <see cref="JobItem"/>s, a log file and a reference to the 
    /// <see cref="Autodesk.ProcessPower.Iso.Core.Controller"/> used by the worker process to consume the job.
    /// </summary>
    public class Job
    {
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the ISO configuration file path.
        /// </summary>
        public string ConfigFilePath { get; set; }

        /// <summary>
        /// Gets or sets the ISO configuration file overrides.
        /// </summary>
        public IsoConfigOverrides Overrides { get; set; }

        /// <summary>
        /// Gets or sets the collection of items in this job.
        /// </summary>
        public List<JobItem> Items { get; set; }

        /// <summary>
        /// Gets or sets the optional aggregate log file path for this job.
        /// </summary>
        public string LogFilePath { get; set; }

        /// <summary>
        /// Gets or sets the Iso files generation status.
        /// </summary>
        public bool Generated { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Job"/> class.
        /// </summary>
        public Job()
        {
            // Items starts as an empty list. LogFilePath stays null until set, and LogHelper then
            // falls back to the first collected log file.
            this.Items = new List<JobItem>();
        }
    }
}
