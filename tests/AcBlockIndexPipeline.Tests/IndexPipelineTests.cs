using System;
using System.IO;
using System.Linq;
using AcDasLocalLauncherLib;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AcBlockIndexPipeline.Tests
{
    [Collection("engine")]
    public class IndexPipelineTests : IDisposable
    {
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "library" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Exporter and encoder get different preferred ports. With EncodeBatchSize at 1, each
        /// drawing is encoded on its own, and the first test's report count of 4 depends on that.
        /// </summary>
        static IndexPipelineConfiguration Configuration(IndexPipelineConfiguration.BlockIndexMode mode) => new IndexPipelineConfiguration
        {
            Mode = mode,
            EncodeBatchSize = 1,
            DasLocal =
            {
                Exporter = new DasLocalConfiguration { PreferredPort = 47410, IdleTimeout = TimeSpan.FromSeconds(2) },
                Encoder = new DasLocalConfiguration { PreferredPort = 47510, IdleTimeout = TimeSpan.FromSeconds(2) }
            }
        };

        public void Dispose() => Directory.Delete(root, true);

        string Drawing(string name, string content)
        {
            var path = Path.Combine(root, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The list file holds one path per line, either a folder or a single drawing. Version "v1"
        /// names the metadata subfolder, local moves the metadata from beside the drawings to
        /// IndexRoot, and partial is the flag the last test turns on.
        /// </summary>
        void Run(IndexPipelineConfiguration.BlockIndexMode mode, bool local = false, bool partial = false, params string[] libraries)
        {
            var list = Path.Combine(root, "libraries.txt");
            File.WriteAllLines(list, libraries);
            var options = new Options { LibraryList = list, EngineFolder = Engine.Folder, Version = "v1", ReportFolder = Path.Combine(root, "reports"), Local = local, IndexRoot = Path.Combine(root, "index"), Partial = partial };
            new IndexPipeline(options, Configuration(mode)).Run();
        }

        [Fact]
        public void RunExportsAndEncodesEveryDrawingOfTheLibraries()
        {
            Drawing("P-101.dwg", "pump");
            Drawing("sheet.dwf", "not a drawing");
            Directory.CreateDirectory(Path.Combine(root, "templates"));
            var template = Drawing(Path.Combine("templates", "T-1.dwt"), "template");

            // The folder, the template file and a path to no file are listed. Only P-101.dwg and
            // T-1.dwt end up indexed, so the .dwf and the missing path add nothing.
            Run(IndexPipelineConfiguration.BlockIndexMode.BatchedDrawing, libraries: new[] { root, template, Path.Combine(root, "missing.dwg") });

            // Without Local, each drawing's metadata sits in .blocksMetadata/v1 beside it, in a
            // subfolder named after the drawing.
            var folders = new[] { Path.Combine(root, ".blocksMetadata", "v1"), Path.Combine(root, "templates", ".blocksMetadata", "v1") }.SelectMany(Directory.GetDirectories).ToList();
            Assert.Equal(new[] { "P-101.dwg", "T-1.dwt" }, folders.Select(Path.GetFileName));
            foreach (var folder in folders)
            {
                Assert.True(File.Exists(Path.Combine(folder, "encode.cbor")));
                Assert.NotNull(JObject.Parse(File.ReadAllText(Path.Combine(folder, "result.json")))["Header"]["Checksum"]);
            }
            // One export per drawing; with a batch size of 1 each drawing is also encoded on its own.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(root, "reports")).Length);
        }

        [Fact]
        public void ASecondRunReindexesOnlyChangedDrawingsAndDropsTheMetadataOfRemovedOnes()
        {
            var pump = Drawing("P-101.dwg", "pump");
            var valve = Drawing("V-201.dwg", "valve");
            // With Local, the folders sit under IndexRoot/v1, and their names don't show which
            // drawing they hold, so the pump's folder is found by the content of its encoding.
            Run(IndexPipelineConfiguration.BlockIndexMode.PerDrawing, local: true, libraries: root);
            var folders = Directory.GetDirectories(Path.Combine(root, "index", "v1"));
            Assert.Equal(2, folders.Length);
            var pumpEncoding = folders.Select(f => Path.Combine(f, "encode.cbor")).Single(f => File.ReadAllText(f).Contains("P-101"));
            // A later run that re-encodes the pump changes this write time.
            var encodedAt = File.GetLastWriteTimeUtc(pumpEncoding);

            File.Delete(valve);
            // The valve is gone, so its folder must go; the pump is unchanged, so its encoding
            // must keep the same write time.
            Run(IndexPipelineConfiguration.BlockIndexMode.PerDrawing, local: true, libraries: root);

            Assert.Equal(new[] { Path.GetDirectoryName(pumpEncoding) }, Directory.GetDirectories(Path.Combine(root, "index", "v1")));
            Assert.Equal(encodedAt, File.GetLastWriteTimeUtc(pumpEncoding));

            File.WriteAllText(pump, "pump, changed");
            // The pump's content has changed, so this run must encode it again.
            Run(IndexPipelineConfiguration.BlockIndexMode.PerDrawing, local: true, libraries: root);
            Assert.NotEqual(encodedAt, File.GetLastWriteTimeUtc(pumpEncoding));
        }

        [Fact]
        public void APartialRunKeepsTheMetadataOfDrawingsItDoesNotName()
        {
            var pump = Drawing("P-101.dwg", "pump");
            var valve = Drawing("V-201.dwg", "valve");
            Run(IndexPipelineConfiguration.BlockIndexMode.PerDrawing, libraries: root);

            // The valve still exists but is not in this list; the partial run must leave its
            // metadata in place.
            Run(IndexPipelineConfiguration.BlockIndexMode.PerDrawing, partial: true, libraries: pump);

            Assert.True(File.Exists(Path.Combine(root, ".blocksMetadata", "v1", "V-201.dwg", "encode.cbor")));
        }
    }
}
