/*
 * Reads the two-pipeline sample PCF through PCFReader into IsoModels, writes them back with
 * PnPIsoPCFWriter, and re-reads the output with PCFInReader to compare components, spec names and
 * material codes. Other tests check how the writer numbers an output file when overwriting is off,
 * the reader's connections around the tee, the reducer's two diameters, PCFInReader's results for
 * files lacking units or ISOGEN-FILES lines, and its millimetre-to-inch scaling under two
 * cultures. Each test works in its own temporary folder, made by the constructor and deleted by
 * Dispose. ReadIsoModels attaches the reader to the controller and calls Init, so the writer tests
 * call it before building their writers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.PCFWriter;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PartsRepository;
using Xunit;

namespace IsoPCF.Tests
{
    public class PCFRoundTripTests : IDisposable
    {
        /// <summary>
        /// Resolved against the test binaries' folder, so TwoLines.pcf has to sit beside the test
        /// assembly.
        /// </summary>
        private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TwoLines.pcf");
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own Guid-named folder and its
        /// outputs never meet another test's.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoPCFTests_" + Guid.NewGuid().ToString("N"));

        public PCFRoundTripTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Models come back one per Read call until EndOfStream, so the list is in file order; the
        /// sample gives L-100 first, then L-200.
        /// </summary>
        private static List<IsoModel> ReadIsoModels(Controller controller, string path)
        {
            var reader = new PCFReader(controller) { FilePath = path };
            controller.Input = reader;
            controller.Init();
            var models = new List<IsoModel>();
            while (!reader.EndOfStream)
                models.Add(reader.Read());
            return models;
        }

        /// <summary>
        /// Each component becomes one string of its class name and both ends' point and diameter,
        /// and the strings are sorted, so two sets compare equal whatever order the reader or
        /// writer produced them in.
        /// </summary>
        private static string[] Signature(IEnumerable<Component> components)
        {
            return components.Select(c => $"{c.ClassName} {c.Start.Point} {c.Start.Diameter} {c.End.Point} {c.End.Diameter}").OrderBy(s => s).ToArray();
        }

        [Fact]
        public void WrittenPCF_ReadsBackToTheSameComponents()
        {
            var controller = new Controller { WorkingDirectory = m_folder };
            List<IsoModel> models = ReadIsoModels(controller, Sample);
            Assert.Equal(new[] { "L-100", "L-200" }, models.Select(m => m.FileName));

            // Each pipeline is one drawing here.
            var source = new QueueSource<IsoModel>(controller);
            foreach (IsoModel model in models)
            {
                model.IsSplitModel = true;
                source.Enqueue(model);
            }
            // The writer drains the queue and records each file it writes in GeneratedFiles; one
            // file per pipeline gives the count of two.
            var writer = new PnPIsoPCFWriter(controller) { OutputPath = m_folder, Source = source };
            writer.Write();
            Assert.Equal(2, writer.GeneratedFiles.Count());

            foreach (IsoModel model in models)
            {
                // The writer is expected to name each file after the model's FileName.
                string written = Path.Combine(m_folder, model.FileName + ".pcf");
                // Read as metric, so the sample's millimetre coordinates come back unscaled and
                // match the originals.
                var reader = new PCFInReader(Units.Metric);
                Assert.Equal(ReadPCFFileResult.OK, reader.Read(written));
                Assert.Equal(new[] { "CS150" }, reader.SpecNames);

                PCFModel back = Assert.Single(reader.ParsedModels);
                Assert.Equal(model.FileName, back.LineNumber);
                Assert.Equal(Signature(model.Components.Select(c => c.Model)), Signature(back.Components.Select(c => c.Model)));
                // Only the codes the line uses are written to its materials.
                Assert.Equal(model.Materials.Keys.OrderBy(k => k), back.Materials.Keys.OrderBy(k => k));
            }
        }

        [Fact]
        public void WithoutOverwrite_ThePCFTakesAnUnusedNumber_WhenAnEarlierCopyWasDeleted()
        {
            var controller = new Controller { WorkingDirectory = m_folder };
            IsoModel model = ReadIsoModels(controller, Sample)[0];
            model.IsSplitModel = true;
            // With Overwrite off, an existing name is not reused. L-100.pcf and "L-100 (2).pcf"
            // exist and "(1)" is free, yet "(3)" is expected, so numbering continues past the
            // highest existing number instead of filling the gap.
            controller.Config.Settings.Output.Overwrite = false;
            // "L-100 (1).pcf" was deleted, "L-100 (2).pcf" is kept.
            File.WriteAllText(Path.Combine(m_folder, "L-100.pcf"), "first");
            File.WriteAllText(Path.Combine(m_folder, "L-100 (2).pcf"), "second");
            var source = new QueueSource<IsoModel>(controller);
            source.Enqueue(model);
            var writer = new PnPIsoPCFWriter(controller) { OutputPath = m_folder, Source = source };
            writer.Write();

            Assert.Equal(Path.Combine(m_folder, "L-100 (3).pcf"), Assert.Single(writer.GeneratedFiles));
            // The kept copy still holds its text, so the writer did not write over it.
            Assert.Equal("second", File.ReadAllText(Path.Combine(m_folder, "L-100 (2).pcf")));
        }

        [Fact]
        public void Reader_RelatesComponentsMeetingAtAPoint_AndTheBranchAtTheTee()
        {
            // No working directory is set because nothing is written here.
            List<IsoModel> models = ReadIsoModels(new Controller(), Sample);
            IsoModel line = models[0];
            IsoComponent tee = line.Components.Single(c => c.Model.ClassName == "TEE");

            // The tee's links are named by its own points; each of S1, S2 and S3 must lead to a
            // Pipe, and the mechanical relations number three as well.
            Connection<IsoComponent>[] connections = line.FindConnections(tee).ToArray();
            Assert.Equal(new[] { "S1", "S2", "S3" }, connections.Select(c => c.SourcePointName).OrderBy(n => n));
            Assert.All(connections, c => Assert.IsType<Pipe>(c.Target.Model));
            Assert.Equal(3, line.FindRelated(RelationType.Mechanical, tee).Count());

            IsoComponent reducer = models[1].Components.Single(c => c.Model.ClassName == "REDUCER-CONCENTRIC");
            // The reducer keeps distinct end bores, 80 at its start and 50 at its end.
            Assert.Equal(80, reducer.Model.Start.Diameter);
            Assert.Equal(50, reducer.Model.End.Diameter);
            // ParseUnits reads the units header straight from the text, without a controller.
            Assert.True(PCFReader.ParseUnits(new StringReader(File.ReadAllText(Sample))).Coordinates.IsMetric);
        }

        [Fact]
        public void PCFInReader_RefusesFilesWithoutUnitsOrIsogenFiles()
        {
            string text = File.ReadAllText(Sample);
            string noUnits = Path.Combine(m_folder, "nounits.pcf");
            // The sample is split on CRLF and rejoined with CRLF, so it must have Windows line
            // endings; every line starting with UNITS- is dropped.
            File.WriteAllText(noUnits, string.Join("\r\n", text.Split(new[] { "\r\n" }, StringSplitOptions.None).Where(l => !l.StartsWith("UNITS-"))));
            string noIsogen = Path.Combine(m_folder, "noisogen.pcf");
            // Like the split above, this removal requires the exact line "ISOGEN-FILES ISOGEN.FLS"
            // ending in CRLF.
            File.WriteAllText(noIsogen, text.Replace("ISOGEN-FILES ISOGEN.FLS\r\n", ""));
            string empty = Path.Combine(m_folder, "empty.pcf");
            File.WriteAllText(empty, "");

            // A file missing either header line is Invalid, while a zero-length file gets the
            // separate Empty result.
            Assert.Equal(ReadPCFFileResult.Invalid, new PCFInReader(Units.Metric).Read(noUnits));
            Assert.Equal(ReadPCFFileResult.Invalid, new PCFInReader(Units.Metric).Read(noIsogen));
            Assert.Equal(ReadPCFFileResult.Empty, new PCFInReader(Units.Metric).Read(empty));
        }

        [Fact]
        public void PCFInReader_ScalesMillimetresToAnImperialProject()
        {
            // In an imperial project millimetres are divided by 25.4; a pipe starting at X = 100
            // mm reads back as about 3.937 in, compared to six decimals.
            var reader = new PCFInReader(Units.Imperial);
            Assert.Equal(ReadPCFFileResult.OK, reader.Read(Sample));

            Component pipe = reader.ParsedModels.SelectMany(m => m.Components).Select(c => c.Model).First(c => c is Pipe);
            Assert.Equal(100 / 25.4, pipe.Start.Point.X, 6);
        }

        [Fact]
        public void PCFInReader_ScalesPointsUnderACommaDecimalCulture()
        {
            // The thread's culture is saved and restored in finally, so de-DE, whose decimal
            // separator is a comma, does not leak into later tests on this thread. The same 100 /
            // 25.4 result shows that parsing and scaling do not depend on the culture.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var reader = new PCFInReader(Units.Imperial);
                Assert.Equal(ReadPCFFileResult.OK, reader.Read(Sample));

                Component pipe = reader.ParsedModels.SelectMany(m => m.Components).Select(c => c.Model).First(c => c is Pipe);
                Assert.Equal(100 / 25.4, pipe.Start.Point.X, 6);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AContinuationLabelOfOneWord_DoesNotStopThePCFExport()
        {
            var controller = new Controller { WorkingDirectory = m_folder };
            var source = new QueueSource<IsoModel>(controller);
            foreach (IsoModel model in ReadIsoModels(controller, Sample))
            {
                // Both drawings meet at a split point labelled with a single word.
                var end = new IsoComponent(new EndConnection { SplitMark = true, CenterPoint = new Point3d(5000, 0, 0) });
                // A split-marked end connection at (5000, 0, 0) is tied to a one-word text label;
                // export must still finish and write END-CONNECTION-PIPELINE into L-100.pcf.
                model.Relate(RelationType.Connected, end, new IsoComponent(new AnnotationText("L-200")));
                model.IsSplitModel = true;
                source.Enqueue(model);
            }
            var writer = new PnPIsoPCFWriter(controller) { OutputPath = m_folder, Source = source };
            writer.Write();

            Assert.Contains("END-CONNECTION-PIPELINE", File.ReadAllText(Path.Combine(m_folder, "L-100.pcf")));
        }
    }
}
