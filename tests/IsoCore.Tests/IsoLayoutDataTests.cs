/*
 * Tests the layout data built from a PCF file of two pipelines: leg building, aggregated lists,
 * spool splitting and crossing detection. Read makes the PCF reader the controller's input before
 * Init, then reads one model per pipeline until the reader reaches the end of the stream. The list
 * test keeps that controller, so a list added to its settings after reading still shapes each
 * model's aggregated lists. The crossing test builds its model by hand instead of reading the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.IO;
using Xunit;

namespace IsoCore.Tests
{
    /// <summary>
    /// The model the layout solvers and the table generator work on, read from a PCF of two
    /// pipelines: L-100 (flange, pipe, tee with a branch pipe, pipe, elbow turning up, pipe) and
    /// L-200 (pipe, flange, valve, flange, concentric reducer, pipe).
    /// </summary>
    public class IsoLayoutDataTests
    {
        private static List<IsoModel> Read(Controller controller)
        {
            // TwoLines.pcf is read from the test output folder.
            var reader = new PCFReader(controller) { FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TwoLines.pcf") };
            controller.Input = reader;
            controller.Init();
            var models = new List<IsoModel>();
            while (!reader.EndOfStream)
                models.Add(reader.Read());
            return models;
        }

        [Fact]
        public void BuildBranches_MakesOneBranchPerStraightLeg_WithTheTurningFittingsAtItsEnds()
        {
            IsoModel line = Read(new Controller()).Single(m => m.LineNumber == "L-100");

            // L-100 yields three legs: the main run along X, the tee's branch, and the run up from
            // the elbow.
            List<IsoComponent> branches = Branch.BuildBranches(line, ModelType.Model);

            Assert.Equal(3, branches.Count);
            // The legs returned are the same components the line finds through its BRANCH
            // relation.
            Assert.Equal(branches.OrderBy(b => b.Id), line.Find(RelationType.BRANCH).OrderBy(b => b.Id));
            Branch main = branches.Select(b => (Branch)b.Model).Single(b => b.XAxis.IsParallelTo(Autodesk.AutoCAD.Geometry.Vector3d.XAxis));
            Assert.Equal(new[] { "FLANGE", "PIPE", "TEE", "PIPE", "ELBOW" }, main.OrderedComponents.Select(c => c.ClassName));
            Assert.Equal(0, main.Start.Point.X, 6);
            // The main leg runs from x 0 at the flange to x 2150 at the elbow.
            Assert.Equal(2150, main.End.Point.X, 6);

            // The tee and the elbow also start the legs leaving them; each pipe belongs to one leg.
            Branch up = branches.Select(b => (Branch)b.Model).Single(b => b.XAxis.IsParallelTo(Autodesk.AutoCAD.Geometry.Vector3d.ZAxis));
            Assert.Equal(new[] { "ELBOW", "PIPE" }, up.OrderedComponents.Select(c => c.ClassName));
            foreach (IsoComponent pipe in line.Components.Where(c => c.Model is Pipe))
                Assert.Single(line.FindRelated(RelationType.CONTAINS_REVERSE, pipe));

            // Building again replaces the legs.
            Branch.BuildBranches(line, ModelType.Model);
            // A second build still leaves three Branch components, not six.
            Assert.Equal(3, line.Components.Count(c => c.Model is Branch));
        }

        [Fact]
        public void AggregatedLists_CountsTheChosenComponentsByLabel_AndContinuesTheIndexOnlyOnceRecorded()
        {
            var controller = new Controller();
            List<IsoModel> models = Read(controller);
            var list = new IsoGeneralDataListConfig { Name = "BOM", Index = new IsoDataListIndex { Name = "PT", ContinuousIndexing = true } };
            // The filter keeps flanges, pipes and valves, so L-200's reducer is left out.
            list.RowFilter.Filter = "Type LIKE 'FLANGE*' OR Type = 'Pipe' OR Type LIKE 'VALVE*'";
            list.Labels.Add(new IsoLabel { Name = "ITEM-CODE" });
            list.Labels.Add(new IsoLabel { Name = "DESCRIPTION" });
            controller.Config.Settings.Data.AggregatedLists.Add(list);
            IsoModel second = models.Single(m => m.LineNumber == "L-200");

            DataTable table = second.AggregatedLists[list];

            // Rows are keyed by item code. The two flanges share FL80 and make one row, while the
            // valve and the two pipes of different sizes make a row each.
            var rows = table.Rows.Cast<DataRow>().ToDictionary(r => (string)r["ITEM-CODE"]);
            Assert.Equal(new[] { "FL80", "P50", "P80", "V80" }, rows.Keys.OrderBy(k => k));
            // The Count column holds 2 for the two flanges, and the Id column holds their two
            // component ids.
            Assert.Equal(2, rows["FL80"][DataService.Count]);
            Assert.Equal("FLANGE WN 80", rows["FL80"]["DESCRIPTION"]);
            Assert.Equal(2, ((IEnumerable<long>)rows["FL80"][DataService.Id]).Count());
            // With four rows, the PT index runs from 1 to 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, table.Rows.Cast<DataRow>().Select(r => (int)r["PT"]).OrderBy(i => i));

            // Reading the lists again numbers from 1 until a table generation records its last index.
            controller.Data.UpdateLastIndex = true;
            Assert.Equal(1, second.AggregatedLists[list].Rows.Cast<DataRow>().Min(r => (int)r["PT"]));
            controller.Data.UpdateLastIndex = false;
            // With 4 recorded as the last index, the next read numbers from 5. Resetting the
            // recorded indices starts the numbering at 1 again.
            Assert.Equal(5, second.AggregatedLists[list].Rows.Cast<DataRow>().Min(r => (int)r["PT"]));
            controller.Data.ResetTableLastIndices();
            Assert.Equal(1, second.AggregatedLists[list].Rows.Cast<DataRow>().Min(r => (int)r["PT"]));
        }

        [Fact]
        public void IdentifySpools_PartsTheRunAtTheFlangedValve_AndNumbersEachSpool()
        {
            var controller = new Controller();
            List<IsoModel> models = Read(controller);
            var config = controller.Config.Settings.Split;
            config.Spool.SpoolNameFormat.SpoolNumber.Name = "SPOOL";

            // L-200 is parted at its valve: the pipe and the first flange make one spool, and the
            // second flange, reducer and pipe make the other.
            Spools second = new SpoolSplitter(controller).IdentifySpools(models.Single(m => m.LineNumber == "L-200"), config, true);
            Spools first = new SpoolSplitter(controller).IdentifySpools(models.Single(m => m.LineNumber == "L-100"), config, false);

            Assert.Equal(new[] { "FLANGE PIPE", "FLANGE PIPE REDUCER-CONCENTRIC" },
                second.Select(s => string.Join(" ", s.Select(c => c.Model.ClassName).OrderBy(n => n))).OrderBy(n => n));
            Assert.All(second, s => Assert.Single(s.Select(c => c.Model.Attributes["SPOOL"]).Distinct()));
            // The valve lies between the two spools and gets no SPOOL value.
            Assert.Null(models.Single(m => m.LineNumber == "L-200").Components.Single(c => c.Model.ClassName == "VALVE").Model.Attributes["SPOOL"]);
            // L-100 comes out as a single spool.
            Assert.Single(first);
        }

        [Fact]
        public void GetIntersections_FindsRunsDrawnAcrossEachOther_ButNotJoinedOnes()
        {
            var model = new IsoModel { ViewDirection = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis };
            // Makes a pipe at height z from (x1,y1) to (x2,y2), adds it to the model and returns
            // it.
            Func<double, double, double, double, double, IsoComponent> pipe = (x1, y1, x2, y2, z) =>
            {
                var p = new Pipe { ClassName = "PIPE" };
                p.Start.Point = new Autodesk.AutoCAD.Geometry.Point3d(x1, y1, z);
                p.End.Point = new Autodesk.AutoCAD.Geometry.Point3d(x2, y2, z);
                var iso = new IsoComponent(p);
                model.Add(iso);
                return iso;
            };
            // Seen along Z, the low pipe (y 0) and the high pipe (x 50) cross at (50,0) while
            // lying 300 apart. The third pipe starts at the low pipe's end (100,0) and only
            // touches it.
            IsoComponent low = pipe(0, 0, 100, 0, 0);
            IsoComponent high = pipe(50, -50, 50, 50, 300);
            pipe(100, 0, 100, 80, 0);

            // Only the low/high pair is reported, and its two points are 300 apart, the height
            // difference between the pipes.
            LinearIntersection crossing = model.GetIntersections(ModelType.Model, true, true).Single();

            Assert.Equal(new[] { low, high }, new[] { crossing.IsoComponents.First, crossing.IsoComponents.Second });
            Assert.Equal(300, crossing.Points.First.DistanceTo(crossing.Points.Second), 6);
            // With the last argument false, no crossing is returned.
            Assert.Empty(model.GetIntersections(ModelType.Model, true, false));
        }
    }
}
