namespace AcBlockIndexPipeline
{
    /// <summary>
    /// One representation of a block as the exporter's result.json describes it.
    /// </summary>
    internal class BlockRepresentationData
    {
        public string BlockName { get; set; }
        public string Code { get; set; }
        public string Handle { get; set; }
        public List<string> Tags { get; set; }
        public List<string> Params { get; set; }
        public string Svg { get; set; }
    }

    /// <summary>
    /// The representations of one drawing and the metadata folder its encoding goes to.
    /// </summary>
    internal class FileBlockRepresentationData
    {
        public string DrawingPath { get; set; }
        public string MetaDataFolder { get; set; }
        public List<BlockRepresentationData> Representations { get; set; }
    }
}
