/*
 * Gathers the split iso models from the source and writes one PCF file per model in parallel,
 * recording each written path. Write reads the whole source first, because each file's split-pipe
 * and continuation sections receive the full list of split models. Each parallel task opens its
 * own PCFWriter and emits the sections in a fixed order. It then adds the path to a concurrent bag
 * exposed by GeneratedFiles. GetFileName picks the output name and adds a numbered suffix when
 * overwriting is disabled.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.PCFWriter;

public class PnPIsoPCFWriter : IFileWriter<IsoModel>
{
    private readonly Controller m_controller;
    private readonly ILogger    m_logger;

    /// <summary>
    /// A concurrent bag because Parallel.ForEach adds paths from several threads; the order of the
    /// paths is not deterministic.
    /// </summary>
    private ConcurrentBag<string> m_generatedFiles;

    public PnPIsoPCFWriter(Controller controller)
    {
        m_controller    = controller;
        m_generatedFiles = [];

        m_logger = m_controller.Log.GetLogger(typeof(PnPIsoPCFWriter));
    }

    public ISource<IsoModel> Source { get; set; }

    public bool IsInitialized => true;

    public string OutputPath { get; set; }

    public IEnumerable<string> GeneratedFiles => m_generatedFiles;

    public void Init() { }

    public void Terminate() { }

    public void Write()
    {
        // When per-drawing PCF output is disabled, the source is left unread and no files are
        // produced.
        if (!m_controller.Config.Settings.Output.EnablePCFPerDrawing)
            return;

        List<IsoModel> models = [];

        // Models that are not split are read and discarded.
        while (!Source.EndOfStream)
        {
            IsoModel model = Source.Read();

            // Write only splitted models
            if (model.IsSplitModel)
                models.Add(model);
        }

        Parallel.ForEach(models, model =>
        {
            string fileName = GetFileName(model.FileName);

            using (PCFWriter pcf = new(fileName))
            {
                pcf.GlobalAttributesToPCF(model);
                pcf.PipelineReferenceAttributesToPCF(model);
                pcf.EndpointToPCF(model);
                // Computed once per file and shared by the continuation and component sections.
                var splittedPipeComponents = pcf.GetSplittedPipe(model, models);
                pcf.ContinuationToPCF(model, models, splittedPipeComponents);
                pcf.WriteComponents(model, splittedPipeComponents);
                pcf.MaterialToPCF(model);
            }

            // Recorded only after the using block has disposed the writer.
            m_generatedFiles.Add(fileName);
        });
    }

    private string GetFileName(string name)
    {
        var fileName = Path.Combine(OutputPath, $"{name}.pcf");
        if (!m_controller.Config.Settings.Output.Overwrite && File.Exists(fileName))
        {
            // Counts existing numbered copies and takes the next unused number: with "A (1).pcf" and "A
            // (2).pcf" present, the new name is "A (3).pcf".
            var cnt = Directory.GetFiles(OutputPath, $"{name} (*).pcf").Count();
            // Keeps incrementing past any numbered name that is already taken, such as one left by
            // a gap in the numbering.
            do
                fileName = Path.Combine(OutputPath, $"{name} ({++cnt}).pcf");
            while (File.Exists(fileName));
        }

        return fileName;
    }
}
