namespace AcBlockIndexPipeline
{
    /// <summary>
    /// What one indexing run works on and how, as IndexPipeline reads it.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Text file with one library entry per line: a drawing file or a folder of drawings.
        /// </summary>
        public string LibraryList { get; set; }

        /// <summary>
        /// Folder the engine is installed in; the server is started from its "Design Automation\Bin" folder.
        /// </summary>
        public string EngineFolder { get; set; }

        /// <summary>
        /// Folder the servers' reports are copied to; empty turns copying off.
        /// </summary>
        public string ReportFolder { get; set; }

        /// <summary>
        /// Local mode keeps every drawing's metadata under IndexRoot/Version; otherwise it is stored
        /// next to the drawing, in .blocksMetadata/Version.
        /// </summary>
        public bool Local { get; set; }

        public string IndexRoot { get; set; }

        /// <summary>
        /// Name of the metadata folder level, so metadata of different versions stays apart.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The list names only some drawings, so the metadata of the others is kept.
        /// </summary>
        public bool Partial { get; set; }

        /// <summary>
        /// Reindexes every drawing, valid metadata or not.
        /// </summary>
        public bool SkipCheck { get; set; }

        public bool Verbose { get; set; }
    }
}
