/*
 * Drives the 3D spec UI plug-in against projects built by SpecProject, each in its own temp
 * folder. Commands run through HostRunner.Program.Run, which takes the drawing, the plug-in
 * assembly and the command names, and feeds the canned answers to the prompts in order. Tests
 * cover the dynamic tool palette toggle, moving the shared content folder, selecting spec parts,
 * the non-graphic spec check and update, and inserting a valve at a pipe end. Dispose closes every
 * open document, then the current project, then deletes the folder.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dSpecUI;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using PartConnection = Autodesk.ProcessPower.PnP3dObjects.PartConnection;
using PipeInlineAsset = Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset;
using SpecUIApp = Autodesk.ProcessPower.PnP3dSpecUI.SpecUIApp;
using Xunit;

namespace PnP3dSpecUI.Tests
{
    public class SpecUITests : IDisposable
    {
        /// <summary>
        /// This Xrecord stores CurrentSpec as CS150, so commands that read the drawing's current
        /// spec find the project's spec.
        /// </summary>
        private const string Model = "Xrecord key=P3dUISettings data=1:CurrentSpec data=1:" + SpecProject.Spec + "\n";

        /// <summary>
        /// Pipe with handle 100. Its port S1 at 20,0,0 faces -Y and its port S2 at 20,10,0 faces
        /// +Y, so the pipe runs along Y and S2 is its open end.
        /// </summary>
        private const string Pipe100 = "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Pipe x=1000:4\" x=1000:P x=1000:L-1 x=1010:20,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:20,0,0 x=1011:0,-1,0 x=1000:S2 x=1010:20,10,0 x=1011:0,1,0\n";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "spec3d-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The documents are copied to a list first, so closing them does not change the
            // collection being looped over.
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            // The folder is deleted only after the documents and the project are closed.
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The drawing comes first, then the assembly to load, then the commands in order. A
        /// non-zero exit fails the test and shows the host output as the message.
        /// </summary>
        private static string RunHost(string drawing, string answers, params string[] commands)
        {
            string[] args = new[] { drawing, typeof(SpecUIApp).Assembly.Location }.Concat(commands).ToArray();
            StringWriter output = new StringWriter();
            int exitCode = HostRunner.Program.Run(args, new StringReader(answers), output);
            Assert.True(exitCode == 0, output.ToString());
            return output.ToString();
        }

        private static string DynamicPaletteSetting()
        {
            StringBuilder value = new StringBuilder();
            // The setting is read into a buffer: "1" means on and "0" means off.
            CommonUIUtils.acedGetEnv("PlantDynamicToolPalette", value);
            return value.ToString();
        }

        [Fact]
        public void DynamicToolPaletteIsBuiltFromTheCurrentSpecOnceTurnedOnAndRemovedWhenTurnedOff()
        {
            string drawing = SpecProject.Open(m_folder, Model);

            // The first toggle reports the unset setting as enabled and is answered Disable.
            // TOOLPALETTES opens the palettes, and the second toggle is answered Enable, which
            // builds the palette from CS150.
            string on = RunHost(drawing, "Disable\nEnable\n", "PLANTDYNAMICTOOLPALETTE", "TOOLPALETTES", "PLANTDYNAMICTOOLPALETTE");
            Assert.Contains("Dynamic tool palettes are enabled.", on);   // on until then (the unset setting is on)
            Assert.Equal("1", DynamicPaletteSetting());
            Assert.Equal(SpecProject.Spec, SpecUIApp.LastSpecInDynamicToolPalette);
            Palette palette = ToolPaletteManager.Manager.FindPalette("Dynamic Piping");
            // Tool names are the parts' long descriptions. Elbow E1 appears once although it
            // exists in two sizes.
            Assert.Equal(new[] { "Pipe P1", "Elbow E1", "Elbow E2" }, palette.Tools.Select(t => t.Name));
            Assert.Equal("4\", 6\"", palette.Tools[1].Properties["Sizes"]);
            Assert.Null(ToolPaletteManager.Manager.FindPalette("Dynamic Pipe Supports"));   // the project has no support spec

            // The first toggle gets an empty answer and stays on. The second is answered Disable,
            // and then the palettes are closed.
            string off = RunHost(drawing, "\nDisable\n", "PLANTDYNAMICTOOLPALETTE", "PLANTDYNAMICTOOLPALETTE", "TOOLPALETTESCLOSE");
            Assert.Contains("Dynamic tool palettes are enabled.", off);   // the empty answer kept it on
            Assert.Equal("0", DynamicPaletteSetting());
            Assert.False(SpecUIApp.IsDynamicTP);
            Assert.Null(ToolPaletteManager.Manager.FindPalette("Dynamic Piping"));
        }

        // The command's method names the WPF folder dialog (its no-access branch), so Mono cannot compile it: the
        // job runs the calls -PLANTMODIFYSHAREDCONTENTFOLDER makes, in its order, on the host's command line.
        [Fact]
        public void SharedContentFolderIsMovedWithItsContent()
        {
            // Per-user data goes under the test folder, so the content folder setting is deleted
            // along with it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_folder, "user"));
            string drawing = SpecProject.Open(m_folder, Model);
            string oldFolder = PnP3dContentConfig.getContentRootPath();
            string newFolder = Path.Combine(m_folder, "Shared Content");   // not there yet, with a space
            // The shared content first moves to the Content folder without copying, so "original"
            // below is that folder and differs from oldFolder.
            Assert.True(PnP3dContentConfig.updSharedContentFolder(null, Path.Combine(m_folder, "Content"), false));
            // A file is placed in the current content folder to show that relocating copies it.
            File.WriteAllText(Path.Combine(m_folder, "Content", "Pipe.pcat"), "catalog");
            // The prompts read these answers in order: the new folder, then Yes to copying.
            HostConsole.In = new StringReader(newFolder + "\nYes\n");
            HostConsole.Out = new StringWriter();
            Editor ed = Application.DocumentManager.Open(drawing).Editor;

            // The key must be writable for the steps below, which follow the command's read-write
            // branch.
            Assert.True(PnP3dContentConfig.isLocalPlantContentFolderKeyRW());
            string original = PnP3dContentConfig.getContentRootPath();
            // The prompt names the system variable, so the output check below expects
            // PLANTCONTENTFOLDER.
            PromptStringOptions pso = new PromptStringOptions(string.Format("Enter the new shared content folder ({0})", PnP3dContentConfig.getRootPathSysVarName()));
            // The new folder's name has a space, so without AllowSpaces the answer would end at
            // "Shared".
            pso.AllowSpaces = true;
            pso.DefaultValue = original;
            PromptResult pr = ed.GetString(pso);
            PromptKeywordOptions keyword = new PromptKeywordOptions("Copy the content to the new folder?", "Yes No");
            // The default is No and an empty answer is allowed, so the content is copied only when
            // the answer is Yes.
            keyword.Keywords.Default = "No";
            keyword.AllowNone = true;
            bool relocate = ed.GetKeywords(keyword).StringResult == "Yes";
            // Moves the setting from the current folder to the answered one, and copies the
            // content when relocate is true.
            PnP3dContentConfig.updSharedContentFolder(original, pr.StringResult, relocate);
            SystemObjects.Variables[PnP3dContentConfig.getRootPathSysVarName()].Reset();

            Assert.NotEqual(oldFolder, original);
            Assert.Equal(newFolder, PnP3dContentConfig.getContentRootPath());
            Assert.Equal("catalog", File.ReadAllText(Path.Combine(newFolder, "Pipe.pcat")));
            Assert.Contains("Enter the new shared content folder (PLANTCONTENTFOLDER): " + newFolder, HostConsole.Out.ToString());
        }

        [Fact]
        public void SpecPartsAreSelectedBySizeAndByEndTypeUnlessAllIsAsked()
        {
            SpecProject.Open(m_folder, Model);

            // Size is given as the text "4\"" and the end type as FL. "All" turns off the end-type
            // filter.
            Part[] flanged = PlacePartUtils.SelectSpecParts(SpecProject.Spec, "4\"", "FL");
            Part[] all = PlacePartUtils.SelectSpecParts(SpecProject.Spec, "4\"", "All");

            // E1 at 6" is flanged too but has the wrong size, so only the 4" E1 is selected.
            Assert.Equal(new[] { "E1" }, flanged.Select(p => p.PartFamilyID));
            Assert.Equal(new[] { "P1", "E1", "E2" }, all.Select(p => p.PartFamilyID));
            Assert.Empty(PlacePartUtils.SelectSpecParts("CS900", "4\"", "FL"));   // a spec the project lacks
            // The Imperial template gives SAE units.
            Assert.Equal(Units.SAE, PlacePartUtils.GetPipingProjectUnits());
        }

        [Fact]
        public void NonGraphicCheckConvertsWeightUnitsSkipsFilteredAndUnknownPartsAndUpdatesTheDrawingParts()
        {
            SpecProject.Open(m_folder, Model);
            // A second repository with the spec's schema stands in for the drawing's parts.
            string modelParts = Path.Combine(m_folder, "model.dcf");
            SpecProject.MakeRepository(modelParts, false);
            using (PipePartSpecification spec = PnP3dSpecCheckUpdateUtilMgd.GetSpec(SpecProject.Spec))
            using (PartsRepository model = PartsRepository.Open(modelParts))
            {
                // Parts come back in the order they were added: [0] P1 4" 10 KG, [1] E1 4" 5 KG,
                // [2] E2 4" 4 KG, [3] E1 6" 9 KG.
                Part[] specParts = spec.SelectParts("EngineeringItems", null).ToArray();
                // 10 KG × 2.2046 = 22.046 LB, so after conversion the weight matches the spec and
                // the part is not flagged.
                Part same = InModel(model, specParts[0], 22.046, "LB");      // 10 KG in the spec: the same weight
                Part heavier = InModel(model, specParts[1], 20.0, "LB");     // 5 KG in the spec: 11.023 LB
                heavier["Length"] = 3.0;                                      // Length is never checked (not a valve)
                // Its weight of 1 KG differs from the spec's 4 KG, but the Custom designation
                // excludes it from the check.
                Part custom = InModel(model, specParts[2], 1.0, "KG");
                custom["ComponentDesignation"] = "Custom";
                // No spec row has id 999, so this part is skipped as unknown.
                InModel(model, specParts[3], 1.0, "KG")["SpecRecordId"] = 999;   // not in the spec
                model.AcceptChanges();

                new SpecUIApp().Initialize();   // the plug-in's start sets up the 3D checker
                PnPSpecChecker checker = PnPSpecUIHelper.P3dSpecChecker;
                checker.ResetNonGraphicPropsCheckResult();
                Assert.True(checker.CheckNonGraphicProperties(SpecProject.Spec, spec, model));
                // Only the heavier elbow differs, so exactly one difference is counted.
                Assert.Equal(1, checker.NonGraphicPropsCount());

                checker.UpdateNonGraphicData();
                // The spec's 5 KG is written in the model part's unit: 5 × 2.2046 = 11.023 LB.
                Assert.Equal(5.0 * 2.2046, (double)model.FindPart(heavier.RowId)["Weight"], 6);
                Assert.Equal(22.046, (double)model.FindPart(same.RowId)["Weight"], 6);
                Assert.Equal(3.0, (double)model.FindPart(heavier.RowId)["Length"]);
            }
        }

        /// <summary>
        /// The spec's valve V1 (2.25 long) inserted by INTERNALPLANTINSERTPART, as the spec viewer queues it (a WPF window,
        /// not under Mono), at the end of pipe 100 (along Y) in a drawing of the piping part: it runs on along the pipe, its
        /// S1 joins the pipe's S2, and it has its row of the piping part's Valve class with the spec part's data.
        /// </summary>
        [Fact]
        public void AValveInsertedAtAPipeEndRunsOnAlongThePipeJoinsItAndGetsItsRow()
        {
            string drawing = SpecProject.Open(m_folder, Pipe100);
            DataLinksManager dlm = PlantApplication.ProjectPart("Piping").DataLinksManager;
            PnPDatabase model = dlm.GetPnPDatabase();
            // The piping part's database gets a concrete Valve class under PnPBase with Size, Spec
            // and PartFamilyId columns. Its schema is accepted before the command adds a row.
            PnPTable valves = new PnPTable("Valve", model.Tables[PnPDatabase.PnPBase], false);
            foreach (string column in new[] { "Size", "Spec", "PartFamilyId" })
                valves.Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
            model.Tables.Add(valves);
            model.AcceptSchemaChanges();
            StringWriter output = new StringWriter();
            int exit;
            using (PipePartSpecification spec = PnP3dSpecCheckUpdateUtilMgd.GetSpec(SpecProject.Spec))
            {
                // The spec needs its own Valve table under PipeRunComponent before a Valve part
                // can be added to it.
                spec.Database.Tables.Add(new PnPTable("Valve", spec.Database.Tables["PipeRunComponent"], false));
                spec.Database.AcceptSchemaChanges();
                Part v1 = SpecProject.Add(spec, "Valve", "V1", 4, "FL", 20.0, "KG");
                // This length places the valve's second port 2.25 past its first: 10 + 2.25 =
                // 12.25 on Y.
                v1["Length"] = 2.25;
                spec.AcceptChanges();
                // The helper's statics are found by name through reflection and set as the spec
                // viewer sets them before it queues the command.
                Type helper = typeof(SpecUIApp).Assembly.GetType("Autodesk.ProcessPower.PnP3dSpecUI.PnP3dSpecUIHelper");
                object insert = helper.GetField("ParameterForInsert").GetValue(null);
                insert.GetType().GetField("FileName").SetValue(insert, SpecProject.Spec);
                insert.GetType().GetField("PartType").SetValue(insert, "Valve");
                insert.GetType().GetField("SelectedPart").SetValue(insert, v1);
                helper.GetField("IsInsertCmdInternal").SetValue(null, true);
                // The single answer is the insertion point, which is the pipe's S2 at 20,10,0.
                exit = HostRunner.Program.Run(new[] { drawing, typeof(SpecUIApp).Assembly.Location, "INTERNALPLANTINSERTPART" }, new StringReader("20,10,0\n"), output);
            }

            Assert.True(exit == 0, output.ToString());
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Single requires exactly one inline asset in the current space.
                PipeInlineAsset valve = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<PipeInlineAsset>().Single();
                Assert.Equal(new[] { new Point3d(20, 10, 0), new Point3d(20, 12.25, 0) }, valve.GetPorts().Select(p => p.Position));
                PartConnection joined = valve.GetConnections().Single();
                Assert.Equal(new[] { "S1", "100", "S2" }, new[] { joined.Port, joined.OtherPartId.Handle.ToString(), joined.OtherPort });
                int row = dlm.FindAcPpRowId(valve.ObjectId);
                Assert.Equal("Valve", dlm.GetObjectClassname(row));
                // The size reads "4\"" from the spec part's 4 in, and Spec and family come from
                // the spec part.
                Assert.Equal(new[] { "4\"", "CS150", "V1" }, dlm.GetProperties(row, new StringCollection { "Size", "Spec", "PartFamilyId" }, false).Cast<string>());
            }
        }

        /// <summary>
        /// Copies a spec part's type, family, size and end type into the model with the given
        /// weight and unit. Spec and SpecRecordId point back to the spec row, which is how the
        /// checker pairs the two.
        /// </summary>
        private static Part InModel(PartsRepository model, Part specPart, double weight, string weightUnit)
        {
            Part part = SpecProject.Add(model, specPart.PartType, specPart.PartFamilyID, specPart.NominalDiameter.Value,
                (string)specPart["EndType"], weight, weightUnit);
            part["Spec"] = SpecProject.Spec;
            part["SpecRecordId"] = specPart.RowId;
            return part;
        }
    }
}
