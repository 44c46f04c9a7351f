using System;
using System.IO;
using Xunit;

namespace AcBlockIndexPipeline.Tests
{
    // The launcher and the pipeline share one launcher instance per process, so their tests run one at a time.
    [CollectionDefinition("engine")]
    public class EngineCollection { }

    internal static class Engine
    {
        // An engine folder with the Das.Local stand-in (built beside the tests) in its "Design Automation/Bin".
        public static readonly string Folder = Create();

        static string Create()
        {
            var engine = Path.Combine(Path.GetTempPath(), "engine" + Guid.NewGuid().ToString("N"));
            var bin = Directory.CreateDirectory(Path.Combine(engine, "Design Automation", "Bin")).FullName;
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || Path.GetFileName(file).StartsWith("Das.Local.exe"))
                    File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            return engine;
        }
    }
}
