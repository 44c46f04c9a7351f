/*
 * Tests the P&ID project part. It checks creation from a template and reopening, and that painter
 * styles and colour settings are read, changed and saved. It also covers comparing and merging two
 * projects, merging a drawing's data through the part's conflict resolver, colour settings that
 * follow the Service picklist, and the cached spec-driven flag. Every plant is built by
 * CreatePlant from its own PnIdTemplate folder under one temp folder per test, and is usually
 * closed at once. It is then either opened as the current project with
 * PlantApplication.OpenProject, or loaded standalone with PlantProject.LoadProject when two
 * projects are needed side by side. Dispose closes the current project and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace PnIdProject.Tests
{
    public class PnIdPartTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance (32 hex digits); every plant and template of a test goes below
        /// it, and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pnid-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The name is used as the plant's folder and project name, in the template folder
        /// "Template-"+name, and in the part name name+" P&amp;ID". The plant comes back open, and
        /// callers close it themselves.
        /// </summary>
        private PlantProject CreatePlant(string name)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the part's assembly
            string projectFolder = Path.Combine(m_folder, name);
            PlantProject plant = PlantProject.CreateProject(projectFolder, name, "P&ID plant");
            // Each plant gets its own template folder, so Target and Source in one test do not
            // write the same template twice.
            PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(m_folder, "Template-" + name), name + " P&ID");
            return plant;
        }

        [Fact]
        public void PnIdPartIsCreatedFromTheTemplateAndOpensAgain()
        {
            PlantProject plant = CreatePlant("Plant1");
            PnIdPart created = Assert.IsType<PnIdPart>(plant.ProjectPart("PnId"));
            Assert.Equal("Plant1 P&ID", created.ProjectName);
            plant.Close();

            // Reopened from the project file, so the asserts below check what was written to disk
            // and not the objects created above.
            PlantApplication.OpenProject(Path.Combine(m_folder, "Plant1", PlantProject.ProjectFileName));

            PnIdPart part = Assert.IsType<PnIdPart>(PlantApplication.ProjectPart("PnId"));
            Assert.Equal("Plant1 P&ID", part.ProjectName);
            // The template's one style is both current and the only style, as PnIdTemplate writes
            // it.
            Assert.Equal("Color by Service", part.GetCurrentPainterStyle());
            Assert.Equal(new[] { "Color by Service" }, part.GetAllPainterStyles().Select(s => s.Name).ToArray());
            Assert.EndsWith("projSymbolStyle.dwg", part.SymbolAndStyleCacheFile);   // the template's, copied under the fixed name
        }
    

        [Fact]
        public void PainterStylesAndColourSettingsAreReadChangedAndSaved()
        {
            CreatePlant("Plant2").Close();
            string projectXml = Path.Combine(m_folder, "Plant2", PlantProject.ProjectFileName);
            PnIdPart part = (PnIdPart)PlantApplication.OpenProject(projectXml).ProjectPart("PnId");

            // Water starts at ACI 5, as in the template.
            ColorSetting water = part.GetColorSettings("Color by Service").Single(c => c.PropertyValue == "Water");
            Assert.Equal(5, water.PropertyColor.ColorIndex);

            // Water is replaced by an RGB colour with transparency 40, so the save has to
            // round-trip both a true colour and a transparency.
            part.ModifyColorSetting("Color by Service", new ColorSetting { PropertyValue = "Water", PropertyColor = Color.FromRgb(10, 20, 30), TransparenceyValue = 40 });
            part.CreatePainterStyle(new PainterStyleInfo
            {
                PainterStyleName = "Color by Size",
                ColorByProperty = "Size",
                PropertyTableName = "PipeLines",
                StyleDescription = "Lines by size",
                ColorSettings = new System.Collections.Generic.List<ColorSetting> { new ColorSetting { PropertyValue = "2\"", PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, 3) } }
            });
            part.SetCurrentPainterStyle("Color by Size");
            // The cache changes are accepted before Save, and the project is closed and reopened
            // so each assert below reads the saved file.
            part.CacheDatabase.AcceptChanges();
            Assert.True(part.Save());
            PlantApplication.CloseCurrentProject();

            part = (PnIdPart)PlantApplication.OpenProject(projectXml).ProjectPart("PnId");
            Assert.Equal("Color by Size", part.GetCurrentPainterStyle());
            // Sorted, because only the set of style names is checked, not the order
            // GetAllPainterStyles returns them in.
            Assert.Equal(new[] { "Color by Service", "Color by Size" }, part.GetAllPainterStyles().Select(s => s.Name).OrderBy(n => n).ToArray());
            water = part.GetColorSettings("Color by Service").Single(c => c.PropertyValue == "Water");
            Assert.Equal(Color.FromRgb(10, 20, 30), water.PropertyColor);
            Assert.Equal(40, water.TransparenceyValue);
            // Steam was not touched and keeps the template's ACI 1.
            Assert.Equal(1, part.GetColorSettings("Color by Service").Single(c => c.PropertyValue == "Steam").PropertyColor.ColorIndex);
            ColorSetting size = Assert.Single(part.GetColorSettings("Color by Size"));
            Assert.Equal(3, size.PropertyColor.ColorIndex);
            Assert.Equal("Size", part.GetColorByProperty("Color by Size"));
        }
    

        [Fact]
        public void AChangedColourAndAnAddedStyleAreComparedAndMerged()
        {
            // Both plants come from identical templates, so the only differences between them are
            // the edits made to source below.
            CreatePlant("Target").Close();
            CreatePlant("Source").Close();
            PnIdPart target = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Target", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            PnIdPart source = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Source", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            // Source gets Steam changed to ACI 6 in the existing style, and a new style "Color by
            // Size" with one 4" setting at ACI 4.
            source.ModifyColorSetting("Color by Service", new ColorSetting { PropertyValue = "Steam", PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, 6) });
            source.CreatePainterStyle("Color by Size", "Size", "PipeLines", "Lines by size");
            source.AddColorSetting("Color by Size", new ColorSetting { PropertyValue = "4\"", PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, 4) });
            source.CacheDatabase.AcceptChanges();

            ProjectDiffs diffs = new ProjectDiffs { PartName = "PnId" };
            // Compare records one colour-setting conflict per style, Updated for the changed style
            // and Added for the new one; the asserts below check both.
            target.Compare(source, diffs);

            Assert.Equal(new[] { "Color by Service", "Color by Size" }, diffs.ColorSettingConflicts.Select(c => c.Name).OrderBy(n => n).ToArray());
            Assert.Equal(ConflictType.Added, diffs.ColorSettingConflicts.Single(c => c.Name == "Color by Size").Type);
            Assert.Equal(ConflictType.Updated, diffs.ColorSettingConflicts.Single(c => c.Name == "Color by Service").Type);

            // After the merge every conflict is marked Fixed and target has Steam at 6. Water
            // stays 5 because source never changed it, and the new style arrives with its single
            // setting.
            target.Merge(source, diffs, true);

            Assert.All(diffs.ColorSettingConflicts, c => Assert.True(c.Fixed));
            Assert.Equal(6, target.GetColorSettings("Color by Service").Single(c => c.PropertyValue == "Steam").PropertyColor.ColorIndex);
            Assert.Equal(5, target.GetColorSettings("Color by Service").Single(c => c.PropertyValue == "Water").PropertyColor.ColorIndex);
            Assert.Equal(4, Assert.Single(target.GetColorSettings("Color by Size")).PropertyColor.ColorIndex);
            Assert.Contains(diffs.Log, l => l.Contains("Painter styles"));
        }

        [Fact]
        public void ColourSettingsTheTargetStyleLacksAreOfferedAndMerged()
        {
            CreatePlant("Target").Close();
            CreatePlant("Source").Close();
            PnIdPart target = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Target", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            PnIdPart source = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Source", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            // Only the colour settings of "Color by Service" are deleted; the style itself stays,
            // so Compare reports it as Updated rather than Added.
            target.DeleteColorSettings("Color by Service");
            target.CacheDatabase.AcceptChanges();

            ProjectDiffs diffs = new ProjectDiffs { PartName = "PnId" };
            target.Compare(source, diffs);

            Assert.Equal(ConflictType.Updated, Assert.Single(diffs.ColorSettingConflicts).Type);
            target.Merge(source, diffs, true);
            // The merge brings back both of source's settings, Steam and Water.
            Assert.Equal(new[] { "Steam", "Water" }, target.GetColorSettings("Color by Service").Select(c => c.PropertyValue).OrderBy(v => v).ToArray());
        }
    

        [Fact]
        public void ANozzleAddedInADrawingsDataIsMergedIntoThePartThroughItsResolver()
        {
            CreatePlant("Plant5").Close();
            PnIdPart part = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Plant5", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            // The part's data links manager is expected to carry this resolver type; the sync
            // below uses it directly.
            PnIdDrawingMergeConflictResolver resolver = Assert.IsType<PnIdDrawingMergeConflictResolver>(part.DataLinksManager.ConflictResolver);
            PnPDatabase server = part.CacheDatabase;
            // The drawing's data is a SQLite copy of the part's cache in drawing.dcf, so both
            // sides share one schema; the using block disposes it before Dispose deletes the
            // folder.
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(m_folder, "drawing.dcf"));
            using (PnPDatabase drawingData = PnPDatabase.CreateCopy(link, server))
            {
                // The nozzle exists only on the client side, so syncing toward the server must add
                // it there.
                PnPRow nozzle = drawingData.Tables["Nozzles"].NewRow();
                nozzle["Tag"] = "N-1";
                drawingData.Tables["Nozzles"].Rows.Add(nozzle);

                // As the merge of a drawing's data runs it: the part's resolver brackets one sync.
                PnPSyncAgent agent = new PnPSyncAgent(PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ClientWins);
                agent.ServerProvider = new PnPSyncProvider(server, null);
                agent.ClientProvider = new PnPSyncProvider(drawingData, null);
                agent.ConflictResolver = resolver;
                // Start and End bracket the one Synchronize call; the sync runs client to server
                // with the client winning.
                resolver.Start();
                agent.Synchronize();
                resolver.End();

                // The added row surfaces as exactly one conflict, already resolved. The server
                // then holds one nozzle whose RowId is the conflict's server sync id and whose
                // RowGuid and Tag match the client row.
                PnPSyncConflict added = Assert.Single(agent.Conflicts);
                Assert.True(added.Resolved);
                PnPRow merged = Assert.Single(server.Tables["Nozzles"].Select());
                Assert.Equal(((PnPSyncDbId)added.ServerSyncId).RowId, merged.RowId);
                Assert.Equal("N-1", merged["Tag"]);
                Assert.Equal(nozzle.RowGuid, merged.RowGuid);
            }
        }
    

        [Fact]
        public void ColourSettingsFollowTheValuesAddedToAndDeletedFromTheStylesPicklist()
        {
            CreatePlant("Plant6").Close();
            PnIdPart part = (PnIdPart)PlantProject.LoadProject(Path.Combine(m_folder, "Plant6", PlantProject.ProjectFileName), true).ProjectPart("PnId");
            PnPDatabase db = part.CacheDatabase;
            // The template has one picklist, Service, with the values Water, Steam and Air.
            PnPRow service = db.Tables["PnPPickLists"].Select().Single();

            PnPRow nitrogen = db.Tables["PnPPicklistValues"].NewRow();
            nitrogen["PicklistValue"] = "Nitrogen";
            nitrogen["PicklistId"] = service.RowId;
            db.Tables["PnPPicklistValues"].Rows.Add(nitrogen);
            // Nitrogen is added and Steam deleted without AcceptChanges, and the settings are read
            // straight after.
            db.Tables["PnPPicklistValues"].Select("PicklistValue = 'Steam'").Single().Delete();

            // Steam's setting is gone and Nitrogen has one; Air, in the picklist from the start
            // without a setting, still has none.
            Assert.Equal(new[] { "Nitrogen", "Water" }, part.GetColorSettings("Color by Service").Select(c => c.PropertyValue).OrderBy(v => v).ToArray());
        }
    

        [Fact]
        public void TheSpecDrivenFlagIsKeptInTheProjectVariablesAndReadAgainAfterClearCache()
        {
            CreatePlant("Plant7").Close();
            string projectXml = Path.Combine(m_folder, "Plant7", PlantProject.ProjectFileName);
            PnIdPart part = (PnIdPart)PlantApplication.OpenProject(projectXml).ProjectPart("PnId");
            Assert.False(part.IsSpecDrivenProject());   // no row yet
            // Stays null until the event fires; it then holds the value the event carries.
            bool? told = null;
            part.SpecDrivenPnIdProjectTypeChanged += (s, e) => told = e.IsSpecDrivenProject;

            // Setting the flag raises the event with true and stores the value as a row of
            // PnPProjectVariables named IsSpecDrivenProject.
            part.SetIsSpecDrivenProject(true);

            Assert.True(told);
            Assert.True(part.IsSpecDrivenProject());
            PnPRow row = part.CacheDatabase.Tables["PnPProjectVariables"].Select("Name = 'IsSpecDrivenProject'").Single();
            row["Value"] = "False";   // changed underneath, as a sync down would
            Assert.True(part.IsSpecDrivenProject());   // still the cached value
            // ClearCache drops the cached value, so the next read finds the "False" written to the
            // row above.
            part.ClearCache();
            Assert.False(part.IsSpecDrivenProject());
            Assert.False(told);   // ClearCache tells the listeners the value read anew
            System.Text.StringBuilder grips = new System.Text.StringBuilder();
            // acedGetEnv's return must be 5100, and the VGrips environment value must be the
            // part's VGripsIndex as text.
            Assert.Equal(5100, Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedGetEnv("VGrips", grips));
            Assert.Equal(part.VGripsIndex.ToString(), grips.ToString());
        }
    }
}
