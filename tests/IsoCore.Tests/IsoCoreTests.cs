/*
 * Tests the isometric controller's setup and logging, the component relation model and unit
 * formatting. The first test writes a default configuration file, edits two attributes in its text
 * and points the controller's working directory at the temp folder. It then checks that Init reads
 * the file and applies the job overrides on top. The relation tests show that flags between one
 * pair of components combine into a single relation and are removed flag by flag. The units test
 * formats one length under several unit formats and precisions.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Util = Autodesk.ProcessPower.Iso.Util;
using Xunit;

namespace IsoCore.Tests
{
    public class IsoCoreTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, created in the constructor and removed with its
        /// contents in Dispose.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoCoreTests_" + Guid.NewGuid().ToString("N"));

        public IsoCoreTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void Init_ReadsTheConfigFileFromTheWorkingDirectory_WithTheJobsOverridesOverIt()
        {
            // The file a user edits: defaults written as PlantIsoWriteConfig writes them, two values changed.
            string path = Path.Combine(m_folder, "IsoConfigMetric.xml");
            using (FileStream stream = File.Create(path))
                Util.Serialize(stream, new IsoConfigDefinition());
            // The text replacement flips the default Overwrite and SpoolSplit values, so the
            // asserts prove the values came from the file rather than from defaults.
            File.WriteAllText(path, File.ReadAllText(path)
                .Replace("Overwrite=\"true\"", "Overwrite=\"false\"")
                .Replace("SpoolSplit=\"false\"", "SpoolSplit=\"true\""));

            var controller = new Controller { WorkingDirectory = m_folder };
            // The name is relative, and the test expects it to be found under the working
            // directory set above.
            controller.Config.ConfigFilePath = "IsoConfigMetric.xml";
            // Only the log file is overridden; every other setting comes from the file.
            controller.Config.Overrides = new IsoConfigOverrides { Files = new IsoFileConfig { LogFile = "job.log" } };
            controller.Init();

            Assert.True(controller.IsInitialized);
            Assert.False(controller.Config.Settings.Output.Overwrite);
            Assert.True(controller.Config.Settings.Split.Auto.SpoolSplit);
            // EnablePCFPerDrawing was not edited, so it keeps the value written from the defaults.
            Assert.True(controller.Config.Settings.Output.EnablePCFPerDrawing);
            Assert.Equal("job.log", controller.Config.Settings.Files.LogFile);

            // An error logged marks the run and lands in the log file under the working directory.
            controller.Log.GetLogger(GetType()).Message(LogLevel.ERROR, "bad block");
            // Log events are flushed so the message is in job.log before the file is read.
            controller.Log.FlushLogEvents();
            Assert.True(controller.ErrorsEncountered);
            Assert.Contains("bad block", File.ReadAllText(Path.Combine(m_folder, "job.log")));
        }

        [Fact]
        public void Relate_AddsFlagsToAnExistingRelation_AndGetGraphKeepsOnlyThatKind()
        {
            var model = new IsoModel();
            var pipe = new IsoComponent(new Pipe());
            var elbow = new IsoComponent(new Elbow());
            var text = new IsoComponent(new AnnotationText { Content = "L-1" });

            Assert.True(model.Relate(RelationType.Connect, pipe, elbow, "End", "Start"));
            // Connect and Mechanical on the same pair merge into one relation, whose type the test
            // expects to read as Piping.
            Assert.True(model.Relate(RelationType.Mechanical, pipe, elbow));
            Assert.True(model.Relate(RelationType.Annotation, text, pipe));

            Assert.Single(model.Relations, r => r.Source == pipe);
            Assert.Equal(RelationType.Piping, model.Relations.Single(r => r.Source == pipe).Type);
            Assert.Equal(new[] { elbow }, model.FindRelated(RelationType.Mechanical, pipe));

            // The elbow is seen from both ends of the connection, turned to start at the asked component.
            var connection = model.FindConnections(elbow).Single();
            Assert.Equal(pipe, connection.Target);
            Assert.Equal("Start", connection.SourcePointName);

            // The piping graph holds only the pipe and the elbow; the text, related by annotation,
            // is not a vertex.
            var piping = model.GetGraph(RelationType.Piping);
            Assert.DoesNotContain(text, piping.Vertices);
            Assert.Equal(2, piping.VertexCount);
        }

        [Fact]
        public void Unrelate_RemovesTheRelationWhenNoFlagIsLeft()
        {
            var model = new IsoModel();
            var a = new IsoComponent(new Pipe());
            var b = new IsoComponent(new Pipe());
            model.Relate(RelationType.Piping, a, b);

            // Removing Connect from a Piping relation leaves Mechanical. Removing Mechanical as
            // well leaves no flag, so the relation is dropped, but both components stay in the
            // model.
            Assert.True(model.Unrelate(RelationType.Connect, a, b));
            Assert.Equal(RelationType.Mechanical, model.Relations.Single().Type);
            Assert.True(model.Unrelate(RelationType.Mechanical, a, b));
            Assert.Empty(model.Relations);
            Assert.Equal(2, model.Components.Count());
            // RelationType.All is rejected as a relation to add.
            Assert.Throws<ArgumentOutOfRangeException>(() => model.Relate(RelationType.All, a, b));
        }

        [Fact]
        public void UnitsStyle_FormatsEachUnitFormatAtItsPrecision_UnderBothNamesOfAPrecision()
        {
            var style = new IsoUnitsStyle { UnitFormat = UnitFormat.Architectural, Precision = Precision.FractionTo1Over2 };
            // 27.5 inches is 2 feet 3.5 inches, written 2'-3 1/2".
            Assert.Equal("2'-3 1/2\"", style.Format(27.5, false));
            style.Precision = Precision.Sixteenths;
            Assert.Equal("2'-3 1/2\"", style.Format(27.5, false));
            style.UnitFormat = UnitFormat.Fractional;
            style.Precision = Precision.FractionTo1;
            // Fractional format to the nearest whole gives 28 for 27.5.
            Assert.Equal("28", style.Format(27.5, false));
            style.UnitFormat = UnitFormat.Decimal;
            style.Precision = Precision.SixDecimalDigits;
            Assert.Equal("27.500000", style.Format(27.5, false));
            style.UnitFormat = UnitFormat.EngineeringStacked;
            style.Precision = Precision.TwoDecimalDigits;
            // In engineering format the minus sign leads the whole feet-and-inches value.
            Assert.Equal("-2'-3.50\"", style.Format(-27.5, false));
            style.UnitFormat = UnitFormat.Scientific;
            // Scientific output uses a three-digit exponent, as in 2.75E+001.
            Assert.Equal("2.75E+001", style.Format(27.5, false));
        }
    }
}
