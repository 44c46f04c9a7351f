using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using System.IO;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// This class handles writing out all the IsoModels in the given source model's sequence
    /// to Xml files.  It does so by calling Serialize on the serialize util with the model.
    /// </summary>
    public class XmlWriter : ControlledService, IFileWriter<IsoModel>
    {
        private List<string> _generatedFiles;
        /// <summary>
        /// OutputPath Property.
        /// Sets the path to put the output files.  Note, this will overwrite files with the same name.
        /// </summary>
        public string OutputPath { get; set; }
        public IEnumerable<string> GeneratedFiles
        {
            get { return _generatedFiles; }
        }

        /// <summary>
        /// Determines how piping connectors are serialized.
        /// Default is RelationType.Two
        /// </summary>
        public RelationType RelationType { get; set; }
        public ISource<IsoModel> Source { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="controller">controller</param>
        public XmlWriter(Controller controller) 
            : base(controller)
        {
            _generatedFiles = new List<string>();
            RelationType = RelationType.Two;
        }
        public void Write()
        {
            base.VerifyInitialized();

            if (Source == null)
                throw new SourceNullException();

            if (string.IsNullOrEmpty(OutputPath))
                throw new OutputNotSpecifiedException();

            // Clearing here means GeneratedFiles lists only the files from the latest Write call,
            // not every file written since construction.
            _generatedFiles.Clear();

            if (!Directory.Exists(OutputPath))
                Directory.CreateDirectory(OutputPath);

            // The source is read until EndOfStream, so a source already at its end writes no files
            // and leaves GeneratedFiles empty.
            while (!Source.EndOfStream)
            {
                var isoModel = this.Source.Read();
                // The relation type is copied onto each model's graph before serializing, so every
                // file follows the writer's current setting.
                isoModel.ComponentGraph.RelationsToSerialize = this.RelationType;
                // The extension is added before invalid characters are removed, so the cleaned
                // name still ends in ".xml". Two models whose names clean to the same text share
                // one path, and the later one overwrites the earlier.
                var processedName = Util.RemoveInvalidFileNameChars(isoModel.FileName + ".xml");
                string path = Path.Combine(OutputPath, processedName);
                Util.Serialize(path, isoModel, false);
                _generatedFiles.Add(path);
            }
        }
    }
}
