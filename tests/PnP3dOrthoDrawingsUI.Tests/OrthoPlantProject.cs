/*
 * Builds, for tests, a plant project with an ortho part under a given folder, opens it as the
 * current project, and then makes an ortho view in the active drawing. Open has to run first,
 * because MakeView works on the current project's "Ortho" part and on the active document. Open
 * writes minimal project XML files and adds the part, backed by a SQLite file in its folder. It
 * then closes the project and reopens it from its project file. MakeView builds sheet and view
 * definitions, a box query over one model file and a paper space viewport, then creates the sheet
 * and view objects and generates the view.
 */
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnP3dOrthoDrawingsUI.Tests
{
    /// <summary>A plant project under a folder with an ortho part, opened as the current project, and a view made in its ortho drawing.</summary>
    internal static class OrthoPlantProject
    {
        /// <returns>The ortho part's folder.</returns>
        public static string Open(string root)
        {
            // This runs before any project is made, and ahead of the factory lookup for the
            // "Ortho" part further down.
            new P3dProjectPartsApplication().Initialize();
            string templateXml = Path.Combine(root, "Template", "Ortho.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(templateXml));
            // A minimal "<Project />" document gives InitializeNewContent a file to start from.
            File.WriteAllText(templateXml, "<Project />");
            OrthoProject template = new OrthoProject();
            template.InitializeNewContent(templateXml);
            // The layout is root/Plant for the plant and root/Plant/Ortho for the part, and the
            // part folder is the value returned.
            string plantFolder = Path.Combine(root, "Plant"), partFolder = Path.Combine(plantFolder, "Ortho");
            Directory.CreateDirectory(partFolder);
            File.WriteAllText(Path.Combine(partFolder, "Ortho.xml"), "<Project />");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            // The part's database is the SQLite file Ortho.dcf inside the part folder.
            link.Add("Data Source", Path.Combine(partFolder, "Ortho.dcf"));
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", "");
            plant.CreateProjectPart("Ortho", PnPProjectPartFactoryRegistry.GetFactory("Ortho"), new CreateProjectSettings
            {
                Name = "Orthos", ProjectFolder = partFolder, DrawingFolder = Path.Combine(partFolder, "Orthos"), Template = template, DatabaseLink = link,
            });
            // The project is closed and reopened from its project file through PlantApplication,
            // so that it becomes the current project that later calls work on.
            plant.Close();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));
            return partFolder;
        }

        /// <summary>
        /// Makes the view of the model in the active ortho drawing the way PlantOrthoView.CreateOrthoView does once its
        /// dialogs are answered, through 022's UIUtils: the ortho drawing joins the ortho part, the view (of that view
        /// type, scale, centre and size) shows the model inside the box, in a paper space viewport of the view's size.
        /// </summary>
        public static void MakeView(string modelFile, string name, string viewType, double scale, Point3d center, double width, double height, Point3d boxMin, Point3d boxMax)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // Each setup step is asserted, so a failing step stops the test where it happens
            // instead of surfacing later as a wrong view.
            Assert.True(PnPProjectUtils.cchNewProjectDwgRun("Ortho", false));
            Assert.True(UIUtils.GetDwgSheetFromOrthoDwg(db, out IDwgSheetDef sheetDef));
            IDwgSheetDefs sheetDefs = UIUtils.OrthoDwgSheetDefs;
            // The view type name picks the view and up directions, and the identity matrix leaves
            // model coordinates unchanged.
            UIUtils.GetViewVectors(UIUtils.GetViewTypeFromName(viewType), Matrix3d.Identity, out Vector3d viewDir, out Vector3d upDir);
            Assert.True(UIUtils.CreateDwgViewDef(sheetDef, name, sheetDefs, scale, viewDir, upDir, center, width, height, out IDwgViewDef viewDef));
            Assert.True(UIUtils.CreateDwgQueryByBox(viewDef, sheetDefs, boxMin, boxMax, out IDwgQueryByBox query));
            // The query reads only the given model file, placed with no transform.
            query.ModelFiles = new[] { new ModelFile(modelFile, Matrix3d.Identity) };
            // Both definitions are added to their collections before the viewport and sheet
            // objects are created from them.
            sheetDefs.Add(sheetDef);
            sheetDef.DwgViewDefs.Add(viewDef);
            ObjectId viewportId;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var paperSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockPaperSpaceId(db), OpenMode.ForWrite);
                // The viewport sits at the fixed paper point 100,100, at the view's width and
                // height, at scale 1.
                var viewport = new Viewport { CenterPoint = new Point3d(100, 100, 0), Width = width, Height = height, CustomScale = 1, ViewTarget = new Point3d(0, 0, 0) };
                viewportId = paperSpace.AppendEntity(viewport);
                tr.AddNewlyCreatedDBObject(viewport, true);
                // The commit puts the viewport in the database before CreateDwgView is given its
                // id.
                tr.Commit();
            }
            Assert.True(UIUtils.CreateDwgSheet(db, out IDwgSheet sheet));
            Assert.True(UIUtils.CreateDwgView(sheet, name, viewportId, out IDwgView view));
            IDwgSetClipper clipper = Dwg2dGen.NewDwgSetClipper(viewDef, UIUtils.GetClipInlateBy());
            // This generates the named view from the sheet definition in the ortho part, with
            // empty name lists, a zero offset vector and the view definition's direction.
            UIUtils.CreateOrUpdateOrthoView(null, sheetDef, name, UIUtils.OrthoProjectPart, false, false, clipper, 0, new StringCollection(), new StringCollection(), null, new Vector3d(0, 0, 0), 0, viewDef.ViewDirection, null);
        }
    }
}
