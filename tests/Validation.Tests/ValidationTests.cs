/*
 * Runs the validation manager over drawings with stub drawing managers and rules. TwoDrawings
 * serves two in-memory databases by index and records each index released. CountingRule records
 * each drawing it evaluates, and FailingRule throws. SheetAndEntityRule records sheet names, plus
 * entity type names with handles. The tests check four things: only rules whose Guid is in
 * Settings.EnabledRuleGuids run; OnBeginDrawing reports each drawing's project drawing; drawings
 * are released, also on failure; and an opened drawing is matched to its project drawing through a
 * plant project's data links.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Autodesk.ProcessPower.Validation;
using Xunit;

namespace Validation.Tests
{
    // The drawing manager and rules are handed in by the validation's callers (034 P&ID validation, not built yet).
    internal sealed class TwoDrawings : IAcPpValidationDrawingManager
    {
        /// <summary>
        /// Indexes passed to ReleaseDrawingAction, in call order.
        /// </summary>
        public readonly List<int> Released = new List<int>();
        private readonly Database[] m_drawings = { new Database(), new Database() };

        /// <summary>
        /// Loading and acquiring return the same database for an index.
        /// </summary>
        public Converter<int, Database> LoadDatabaseAction => i => m_drawings[i];
        public Converter<int, Database> AcquireDrawingAction => i => m_drawings[i];
        public int Count => m_drawings.Length;
        /// <summary>
        /// One project drawing per database, matched by index, so OnBeginDrawing reports A.dwg then
        /// B.dwg.
        /// </summary>
        public List<PnPProjectDrawing> ProjectDrawings { get; } = new List<PnPProjectDrawing>
        {
            new PnPProjectDrawing { Name = "A.dwg" }, new PnPProjectDrawing { Name = "B.dwg" }
        };
        public Action<int> ReleaseDrawingAction => i => Released.Add(i);
    }

    internal sealed class CountingRule : AcPpValidationRule, IAcPpDrawingValidationRule
    {
        public readonly List<Database> Evaluated = new List<Database>();
        public void Evaluate(Database dwg) => Evaluated.Add(dwg);
        /// <summary>
        /// The rule asks for a loaded database rather than an open drawing.
        /// </summary>
        public bool RequeriesOpenDrawing => false;
        public bool RequeriesLoadDatabase => true;
    }

    internal sealed class FailingRule : AcPpValidationRule, IAcPpDrawingValidationRule
    {
        public void Evaluate(Database dwg) => throw new InvalidOperationException("rule failed");
        public bool RequeriesOpenDrawing => false;
        public bool RequeriesLoadDatabase => true;
    }

    internal sealed class SheetAndEntityRule : AcPpValidationRule, IAcPpSheetValidationRule, IAcPpEntityValidationRule
    {
        public readonly List<string> Seen = new List<string>();
        public void Evaluate(BlockTableRecord sheet) => Seen.Add(sheet.Name);
        public void Evaluate(Entity entity) => Seen.Add(entity.GetType().Name + " " + entity.Handle);
    }

    public class ValidationTests
    {
        [Fact]
        public void OpenedDrawingsGetTheirSheetAndEntityRulesAndTheirProjectDrawings()
        {
            // A plant project whose PnId part holds D1.dwg; D1 and an unsaved drawing are open.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "validation-" + Guid.NewGuid().ToString("N"));
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Plant1", "test plant");
            Project part = PnIdTemplate.AddPart(created, folder, System.IO.Path.Combine(folder, "Template"), "Part1");
            System.IO.Directory.CreateDirectory(part.ProjectDwgDirectory);
            string file = System.IO.Path.Combine(part.ProjectDwgDirectory, "D1.dwg");
            // The file describes one Line with handle 2A, which the test later expects among the
            // entities the rule sees.
            System.IO.File.WriteAllText(file, "Line handle=2A start=0,0,0 end=10,0,0\n");
            Database opened = new Database(false, true);
            opened.ReadDwgFile(file, System.IO.FileShare.Read, true, null);
            // Enlisting ties the opened database to the PnId part, so the manager can find its
            // project drawing.
            part.DataLinksManager.EnlistDrawing(opened);
            // The created project is closed and then loaded again from its project file.
            created.Close();
            PlantProject plant = PlantProject.LoadProject(System.IO.Path.Combine(folder, PlantProject.ProjectFileName), true);

            AcPpValidationManager manager = new AcPpValidationManager();
            CountingRule drawingRule = new CountingRule { Guid = "drawing" };
            SheetAndEntityRule rule = new SheetAndEntityRule { Guid = "sheet" };
            manager.Rules.Add(drawingRule);
            manager.Rules.Add(rule);
            manager.Settings.EnabledRuleGuids.Add("drawing");
            manager.Settings.EnabledRuleGuids.Add("sheet");
            List<string> begun = new List<string>();
            // A drawing without a project drawing gives a null ProjectDrawing, recorded as "(not
            // in project)".
            manager.OnBeginDrawing += (s, e) => begun.Add(e.ProjectDrawing?.Name ?? "(not in project)");
            AcPpValidationAllOpenedDrawingManager drawings = new AcPpValidationAllOpenedDrawingManager();
            drawings.Add(opened);
            // A second, unsaved database that is not enlisted in any part.
            drawings.Add(new Database());
            try
            {
                manager.ValidateDrawings(drawings);
            }
            finally
            {
                plant.Close();
                System.IO.Directory.Delete(folder, true);
            }

            Assert.Equal(2, drawingRule.Evaluated.Count);
            Assert.Equal(new[] { "D1.dwg", "(not in project)" }, begun);
            // For each drawing, the sheet rule sees model space, that space's entities, then paper
            // space; the empty database adds only its two block table records.
            Assert.Equal(new[] { "*Model_Space", "Line 2A", "*Paper_Space", "*Model_Space", "*Paper_Space" }, rule.Seen);
        }

        [Fact]
        public void ValidateDrawingsRunsOnlyEnabledRulesOnEachProjectDrawing()
        {
            AcPpValidationManager manager = new AcPpValidationManager();
            CountingRule enabled = new CountingRule { Guid = "enabled" };
            CountingRule disabled = new CountingRule { Guid = "disabled" };
            manager.Rules.Add(enabled);
            manager.Rules.Add(disabled);
            // Only "enabled" is turned on; "disabled" is registered but never enabled.
            manager.Settings.EnabledRuleGuids.Add("enabled");
            List<string> begun = new List<string>();
            manager.OnBeginDrawing += (s, e) => begun.Add(e.ProjectDrawing.Name);
            TwoDrawings drawings = new TwoDrawings();

            manager.ValidateDrawings(drawings);

            Assert.Equal(2, enabled.Evaluated.Count);
            // The rule got a real database from LoadDatabaseAction.
            Assert.NotNull(enabled.Evaluated[0]);
            Assert.Empty(disabled.Evaluated);
            Assert.Equal(new[] { "A.dwg", "B.dwg" }, begun);
            // Both drawings are released, in order.
            Assert.Equal(new[] { 0, 1 }, drawings.Released);
        }

        [Fact]
        public void ARuleFailingOnADrawingFailsTheRunAndReleasesTheDrawing()
        {
            AcPpValidationManager manager = new AcPpValidationManager();
            manager.Rules.Add(new FailingRule { Guid = "failing" });
            manager.Settings.EnabledRuleGuids.Add("failing");
            TwoDrawings drawings = new TwoDrawings();

            // The rule's exception reaches the caller as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => manager.ValidateDrawings(drawings));
            // Only drawing 0 is released: the run stopped at the first drawing, which was still
            // released before the exception left.
            Assert.Equal(new[] { 0 }, drawings.Released);
        }
    }
}
