/*
 * Ortho sheets are found by matching a drawing's file name against the ortho part's sheet
 * definitions, and views are found by name within a sheet. A view type name becomes a
 * Commands.ViewType, then view and up vectors, then a paper size; these feed the view parameters
 * and the view definition. CreateOrUpdateOrthoView asks the generator for lines, replaces the
 * view's earlier entities with them in one transaction, and then records the view's settings on
 * the sheet. IsDocOpen resolves file names to open documents; GetExtents, OpenDocument and the
 * view lookups rely on it to prefer an open document over the file on disk. Scales come from a
 * fixed list and are matched by name or by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// The ortho drawings' shared helpers: view names and directions, the ortho part and its sheet definitions, the
    /// sheets and views of ortho drawings and their viewports, the view generation (model edges projected and clipped
    /// through Dwg2dGen into the ortho drawing's model space, seen through the view's paper space viewport), scales,
    /// extents of model drawings, documents.
    /// </summary>
    public static partial class UIUtils
    {
        /// <summary>
        /// GetExistingViewport treats Unknown and Create differently from the other kinds: only
        /// those two accept a viewport that shows no ortho view yet.
        /// </summary>
        public enum EditType { Unknown, Create, Edit, Update, Delete, Validate, Zoom, Adjacent, SingleLine, INS }

        /// <summary>
        /// GetGlobalViewName returns these names, and GetViewTypeFromName reads them back in any
        /// letter case.
        /// </summary>
        public const string s_TopView = "Top";
        public const string s_BottomView = "Bottom";
        public const string s_FrontView = "Front";
        public const string s_BackView = "Back";
        public const string s_LeftView = "Left";
        public const string s_RightView = "Right";
        public const string s_NWView = "NW";
        public const string s_NEView = "NE";
        public const string s_SWView = "SW";
        public const string s_SEView = "SE";
        /// <summary>
        /// GetScaleFromName turns this name into 1.0.
        /// </summary>
        public const string s_DefaultScaleName = "1:1";

        /// <summary>Raised to tell the project manager about ortho drawing changes (views made, updated, deleted).</summary>
        public static NotifyPMEventHandler s_NotifyPMHandler;

        /// <summary>
        /// The same characters that HasSpecialCharacters checks.
        /// </summary>
        private static readonly char[] s_illegalChars = "<>/\\\":;?*|,=`".ToCharArray();

        // ---- the ortho part and its sheet definitions ----

        public static OrthoProject OrthoProjectPart => PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Ortho"] as OrthoProject;

        /// <summary>
        /// Null when there is no current project or it has no ortho part.
        /// </summary>
        public static IDwgSheetDefs OrthoDwgSheetDefs => OrthoProjectPart?.DwgSheetDefinitions;

        /// <summary>
        /// Only the file name part is compared, without letter case, against each definition's
        /// DwgName and its DwgPath's file name. For example, "C:\a\Sheet1.dwg" matches a definition
        /// named "Sheet1.dwg". The first match wins, so two sheets with the same file name in
        /// different folders resolve to the first one.
        /// </summary>
        public static bool GetDwgSheetFromOrthoDrawingName(string dwgName, out IDwgSheetDef sheetDef)
        {
            sheetDef = null;
            IDwgSheetDefs defs = OrthoDwgSheetDefs;
            if (defs == null || string.IsNullOrEmpty(dwgName))
                return false;
            string name = Path.GetFileName(dwgName);
            sheetDef = defs.FirstOrDefault(s => string.Equals(s.DwgName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(s.DwgPath ?? string.Empty), name, StringComparison.OrdinalIgnoreCase));
            return sheetDef != null;
        }

        public static bool GetDwgSheetFromOrthoDwg(Database db, out IDwgSheetDef sheetDef) => GetDwgSheetFromOrthoDrawingName(db.Filename, out sheetDef);

        /// <summary>
        /// The sheet is looked up from the active document's file name.
        /// </summary>
        public static bool GetDwgSheetFromOrthoView(PlantOrthoView view, out IDwgSheetDef sheetDef)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            sheetDef = null;
            return doc != null && GetDwgSheetFromOrthoDwg(doc.Database, out sheetDef);
        }

        /// <summary>Whether the sheet's drawing is at the part's latest drawing version.</summary>
        public static bool ValidateOrthoDwgSheetVersion(Project orthoPart, IDwgSheetDef sheetDef)
        {
            // Anything other than an ortho part, or a missing sheet, passes; only a known sheet of
            // an ortho part can fail the version check.
            OrthoProject ortho = orthoPart as OrthoProject;
            return ortho == null || sheetDef == null || ortho.IsLatestDwgSheetVersion(sheetDef);
        }

        public static bool GetViewDefByViewName(string viewName, IDwgSheetDef sheetDef, out IDwgViewDef viewDef)
        {
            // View names are matched without letter case.
            viewDef = sheetDef == null ? null : sheetDef.DwgViewDefs.AsArray().FirstOrDefault(v => string.Equals(v.ViewName, viewName, StringComparison.OrdinalIgnoreCase));
            return viewDef != null;
        }

        public static bool DoesViewNameExistInDwgSheet(IDwgSheetDef sheetDef, string viewName) => GetViewDefByViewName(viewName, sheetDef, out _);

        public static bool DoesViewNameExist(string viewName, string sheetName)
        {
            return GetDwgSheetFromOrthoDrawingName(sheetName, out IDwgSheetDef sheetDef) && DoesViewNameExistInDwgSheet(sheetDef, viewName);
        }

        /// <summary>
        /// Fails when the sheet or the view is unknown, or when a view of the new name exists.
        /// Because names are matched without letter case, renaming "View1" to "VIEW1" fails too.
        /// </summary>
        public static bool RenameExistingView(string sheetName, string viewName, string newName)
        {
            if (!GetDwgSheetFromOrthoDrawingName(sheetName, out IDwgSheetDef sheetDef) || !GetViewDefByViewName(viewName, sheetDef, out IDwgViewDef viewDef) || DoesViewNameExistInDwgSheet(sheetDef, newName))
                return false;
            viewDef.ViewName = newName;
            // Persists the new name through the part's sheet definitions; without this the change
            // stays in memory only.
            OrthoDwgSheetDefs.AcceptChanges();
            return true;
        }

        /// <summary>A view name not yet used in the active ortho drawing ("View1", "View2" ...).</summary>
        public static string GenerateViewName()
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            IDwgSheet sheet = doc == null ? null : Dwg2dDbx.GetSheet(doc.Database);
            // A name counts as used when the sheet has a viewport for it. With "View1" and "View2"
            // used, the loop returns "View3". If "View2" is used but "View1" is free, it returns
            // "View1". With no active document or sheet it returns "View1" at once.
            for (int i = 1; ; i++)
            {
                string name = "View" + i.ToString(CultureInfo.InvariantCulture);
                if (sheet == null || sheet.GetViewportId(name).IsNull)
                    return name;
            }
        }

        /// <summary>
        /// Unlike HasSpecialCharacters, a null or empty name counts as illegal here.
        /// </summary>
        public static bool DoesContainIllegalChars(string name) => string.IsNullOrEmpty(name) || name.IndexOfAny(s_illegalChars) >= 0;

        /// <summary>
        /// Both overloads compare without letter case and give false for a null list.
        /// </summary>
        public static bool ItContains(List<string> names, string name) => names != null && names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

        public static bool ItContains(StringCollection names, string name) => names != null && names.Cast<string>().Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

        // ---- view names and directions ----

        public static Commands.ViewType GetViewTypeFromName(string name)
        {
            // Null is read as empty and gives Unknown. "Current" maps to ViewType.View.
            switch ((name ?? string.Empty).ToUpperInvariant())
            {
                case "TOP": return Commands.ViewType.Top;
                case "BOTTOM": return Commands.ViewType.Bottom;
                case "FRONT": return Commands.ViewType.Front;
                case "BACK": return Commands.ViewType.Back;
                case "LEFT": return Commands.ViewType.Left;
                case "RIGHT": return Commands.ViewType.Right;
                case "NW": return Commands.ViewType.NW;
                case "NE": return Commands.ViewType.NE;
                case "SW": return Commands.ViewType.SW;
                case "SE": return Commands.ViewType.SE;
                case "CURRENT": return Commands.ViewType.View;
                default: return Commands.ViewType.Unknown;
            }
        }

        public static string GetGlobalViewName(Commands.ViewType viewType)
        {
            switch (viewType)
            {
                case Commands.ViewType.Top: return s_TopView;
                case Commands.ViewType.Bottom: return s_BottomView;
                case Commands.ViewType.Front: return s_FrontView;
                case Commands.ViewType.Back: return s_BackView;
                case Commands.ViewType.Left: return s_LeftView;
                case Commands.ViewType.Right: return s_RightView;
                case Commands.ViewType.NW: return s_NWView;
                case Commands.ViewType.NE: return s_NEView;
                case Commands.ViewType.SW: return s_SWView;
                case Commands.ViewType.SE: return s_SEView;
                case Commands.ViewType.View: return s_CurrentView;
                // Unknown gives an empty string.
                default: return string.Empty;
            }
        }

        public static string GetGlobalViewName(string viewType) => GetGlobalViewName(GetViewTypeFromName(viewType));

        /// <summary>
        /// Round trips through the view type, so the result is the canonical name: "front" gives
        /// "Front", and an unknown name gives "".
        /// </summary>
        public static string GetDisplayViewName(string viewType) => GetGlobalViewName(GetViewTypeFromName(viewType));

        /// <summary>
        /// The direction a view looks from (towards the viewer, in the cube's frame given by the transformation) and
        /// the view's up direction.
        /// </summary>
        public static void GetViewVectors(Commands.ViewType viewType, Matrix3d transformation, out Vector3d viewDir, out Vector3d upDir)
        {
            // Top, View and any unlisted type fall to the default: looking from +z with y up. The
            // four corner views look along the diagonal; NE, for example, looks along (1,1,1)/√3 ≈
            // (0.577,0.577,0.577).
            Vector3d x = Vector3d.XAxis, y = Vector3d.YAxis, z = Vector3d.ZAxis;
            switch (viewType)
            {
                case Commands.ViewType.Bottom: viewDir = -z; upDir = -y; break;
                case Commands.ViewType.Front: viewDir = -y; upDir = z; break;
                case Commands.ViewType.Back: viewDir = y; upDir = z; break;
                case Commands.ViewType.Left: viewDir = -x; upDir = z; break;
                case Commands.ViewType.Right: viewDir = x; upDir = z; break;
                case Commands.ViewType.NW: viewDir = (-x + y + z).GetNormal(); upDir = z; break;
                case Commands.ViewType.NE: viewDir = (x + y + z).GetNormal(); upDir = z; break;
                case Commands.ViewType.SW: viewDir = (-x - y + z).GetNormal(); upDir = z; break;
                case Commands.ViewType.SE: viewDir = (x - y + z).GetNormal(); upDir = z; break;
                default: viewDir = z; upDir = y; break;
            }
            // Normalised again after the transform, so a transformation that scales still yields
            // unit vectors.
            viewDir = viewDir.TransformBy(transformation).GetNormal();
            upDir = upDir.TransformBy(transformation).GetNormal();
        }

        /// <summary>
        /// The paper size of a view of the cube (length along x, width along y, height along z) at the scale: the
        /// cube's extent across and up the view plane, and its depth along the view direction.
        /// </summary>
        public static void GetViewportData(Commands.ViewType viewType, Matrix3d cubeToWorld, Vector3d viewDir, Vector3d upDir, double length, double width, double height, double scale,
            out double viewportWidth, out double viewportHeight, out double viewportDepth)
        {
            // The three cube edges as world vectors, each as long as its side.
            Vector3d[] edges = { Vector3d.XAxis.TransformBy(cubeToWorld) * length, Vector3d.YAxis.TransformBy(cubeToWorld) * width, Vector3d.ZAxis.TransformBy(cubeToWorld) * height };
            // The screen's rightward direction. For Top (up y, view z), y × z is x; for Front (up
            // z, view -y), it is x as well.
            Vector3d right = upDir.CrossProduct(viewDir).GetNormal();
            // Each extent is the sum of the absolute projections of the three edges, which is the
            // size of the box's outline along that axis. For example, a Front view of an unrotated
            // cube with length 10, width 4 and height 6 at scale 0.5 gives across 10 and up 6, so
            // the viewport is 5 by 3; the depth is 4.
            double across = edges.Sum(e => Math.Abs(e.DotProduct(right)));
            double up = edges.Sum(e => Math.Abs(e.DotProduct(upDir)));
            // The depth stays in model units and is not multiplied by the scale.
            viewportDepth = edges.Sum(e => Math.Abs(e.DotProduct(viewDir)));
            viewportWidth = across * scale;
            viewportHeight = up * scale;
        }

        /// <summary>The ribbon's view: the current view type (settings), its vectors and the viewport size of the current ortho cube.</summary>
        public static void GetViewportDataForRibbon(double scale, out double viewportWidth, out double viewportHeight, out double viewportDepth,
            out Commands.ViewType viewType, out string strViewType, out Vector3d viewDir, out Vector3d upVector)
        {
            P3dUI.UISettings settings = new P3dUI.UISettings();
            // An empty setting falls back to the Top view.
            strViewType = string.IsNullOrEmpty(settings.OrthoView) ? s_TopView : settings.OrthoView;
            viewType = GetViewTypeFromName(strViewType);
            // The vectors use the identity transform; only the sizes below use the cube's
            // transformation.
            GetViewVectors(viewType, Matrix3d.Identity, out viewDir, out upVector);
            PlantOrthoView orthoView = Commands.OrthoView;
            PlantOrthoCube cube = orthoView == null ? null : orthoView.OrthoCube;
            // Without a current view or cube, the sizes are zero, but the view type and vectors
            // are still set.
            if (cube == null)
            {
                viewportWidth = viewportHeight = viewportDepth = 0;
                return;
            }
            GetViewportData(viewType, cube.Transformation, viewDir, upVector, cube.Length, cube.Width, cube.Height, scale, out viewportWidth, out viewportHeight, out viewportDepth);
        }

        /// <summary>The view parameters of a view: eye on the view direction from the insertion point, clip planes half the depth away.</summary>
        public static void CreateViewParams(Vector3d viewDir, Vector3d upVector, double viewportDepth, Point3d ptIns, double viewportWidth, double viewportHeight, out IDwgViewDef.ViewParams viewParams)
        {
            // The eye sits a whole depth out along the view direction, and the clip values are
            // half the depth either way. For example, a depth of 4 places the eye 4 units from the
            // insertion point, with clip values of 2 and -2.
            viewParams = new IDwgViewDef.ViewParams
            {
                m_eyePoint = ptIns + viewDir.GetNormal() * viewportDepth,
                m_viewDirection = viewDir,
                m_upVector = upVector,
                m_frontClip = viewportDepth / 2,
                m_backClip = -viewportDepth / 2,
                m_width = viewportWidth,
                m_height = viewportHeight,
                m_centerPoint = ptIns,
            };
        }

        public static bool CreateDwgViewDef(IDwgSheetDef sheetDef, string viewName, IDwgSheetDefs sheetDefs, double viewportDepth, Vector3d viewDir, Vector3d upVector, Point3d ptIns,
            double viewportWidth, double viewportHeight, out IDwgViewDef viewDef)
        {
            CreateViewParams(viewDir, upVector, viewportDepth, ptIns, viewportWidth, viewportHeight, out IDwgViewDef.ViewParams viewParams);
            // Null from the factory is reported as false.
            viewDef = Dwg2dDef.NewViewDef(sheetDefs, viewName, ref viewParams);
            return viewDef != null;
        }

        /// <summary>A box query over the box between the points (axis aligned).</summary>
        public static bool CreateDwgQueryByBox(IDwgViewDef viewDef, IDwgSheetDefs sheetDefs, Point3d minPt, Point3d maxPt, out IDwgQueryByBox query)
        {
            // The box has its corner at minPt and spans the X and Y differences as its axes. Its
            // height is the Z span, kept at 1e-6 or more so that a flat box still has a height.
            Point3d origin = minPt;
            Vector3d xAxis = new Vector3d(maxPt.X - minPt.X, 0, 0), yAxis = new Vector3d(0, maxPt.Y - minPt.Y, 0);
            query = Dwg2dDef.NewQueryByBox(sheetDefs, ref origin, ref xAxis, ref yAxis, Math.Max(maxPt.Z - minPt.Z, 1e-6), 0);
            if (query == null)
                return false;
            // The query is attached to the view definition only when it was created.
            viewDef.DwgQuery = query;
            return true;
        }

        /// <summary>A named view configuration (cube, scale and view) of the sheet definitions; false when the name is taken.</summary>
        public static bool CreateViewConfig(IDwgSheetDefs sheetDefs, string name, Point3d origin, double length, double width, double height, string scale, string orthoView, out IDwgViewConfiguration viewConfig)
        {
            viewConfig = null;
            // The name is checked first, so an existing configuration is never replaced.
            if (sheetDefs.ViewConfigurations.Contains(name))
                return false;
            viewConfig = Dwg2dDef.NewViewConfiguration(sheetDefs, name);
            viewConfig.LowerLeft = origin;
            viewConfig.Length = length;
            viewConfig.Width = width;
            viewConfig.Height = height;
            viewConfig.Scale = scale;
            viewConfig.OrthoView = orthoView;
            // Saves the new configuration together with its values.
            sheetDefs.AcceptChanges();
            return true;
        }

        public static double GetClipInlateBy() => 0.0;

        /// <summary>The ortho cube kept for a view of the drawing (the view's clip solid); null when none.</summary>
        public static Solid3d GetClipSolid(Database db, string viewName)
        {
            // The solid comes from the current ortho view's cube box, read in that box's own
            // database.
            PlantOrthoView orthoView = Commands.OrthoView;
            if (orthoView == null || orthoView.OrthoCube == null || orthoView.OrthoCube.BoxId.IsNull)
                return null;
            using (OpenCloseTransaction tr = orthoView.OrthoCube.BoxId.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(orthoView.OrthoCube.BoxId, OpenMode.ForRead) as Solid3d;
        }

        /// <summary>The model files of the drawings (but the unloaded ones) and their combined extents.</summary>
        public static void UpdateFileCollectionWithXrefs(StringCollection dwg3dFiles, List<PnPProjectFile> unloadedXrefs, ref ArrayList refFileList, out Extents3d extents)
        {
            // Each file is wrapped as a model file with the identity transform.
            UpdateFileCollectionWithXrefs(dwg3dFiles.Cast<string>().Select(f => new ModelFile(f, Matrix3d.Identity)).ToArray(), unloadedXrefs, ref refFileList, out extents);
        }

        public static void UpdateFileCollectionWithXrefs(ModelFile[] modelFiles, List<PnPProjectFile> unloadedXrefs, ref ArrayList refFileList, out Extents3d extents)
        {
            // With no file that has extents, the default Extents3d is returned.
            extents = new Extents3d();
            bool first = true;
            StringCollection unloaded = FileNames(unloadedXrefs);
            foreach (ModelFile modelFile in modelFiles)
            {
                string file = modelFile.ModelFileName;
                // Unloaded files are skipped by an exact, letter-case-sensitive comparison of
                // strings.
                if (unloaded.Contains(file))
                    continue;
                // A file is listed even when its extents cannot be read; only the combined extents
                // leave it out.
                refFileList.Add(modelFile);
                if (GetExtents(file, out Extents3d fileExtents))
                {
                    // The first readable file sets the extents, and every later one only grows
                    // them.
                    if (first)
                        extents = fileExtents;
                    else
                        extents.AddExtents(fileExtents);
                    first = false;
                }
            }
        }

        private static StringCollection FileNames(List<PnPProjectFile> files)
        {
            StringCollection names = new StringCollection();
            if (files != null)
                names.AddRange(files.Select(f => f.AbsoluteFileName).Where(n => n != null).ToArray());
            return names;
        }

        /// <summary>The extents of a drawing file's model space (its open document's when it is open).</summary>
        public static bool GetExtents(string fileName, out Extents3d extents)
        {
            extents = new Extents3d();
            Database db = null;
            bool dispose = false;
            // An open document's database is used, so its unsaved edits count. Otherwise the file
            // is read from disk, and with neither the method returns false.
            if (IsDocOpen(fileName, out Document doc))
                db = doc.Database;
            else if (File.Exists(fileName))
            {
                db = new Database(false, true);
                db.ReadDwgFile(fileName, FileShare.Read, true, null);
                dispose = true;
            }
            if (db == null)
                return false;
            try
            {
                bool found = false;
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                    foreach (ObjectId id in modelSpace)
                    {
                        if (!(tr.GetObject(id, OpenMode.ForRead) is Entity entity))
                            continue;
                        Extents3d entityExtents;
                        // An entity whose extents throw is skipped, so that entity alone cannot
                        // fail the whole drawing.
                        try { entityExtents = entity.GeometricExtents; }
                        catch (Autodesk.AutoCAD.Runtime.Exception) { continue; }
                        if (!found)
                            extents = entityExtents;
                        else
                            extents.AddExtents(entityExtents);
                        found = true;
                    }
                }
                // An empty model space, or one whose entities all throw, gives false.
                return found;
            }
            finally
            {
                // Only a database read here is disposed; an open document's database is left to
                // its document.
                if (dispose)
                    db.Dispose();
            }
        }

        /// <summary>The project's model files behind a view's query, resolved to this machine.</summary>
        public static ModelFile[] GetResolvedRefModels(IDwgViewDef viewDef, bool bResolve)
        {
            // With bResolve false every file of the query is returned; with true, only files
            // present on disk.
            return viewDef.DwgQuery == null ? new ModelFile[0] : viewDef.DwgQuery.ModelFiles.Where(f => !bResolve || File.Exists(f.ModelFileName)).ToArray();
        }

        /// <summary>The model files of the view that are not on this machine, one a line; empty when none.</summary>
        public static string GetMissingModels(IDwgViewDef viewDef)
        {
            // File names without folders, joined by "\n", for example "a.dwg\nb.dwg".
            return viewDef.DwgQuery == null ? string.Empty : string.Join("\n", viewDef.DwgQuery.ModelFiles.Where(f => !File.Exists(f.ModelFileName)).Select(f => Path.GetFileName(f.ModelFileName)));
        }

        /// <summary>True when each model file is on this machine (nothing is downloaded here).</summary>
        public static bool DownloadReferenceDwgsToLocalWorkspace(StringCollection files) => files.Cast<string>().All(File.Exists);

        /// <summary>Whether a model drawing open in the editor has unsaved changes (then the view would miss them).</summary>
        public static bool ValidateRefModelSaveState(string fileName)
        {
            // A drawing that is not open counts as saved. When it is open, DBMOD must be 0.
            return !IsDocOpen(fileName, out Document doc) || Convert.ToInt16(AcadApp.GetSystemVariable("DBMOD"), CultureInfo.InvariantCulture) == 0;
        }

        // ---- sheets, views, viewports ----

        public static bool CreateDwgSheet(Database db, out IDwgSheet sheet)
        {
            sheet = Dwg2dDbx.GetSheet(db);
            // Writes the view list only when the drawing has none, which makes it an ortho drawing
            // from then on. The result reports whether GetSheet returned a sheet.
            if (!Dwg2dDbx.IsDwg2dSheetDwg(db))
                Dwg2dDbx.WriteViewList(db);
            return sheet != null;
        }

        public static bool CreateDwgView(IDwgSheet sheet, string viewName, ObjectId viewportId, out IDwgView view)
        {
            // True only when the sheet has a view of that name after the add.
            Dwg2dDbx.AddView(sheet, viewName, viewportId);
            view = sheet.GetView(viewName);
            return view != null;
        }

        /// <summary>
        /// Generates the view into the ortho drawing: the view's earlier entities are erased, the model's edges (seen
        /// along the view direction, clipped to the view box, placed by the offset and rotation) are added to model
        /// space tagged with the view and their model objects, and the view's paper space viewport looks at them.
        /// </summary>
        public static void CreateOrUpdateOrthoView(PlantOrthoView orthoView, IDwgSheetDef sheetDef, string viewName, Project orthoPart, bool bSilent, bool isUpdate, IDwgSetClipper clipper,
            double viewportRotation, StringCollection frozenLayers, StringCollection offLayers, List<PnPProjectFile> unloadedXrefs, Vector3d offset, double rotation, Vector3d viewDirection, object wayPoint)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // The generator receives the names of the unloaded files, along with the view's
            // offset, rotation and layer lists.
            IDwgGenerator generator = Dwg2dGen.NewDwgGenerator(orthoPart, sheetDef, viewName, true, isUpdate, clipper, viewportRotation, frozenLayers, offLayers, FileNames(unloadedXrefs), offset, rotation);
            List<Line> lines = generator.Generate();
            // Makes sure the drawing has a view list before the view is looked up.
            CreateDwgSheet(db, out IDwgSheet sheet);
            IDwgView view = sheet.GetView(viewName);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The old entities are erased in the same transaction that adds the new lines, so
                // the commit replaces them together.
                if (view != null)
                    foreach (ObjectId id in view.DwgRepresentations)
                        tr.GetObject(id, OpenMode.ForWrite).Erase();
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                foreach (Line line in lines)
                {
                    // Gives each line the drawing's current defaults before it is appended.
                    line.SetDatabaseDefaults(db);
                    modelSpace.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                }
                tr.Commit();
            }
            // A new view is registered after the lines are committed, with whatever viewport id
            // the sheet holds for the name.
            if (view == null)
            {
                ObjectId viewportId = sheet.GetViewportId(viewName);
                CreateDwgView(sheet, viewName, viewportId, out view);
            }
            view.Offset = offset;
            view.Rotation = rotation;
            view.FrozenLayers = frozenLayers;
            view.OffLayers = offLayers;
            view.UnloadedXrefs = FileNames(unloadedXrefs);
            // The definition's query-related ids are cached; when no view definition has that
            // name, null is passed.
            sheetDef.CacheDwgQueryRelatedIds(GetViewDefByViewName(viewName, sheetDef, out IDwgViewDef viewDef) ? viewDef : null);
            OrthoDwgSheetDefs?.AcceptChanges();
            // The message reports the view name and the number of lines, for example "View1: 120
            // lines.".
            if (!bSilent)
                doc.Editor.WriteMessage("\n" + string.Format(CultureInfo.InvariantCulture, "{0}: {1} lines.", viewName, lines.Count));
        }

        /// <summary>Whether the view's model changed since it was made (a model file newer than the drawing) or its model is gone.</summary>
        public static bool DoesViewNeedUpdate(IDwgSheet sheet, IDwgViewDef viewDef, out bool hasModel, out bool modelChanged, out bool viewChanged)
        {
            // A view without a query has no model files, so hasModel is false and the view needs
            // an update.
            ModelFile[] files = viewDef.DwgQuery == null ? new ModelFile[0] : viewDef.DwgQuery.ModelFiles;
            hasModel = files.Length > 0 && files.All(f => File.Exists(f.ModelFileName));
            // A sheet file that is missing gives the minimum date, so every existing model file
            // then counts as changed. Otherwise, with the drawing saved at 10:00 and a model
            // written at 10:05, modelChanged is true.
            DateTime made = File.Exists(sheet.DwgDatabase.Filename) ? File.GetLastWriteTimeUtc(sheet.DwgDatabase.Filename) : DateTime.MinValue;
            modelChanged = files.Any(f => File.Exists(f.ModelFileName) && File.GetLastWriteTimeUtc(f.ModelFileName) > made);
            // A view whose viewport is gone from the sheet counts as changed.
            viewChanged = sheet.GetViewportId(viewDef.ViewName).IsNull;
            return !hasModel || modelChanged || viewChanged;
        }

        /// <summary>The entities drawn for a view of the ortho drawing (open, or read from its file).</summary>
        public static void GetOrthoEntityListInView(string dwgName, string viewName, out List<ObjectId> entityList)
        {
            entityList = new List<ObjectId>();
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // The named drawing is used when it is open; otherwise the active document's drawing
            // is.
            Database db = IsDocOpen(dwgName, out Document open) ? open.Database : doc?.Database;
            // An unknown view leaves the list empty.
            IDwgView view = db == null ? null : Dwg2dDbx.GetSheet(db).GetView(viewName);
            if (view != null)
                entityList.AddRange(view.DwgRepresentations.Cast<ObjectId>());
        }

        /// <summary>Redraws the ortho annotations of the drawing (when it is open).</summary>
        public static void RefreshAnnosIntheDwg(string dwgName)
        {
            if (IsDocOpen(dwgName, out Document doc))
                OrthoAnnotationUtils.RefreshAnnos(doc.Database);
        }

        /// <summary>Makes the view's viewport current (its number in CVPORT).</summary>
        public static void SetVportSysVars(Database db, string viewName)
        {
            ObjectId viewportId = Dwg2dDbx.GetSheet(db).GetViewportId(viewName);
            // A null or erased viewport leaves CVPORT as it is.
            if (!viewportId.IsNull && !viewportId.IsErased)
            {
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    AcadApp.SetSystemVariable("CVPORT", (short)((Viewport)tr.GetObject(viewportId, OpenMode.ForRead)).Number);
            }
        }

        /// <summary>
        /// A viewport of the active ortho drawing the user picks (one answer: its handle), with its width, height,
        /// scale and centre; false when none is picked or it shows no ortho view (editing kinds).
        /// </summary>
        public static bool GetExistingViewport(out ObjectId viewportId, out double width, out double height, out double scale, out Point3d center, EditType editType)
        {
            viewportId = ObjectId.Null;
            width = height = scale = 0;
            center = Point3d.Origin;
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Enter is allowed; it ends the prompt with a status other than OK, so the method
            // returns false.
            PromptEntityOptions options = new PromptEntityOptions("\nSelect an ortho viewport: ");
            options.AddAllowedClass(typeof(Viewport), false);
            options.AllowNone = true;
            PromptEntityResult result = doc.Editor.GetEntity(options);
            if (result.Status != PromptStatus.OK)
                return false;
            // Apart from Unknown and Create, every edit kind needs the picked viewport to carry a
            // view name on the sheet.
            if (editType != EditType.Unknown && editType != EditType.Create && Dwg2dDbx.GetSheet(doc.Database).GetViewName(result.ObjectId) == null)
                return false;
            viewportId = result.ObjectId;
            // The viewport's values come from IsValidViewpport, which also decides the result.
            return IsValidViewpport(viewportId, out width, out height, out scale, out center);
        }

        /// <summary>
        /// Zeros and the origin are returned when the id is null, erased or not a viewport.
        /// </summary>
        public static bool IsValidViewpport(ObjectId viewportId, out double width, out double height, out double scale, out Point3d center)
        {
            width = height = scale = 0;
            center = Point3d.Origin;
            if (viewportId.IsNull || viewportId.IsErased)
                return false;
            using (OpenCloseTransaction tr = viewportId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                if (!(tr.GetObject(viewportId, OpenMode.ForRead) is Viewport viewport))
                    return false;
                width = viewport.Width;
                height = viewport.Height;
                scale = viewport.CustomScale;
                center = viewport.CenterPoint;
                return true;
            }
        }

        /// <summary>The ortho viewports of the active drawing the user selects.</summary>
        public static HashSet<ObjectId> SelectViewports(EditType editType)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            PromptSelectionResult result = doc.Editor.GetSelection();
            // A cancelled selection gives null, not an empty set.
            if (result.Status != PromptStatus.OK)
                return null;
            IDwgSheet sheet = Dwg2dDbx.GetSheet(doc.Database);
            // Only objects that carry a view name on the sheet are kept, so the set can be empty.
            return new HashSet<ObjectId>(result.Value.GetObjectIds().Where(id => sheet.GetViewName(id) != null));
        }

        public static void HighlightViewport(ObjectId viewportId)
        {
            using (OpenCloseTransaction tr = viewportId.Database.TransactionManager.StartOpenCloseTransaction())
                ((Entity)tr.GetObject(viewportId, OpenMode.ForRead)).Highlight();
        }

        /// <summary>Lets the viewports' scale change (unlocks display locking); isBreakDown tells whether any was locked.</summary>
        public static bool UnlockViewportScale(bool bUnlock, out bool isBreakDown)
        {
            // Fails only without an active document; otherwise every viewport listed for the
            // drawing is set.
            isBreakDown = false;
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in Dwg2dDbx.ViewportIds(doc.Database))
                {
                    Viewport viewport = (Viewport)tr.GetObject(id, OpenMode.ForWrite);
                    // Records whether any viewport was locked before the change.
                    isBreakDown |= viewport.Locked;
                    // Unlocks when bUnlock is true and locks every viewport when it is false.
                    viewport.Locked = !bUnlock;
                }
                tr.Commit();
            }
            return true;
        }

        /// <summary>
        /// TILEMODE 0 means a layout is shown. CVPORT 1 is the paper space viewport, so a number
        /// above 1 means the user is working inside a floating viewport.
        /// </summary>
        public static bool IsMSpaceActive() => Convert.ToInt16(AcadApp.GetSystemVariable("TILEMODE"), CultureInfo.InvariantCulture) == 0 && Convert.ToInt16(AcadApp.GetSystemVariable("CVPORT"), CultureInfo.InvariantCulture) > 1;

        /// <summary>Whether a layout (paper space) is current in the drawing.</summary>
        public static bool IsPaperSpace(Database db) => !string.Equals(Convert.ToString(AcadApp.GetSystemVariable("CTAB"), CultureInfo.InvariantCulture), "Model", StringComparison.OrdinalIgnoreCase);

        /// <summary>The current layout's paper size (LIMMAX - LIMMIN of paper space; the sheet's size otherwise).</summary>
        public static void GetCurrentLayoutSize(out double width, out double height)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // The paper space extents PEXTMIN and PEXTMAX are used only when max X exceeds min X.
            // Otherwise, as with an empty paper space, the fixed size is used: width 420 and
            // height 297.
            Extents3d extents = doc.Database.Pextmax.X > doc.Database.Pextmin.X ? new Extents3d(doc.Database.Pextmin, doc.Database.Pextmax) : new Extents3d(Point3d.Origin, new Point3d(420, 297, 0));
            width = extents.MaxPoint.X - extents.MinPoint.X;
            height = extents.MaxPoint.Y - extents.MinPoint.Y;
        }

        /// <summary>
        /// The system variable is written as a short.
        /// </summary>
        public static void SetOrthoEditing(int value) => AcadApp.SetSystemVariable("PLANTORTHOEDITING", (short)value);

        public static void ShowCancelWarningMsg()
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Writes nothing when there is no active document.
            doc?.Editor.WriteMessage("\n" + LocalResources.IDS_PROGRESS_CANCELLING);
        }

        /// <summary>How proxy graphics are shown (PROXYSHOW).</summary>
        public static int ProxyShow() => Convert.ToInt32(AcadApp.GetSystemVariable("PROXYSHOW"), CultureInfo.InvariantCulture);

        /// <summary>Marks the model objects as the view's source (xdata AcAecViewSource on each reference).</summary>
        public static void AddAecXdata(Database db, List<ObjectId> ids)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Each object is opened for write in one transaction and gets the same two-value
                // xdata; all are marked together at the commit.
                foreach (ObjectId id in ids)
                    tr.GetObject(id, OpenMode.ForWrite).XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "AcAecViewSource"), new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)1));
                tr.Commit();
            }
        }

        // ---- scales ----

        /// <summary>The scale a name stands for: "1:50" is 1/50, "2:1" is 2, a number is itself.</summary>
        public static double GetScaleFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 1.0;
            // Splits on ':' or '=', trims spaces and quote marks from both sides, and divides the
            // two parts. "1:50" gives 0.02, "1\"=10\"" gives 0.1, and "1\"=1'" gives 1, since
            // units are not converted.
            string[] parts = name.Split(':', '=');
            if (parts.Length == 2 && double.TryParse(parts[0].Trim().Trim('"', '\''), NumberStyles.Float, CultureInfo.InvariantCulture, out double paper)
                && double.TryParse(parts[1].Trim().Trim('"', '\''), NumberStyles.Float, CultureInfo.InvariantCulture, out double drawing) && drawing != 0)
                return paper / drawing;
            // A lone number is used as it is: "0.5" gives 0.5. Anything else gives 1.0, including
            // "1:0", whose zero divisor fails the ratio and whose whole text is not a number.
            return double.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 1.0;
        }

        /// <summary>The scales offered: the common ones from 1:1 to 1:500.</summary>
        public static void GetScaleList(Database db, out List<AnnotationScale> scales)
        {
            // Eleven scales, each 1 paper unit to d drawing units, so 1:50 has a scale of 0.02.
            scales = new[] { 1, 2, 5, 10, 20, 25, 50, 100, 200, 250, 500 }
                .Select(d => new AnnotationScale { Name = "1:" + d.ToString(CultureInfo.InvariantCulture), PaperUnits = 1, DrawingUnits = d }).ToList();
        }

        public static AnnotationScale GetAnnotationScaleFromName(string name)
        {
            GetScaleList(null, out List<AnnotationScale> scales);
            // Names are matched without letter case; a name outside the list, such as "1:3", gives
            // null.
            return scales.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static void GetAnnotationScaleFromScale(double scale, Project orthoPart, out AnnotationScale annotationScale)
        {
            GetScaleList(null, out List<AnnotationScale> scales);
            // Matched within 1e-9: 0.02 finds 1:50, while 0.03 finds nothing and gives null.
            annotationScale = scales.FirstOrDefault(s => Math.Abs(s.Scale - scale) < 1e-9);
        }

        // ---- documents ----

        public static bool IsDocOpen(string fileName, out Document doc)
        {
            doc = null;
            if (string.IsNullOrEmpty(fileName))
                return false;
            // Both names are made full paths and compared without letter case, so a relative name
            // is resolved against the current directory.
            string full = Path.GetFullPath(fileName);
            foreach (Document open in AcadApp.DocumentManager)
            {
                if (string.Equals(Path.GetFullPath(open.Name), full, StringComparison.OrdinalIgnoreCase))
                {
                    doc = open;
                    return true;
                }
            }
            return false;
        }

        public static void OpenDocument(string fileName, out Document doc, bool readOnly)
        {
            // Opens the file only when no document has it, and makes the document active either
            // way.
            if (!IsDocOpen(fileName, out doc))
                doc = AcadApp.DocumentManager.Open(fileName, readOnly);
            AcadApp.DocumentManager.MdiActiveDocument = doc;
        }

        // ---- project tree nodes ----

        public static string GetTreeNodeExtendedProperty(TreeNode node, string name)
        {
            // The node's Tag must be a string dictionary; a null node, another Tag or a missing
            // key gives null.
            return node?.Tag is Dictionary<string, string> properties && properties.TryGetValue(name, out string value) ? value : null;
        }

        public static int GetTreeNodeExtendedPropertyAsInt32(TreeNode node, string name, int defaultValue)
        {
            // A missing or non-integer value gives defaultValue.
            return int.TryParse(GetTreeNodeExtendedProperty(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static void SetTreeNodeExtendedProperty(TreeNode node, string name, string value)
        {
            // A Tag that is not a string dictionary is replaced by a new, empty dictionary.
            if (!(node.Tag is Dictionary<string, string> properties))
                node.Tag = properties = new Dictionary<string, string>();
            properties[name] = value;
        }

        /// <summary>The project part and file a tree node stands for (extended properties "part" and "guid").</summary>
        public static bool TryGetProjectAndProjectFile(TreeNode node, out Project project, out PnPProjectFile file)
        {
            file = null;
            string partName = GetTreeNodeExtendedProperty(node, "part");
            // The "part" property names the project part, looked up in the current project.
            project = PlantApplication.CurrentProject == null || partName == null ? null : PlantApplication.CurrentProject.ProjectParts[partName];
            string guid = GetTreeNodeExtendedProperty(node, "guid");
            if (project != null && guid != null)
                file = project.GetDwgFile(guid);
            // True only when both the part and its file were found.
            return project != null && file != null;
        }
    }
}
