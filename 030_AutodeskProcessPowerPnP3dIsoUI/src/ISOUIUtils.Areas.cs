using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// The title block drawing's areas (draw area, no-draw areas, table areas) as hatches on their own layers, the
    /// current iso style and small file and text helpers.
    /// </summary>
    public partial class ISOUIUtils
    {
        public const string DrawAreaLayerName = "ISO_DRAW_AREA";
        public const string NoDrawAreaLayerName = "ISO_NODRAW_AREA";
        public const string TableAreaLayerName = "ISO_TABLE_AREA";
        private const string SplitPointCacheFolderName = "SplitPointCache";

        /// <summary>The rectangle with the two points as opposite corners.</summary>
        public static Rectangle3d CreateRectangle(Point3d corner1, Point3d corner2)
        {
            double minX = Math.Min(corner1.X, corner2.X), maxX = Math.Max(corner1.X, corner2.X);
            double minY = Math.Min(corner1.Y, corner2.Y), maxY = Math.Max(corner1.Y, corner2.Y);
            double z = corner1.Z;
            return new Rectangle3d(new Point3d(minX, maxY, z), new Point3d(maxX, maxY, z), new Point3d(minX, minY, z), new Point3d(maxX, minY, z));
        }

        /// <summary>The rectangle's corners counter-clockwise from the lower left.</summary>
        public static Point3dCollection SetVetextPts(Rectangle3d rec)
        {
            return new Point3dCollection(new[] { rec.LowerLeft, rec.LowerRight, rec.UpperRight, rec.UpperLeft });
        }

        public static Point3dCollection SetVetextPts(Point3d startPt, Point3d cornerPt)
        {
            return SetVetextPts(CreateRectangle(startPt, cornerPt));
        }

        public static bool IsPointInRectangle(Point3d point, Rectangle3d rec)
        {
            return point.X >= rec.LowerLeft.X && point.X <= rec.LowerRight.X && point.Y >= rec.LowerLeft.Y && point.Y <= rec.UpperLeft.Y;
        }

        /// <summary>A closed polyline through the points.</summary>
        public static Polyline CreatePolyline(Point3dCollection vetextPts)
        {
            var pl = new Polyline();
            for (int i = 0; i < vetextPts.Count; i++)
                pl.AddVertexAt(i, new Point2d(vetextPts[i].X, vetextPts[i].Y), 0, 0, 0);
            pl.Closed = true;
            return pl;
        }

        /// <summary>The layer of the area type (made when missing).</summary>
        public static ObjectId GetLayerId(AreaType type, Database db)
        {
            string name = type == AreaType.DrawArea ? DrawAreaLayerName : type == AreaType.NoDrawArea ? NoDrawAreaLayerName : TableAreaLayerName;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                ObjectId id;
                if (layers.Has(name))
                {
                    id = layers[name];
                }
                else
                {
                    layers.UpgradeOpen();
                    var layer = new LayerTableRecord { Name = name };
                    id = layers.Add(layer);
                    tr.AddNewlyCreatedDBObject(layer, true);
                }
                tr.Commit();
                return id;
            }
        }

        /// <summary>A solid hatch over the polygon on the area type's layer in model space.</summary>
        public static ObjectId AppendAreaToDB(Database db, Point3dCollection vertexes, AreaType type)
        {
            ObjectId layerId = GetLayerId(type, db);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                var hatch = new Hatch();
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                var loop = new HatchLoop(HatchLoopTypes.Polyline);
                foreach (Point3d p in vertexes)
                    loop.Polyline.Add(new BulgeVertex(new Point2d(p.X, p.Y), 0));
                hatch.AppendLoop(loop);
                hatch.LayerId = layerId;
                ObjectId id = ms.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>A table area's hatch, its index kept in the hatch's extension dictionary.</summary>
        public static ObjectId AppendTableAreaToDB(Database db, Point3dCollection vertexes, int index)
        {
            ObjectId id = AppendAreaToDB(db, vertexes, AreaType.TableArea);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var hatch = (Hatch)tr.GetObject(id, OpenMode.ForWrite);
                CreateExtensionDictionary(hatch, index, tr);
                tr.Commit();
            }
            return id;
        }

        private static void CreateExtensionDictionary(Hatch area, int areaIndex, Transaction trans)
        {
            if (area.ExtensionDictionary.IsNull)
                area.CreateExtensionDictionary();
            var dict = (DBDictionary)trans.GetObject(area.ExtensionDictionary, OpenMode.ForWrite);
            var record = new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, areaIndex)) };
            dict.SetAt("ISOTableAreaIndex", record);
            trans.AddNewlyCreatedDBObject(record, true);
        }

        /// <summary>The stored no-draw area with the id (an empty one when none has it).</summary>
        public static AreaData GetNoDrawAreaFromId(ObjectId id)
        {
            return Commands.NoDrawAreas.FirstOrDefault(a => a.m_AreaId == id);
        }

        /// <summary>
        /// A no-draw area given by two corners checked against the draw area and the other no-draw areas.
        /// </summary>
        public static AreaErrorStatus CheckInputedNoArea(Point3d corner1, Point3d corner2)
        {
            Rectangle3d rec = CreateRectangle(corner1, corner2);
            if (Commands.m_doesDrawAreaExist && !Overlaps(rec, Commands.DrawArea.m_AreaRec))
                return AreaErrorStatus.NotIntersectWithDrawArea;
            if (Commands.NoDrawAreas.Any(a => Overlaps(rec, a.m_AreaRec)))
                return AreaErrorStatus.IntersectWithNodrawArea;
            return AreaErrorStatus.Ok;
        }

        /// <summary>The area with every no-draw area it overlaps merged in (those are erased and dropped).</summary>
        public static Region GetNoDrawAreaRegion(Point3d corner1, Point3d corner2)
        {
            Region region = CreateRegion(corner1, corner2);
            Rectangle3d rec = CreateRectangle(corner1, corner2);
            Database db = Application.DocumentManager.MdiActiveDocument?.Database;
            foreach (AreaData other in Commands.NoDrawAreas.Where(a => Overlaps(rec, a.m_AreaRec)).ToList())
            {
                Region otherRegion = CreateRegion(other.m_AreaRec);
                if (otherRegion != null)
                    region.BooleanOperation(BooleanOperationType.BoolUnite, otherRegion);
                Commands.NoDrawAreas.Remove(other);
                if (db != null && !other.m_AreaId.IsNull && !other.m_AreaId.IsErased)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        tr.GetObject(other.m_AreaId, OpenMode.ForWrite).Erase();
                        tr.Commit();
                    }
                }
            }
            return region;
        }

        private static bool Overlaps(Rectangle3d a, Rectangle3d b)
        {
            return a.LowerLeft.X < b.LowerRight.X && b.LowerLeft.X < a.LowerRight.X && a.LowerLeft.Y < b.UpperLeft.Y && b.LowerLeft.Y < a.UpperLeft.Y;
        }

        /// <summary>Erases the draw area's hatch (and forgets it when asked).</summary>
        public static void DeleteExistedDrawArea(bool bResetDrawArea)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            ObjectId id = Commands.DrawArea.m_AreaId;
            if (doc != null && !id.IsNull && !id.IsErased)
            {
                bool overrule = IsHatchEraseOverruleEnabled;
                IsHatchEraseOverruleEnabled = false;
                try
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        tr.GetObject(id, OpenMode.ForWrite).Erase();
                        tr.Commit();
                    }
                }
                finally
                {
                    IsHatchEraseOverruleEnabled = overrule;
                }
            }
            if (bResetDrawArea)
            {
                Commands.DrawArea = new AreaData();
                Commands.m_doesDrawAreaExist = false;
                Commands.NotifyRibbon(false);
            }
        }

        /// <summary>Shows or hides the area layers (draw, no-draw and table areas).</summary>
        public static void UpdateDrawAreaWithVisibility(bool visible)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (string name in new[] { DrawAreaLayerName, NoDrawAreaLayerName, TableAreaLayerName })
                {
                    if (!layers.Has(name))
                        continue;
                    var layer = (LayerTableRecord)tr.GetObject(layers[name], OpenMode.ForWrite);
                    layer.IsOff = !visible;
                }
                tr.Commit();
            }
        }

        /// <summary>The style's drawing areas (no-draw areas and table areas) into the areas of the current drawing.</summary>
        public static void ReadDrawAreas(IEnumerable<IsoTitleBlockArea> areas)
        {
            if (areas == null)
                return;
            Commands.NoDrawAreas.Clear();
            foreach (IsoTitleBlockArea area in areas)
            {
                Rectangle3d rec = CreateRectangle(new Point3d(area.Origin[0], area.Origin[1], 0), new Point3d(area.Origin[0] + area.Width, area.Origin[1] + area.Height, 0));
                var data = new AreaData { m_AreaRec = rec };
                if (area.AreaType == Iso.Config.AreaType.Drawing)
                {
                    Commands.DrawArea = data;
                    Commands.m_doesDrawAreaExist = true;
                }
                else if (area.AreaType == Iso.Config.AreaType.No_Draw)
                {
                    Commands.NoDrawAreas.Add(data);
                }
            }
        }

        /// <summary>
        /// Regenerates the table of the data at its position in the area: its height is read back and it becomes the
        /// area's table again. False when the table is gone.
        /// </summary>
        public static bool GenerateTables(Database db, TableData upperLeftTableData, TableArea tbArea, out List<TableData> newTableDatas, bool forceGenerate)
        {
            newTableDatas = new List<TableData>();
            if (upperLeftTableData == null || upperLeftTableData.TableId.IsNull || upperLeftTableData.TableId.IsErased)
                return false;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = tr.GetObject(upperLeftTableData.TableId, OpenMode.ForWrite) as Table;
                if (table == null)
                    return false;
                table.Position = upperLeftTableData.Position;
                table.RecomputeTableBlock(forceGenerate);
                var data = new TableData(upperLeftTableData) { Height = table.Height, TableArea = tbArea };
                newTableDatas.Add(data);
                tbArea.TableDatas.Add(data);
                tr.Commit();
            }
            return true;
        }

        /// <summary>The title block's block name in the drawing (the first block on the title block layer), or null.</summary>
        public static string GetIsoTitleBlockName(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in ms)
                {
                    if (tr.GetObject(id, OpenMode.ForRead) is BlockReference br && br.Layer == IsoTitleblockLayerName)
                        return br.Name;
                }
                tr.Commit();
            }
            return null;
        }

        /// <summary>The iso style in use: the one chosen last, else the project's first.</summary>
        public static string GetCurrentIsoStyle()
        {
            if (!string.IsNullOrEmpty(IsoUserSettings.IsoType))
                return IsoUserSettings.IsoType;
            if (!string.IsNullOrEmpty(CurrentIsoRunType))
                return CurrentIsoRunType;
            return PnPIsoFilePathsManager.GetIsoTypes()?.FirstOrDefault();
        }

        /// <summary>The current iso style's IsoConfig.xml.</summary>
        public static string GetConfigFilePath()
        {
            return PnPIsoFilePathsManager.GetIsoConfigFilePath(GetCurrentIsoStyle());
        }

        /// <summary>Loads the current iso style's settings, which the settings calls then read and write.</summary>
        public static void SetConfigIterators()
        {
            string style = GetCurrentIsoStyle();
            if (!string.IsNullOrEmpty(style))
                PnPIsoSettingsAccess.Load(style);
        }

        /// <summary>Keeps the run's kind, style and one-drawing choice in the project as the last used ones.</summary>
        public static void WriteISOConfigContentToMlt(string runKind, string isoStyle, bool isoInOneDwg)
        {
            CurrentIsoRunType = isoStyle;
            string isoPath = PnPIsoFilePathsManager.GetIsoPath();
            if (string.IsNullOrEmpty(isoPath))
                return;
            Directory.CreateDirectory(isoPath);
            File.WriteAllLines(Path.Combine(isoPath, "myLastIsoTypes.txt"), new[] { runKind + "=" + isoStyle + ";" + isoInOneDwg });
        }

        /// <summary>The text of a resource of this part by name (the name itself when there is none).</summary>
        public static string GetResourceString(string name)
        {
            return Resources.ResourceManager.GetString(name) ?? name;
        }

        /// <summary>A project kept in the cloud: its iso styles come from a cloud folder.</summary>
        public static bool IsCloudProject()
        {
            return !string.IsNullOrEmpty(IsoUserSettings.StyleFolderURN);
        }

        public static string RemoveInvalidFileNameChars(string name)
        {
            return new string((name ?? string.Empty).Where(c => Array.IndexOf(Path.GetInvalidFileNameChars(), c) < 0).ToArray());
        }

        /// <summary>The folder of the cached split and start points (one file per line).</summary>
        public static string GetSplitPointCacheFileFolder()
        {
            string isoPath = PnPIsoFilePathsManager.GetIsoPath();
            return string.IsNullOrEmpty(isoPath) ? null : Path.Combine(isoPath, SplitPointCacheFolderName);
        }

        /// <summary>The lines with cached start points ("&lt;line&gt;-StartPoint.xml") or split points ("-SplitPoints.xml").</summary>
        public static List<string> getCachingLineNumbers(bool bStartPoints)
        {
            string folder = GetSplitPointCacheFileFolder();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return new List<string>();
            string suffix = bStartPoints ? "-StartPoint.xml" : "-SplitPoints.xml";
            return Directory.GetFiles(folder, "*" + suffix).Select(f => Path.GetFileName(f))
                .Select(f => f.Substring(0, f.Length - suffix.Length)).OrderBy(l => l, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// The whole text matches the wildcard filter: * any run of characters, ? any one, # a digit, @ a letter,
        /// . any character that is neither; ignoring case when asked.
        /// </summary>
        public static bool checkFilter(string filter, string text, bool ignoreCase)
        {
            var pattern = new System.Text.StringBuilder("^");
            foreach (char c in filter ?? string.Empty)
            {
                switch (c)
                {
                    case '*': pattern.Append(".*"); break;
                    case '?': pattern.Append('.'); break;
                    case '#': pattern.Append("[0-9]"); break;
                    case '@': pattern.Append("[A-Za-z]"); break;
                    case '.': pattern.Append("[^A-Za-z0-9]"); break;
                    default: pattern.Append(System.Text.RegularExpressions.Regex.Escape(c.ToString())); break;
                }
            }
            pattern.Append('$');
            var options = ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None;
            return System.Text.RegularExpressions.Regex.IsMatch(text ?? string.Empty, pattern.ToString(), options | System.Text.RegularExpressions.RegexOptions.Singleline);
        }
    }
}
