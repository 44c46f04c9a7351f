using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso
{
    public static partial class Util
    {
        /// <summary>
        /// The symbol axes of a fitting at its centre point: X from its start to its end, Y the up
        /// vector square to X (the fitting's own direction when up is zero or along X), Z = X x Y.
        /// </summary>
        public static CoordinateSystem3d GetCoordinateSystem(Fitting fitting, Vector3d upVector, ILogger log)
        {
            Vector3d x = fitting.End.Point - fitting.Start.Point;
            x = x.IsZeroLength() ? Vector3d.XAxis : x.GetNormal();
            Vector3d y = SquareTo(upVector, x);
            if (y.IsZeroLength())
                y = SquareTo(fitting.YAxis, x);
            if (y.IsZeroLength())
                y = x.GetPerpendicularVector().GetNormal();
            return new CoordinateSystem3d(fitting.CenterPoint, x, y);
        }

        private static Vector3d SquareTo(Vector3d v, Vector3d x)
        {
            Vector3d y = v - x * v.DotProduct(x);
            return y.Length < 1e-9 ? new Vector3d(0, 0, 0) : y.GetNormal();
        }

        /// <summary>
        /// The symbol of a valve's actuator: its ACTUATOR-TYPE attribute, null when it has none.
        /// </summary>
        public static string ActuatorType(Fitting fitting)
        {
            string value = fitting?.Attributes?["ACTUATOR-TYPE"];
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        public static bool TryParseInvariant(string text, out int value) =>
            int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// The component leaves the drawing's axes: one of its legs (centre to connection point) is skewed.
        /// </summary>
        public static bool IsSkewed(Component component) =>
            component.ConnectionPoints.Select(p => p.Point - component.CenterPoint).Where(v => !v.IsZeroLength()).Any(v => IsSkewed(v));

        /// <summary>
        /// A bend pulled from the pipe itself.
        /// </summary>
        public static bool IsPulledPipe(Component component) => component is IBendComponent;

        /// <summary>
        /// A branch made only of reference-dimension components.
        /// </summary>
        public static bool IsReferenceDimensionBranch(Component component) =>
            component is Branch branch && branch.Components != null && branch.Components.Count > 0 && branch.Components.All(c => IsReferenceDimensionStuff(c));

        /// <summary>
        /// Takes the reference-dimension components out of the model (they would close loops the
        /// splitter must not follow) into removed.
        /// </summary>
        public static void BreakLoopOfRefDim(IsoModel model, List<IsoComponent> removed)
        {
            foreach (IsoComponent component in model.Components.Where(c => IsReferenceDimensionStuff(c.Model)).ToList())
            {
                model.Remove(component);
                removed.Add(component);
            }
        }

        /// <summary>
        /// Puts each removed reference-dimension component back into the model holding a component
        /// at one of its points.
        /// </summary>
        public static void RestoreRemovedRefDim(IEnumerable<IsoModel> models, List<IsoComponent> removed)
        {
            foreach (IsoComponent component in removed)
            {
                IsoModel owner = models.FirstOrDefault(m => m.Components.Any(c => c.Model.ConnectionPoints.Any(p =>
                    component.Model.ConnectionPoints.Any(q => q.Point.IsEqualTo(p.Point)))));
                owner?.Add(component);
            }
        }

        /// <summary>
        /// The dimension's box (its extents in the drawing plane) as a closed 3D polyline.
        /// </summary>
        public static Polyline3d ConvertDimensionToPolyline(RotatedDimension dimension)
        {
            Extents3d box = dimension.GeometricExtents;
            double z = box.MinPoint.Z;
            var corners = new Point3dCollection
            {
                new Point3d(box.MinPoint.X, box.MinPoint.Y, z), new Point3d(box.MaxPoint.X, box.MinPoint.Y, z),
                new Point3d(box.MaxPoint.X, box.MaxPoint.Y, z), new Point3d(box.MinPoint.X, box.MaxPoint.Y, z),
            };
            return new Polyline3d(Poly3dType.SimplePoly, corners, true);
        }

        /// <summary>
        /// A drawing read from the file.
        /// </summary>
        public static Database ReadDatabase(string path, FileOpenMode mode)
        {
            var db = new Database(false, true);
            try
            {
                db.ReadDwgFile(path, mode, true, null);
                return db;
            }
            catch
            {
                db.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The registered application of that name, added when missing.
        /// </summary>
        public static ObjectId AddRegAppId(Database db, string name)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (table.Has(name))
                    return table[name];
                table.UpgradeOpen();
                var record = new RegAppTableRecord { Name = name };
                ObjectId id = table.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Copies entities of another drawing into the space (a block table record), blocks of block
        /// references copied along; each copy keeps its layer when the target has one of that name.
        /// </summary>
        public static void CloneRecords(ObjectId spaceId, ObjectIdCollection ids)
        {
            Database target = spaceId.Database;
            using (Transaction tr = target.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForWrite);
                var layers = (LayerTable)tr.GetObject(target.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in ids)
                {
                    if (!(id.GetObject(OpenMode.ForRead) is Entity source))
                        continue;
                    var copy = (Entity)source.Clone();
                    if (copy is BlockReference reference && reference.BlockTableRecord.Database != target)
                        reference.BlockTableRecord = CloneRecord(target.BlockTableId, reference.BlockTableRecord);
                    space.AppendEntity(copy);
                    tr.AddNewlyCreatedDBObject(copy, true);
                    copy.LayerId = layers.Has(source.Layer) ? layers[source.Layer] : target.Clayer;
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// A reference dimension component is drawn when its theme shows reference dimensions.
        /// </summary>
        public static bool ShowReferenceDimensionComponent(IsoModel model, IsoComponent component) =>
            component.Config?.Dimensions?.ShowReferenceDimensions ?? true;

        /// <summary>
        /// A multi-port valve's body is drawn from its connected end: when only its end point meets
        /// another component of the model, its start and end are swapped.
        /// </summary>
        public static void ReverseMPVBodyOrientation(IsoComponent component, IsoModel model)
        {
            if (!(component.Model is MultiPortValveSubComponent body))
                return;
            bool Connected(Point3d point) => model.Components.Any(c => c != component && c.Model.ConnectionPoints.Any(p => p.Point.IsEqualTo(point)));
            if (!Connected(body.Start.Point) && Connected(body.End.Point))
                SwapStartEndPoints(component, model);
        }

        /// <summary>
        /// The record of that name in the symbol table, or null.
        /// </summary>
        public static ObjectId FindRecord(ObjectId tableId, string name)
        {
            if (tableId.IsNull || string.IsNullOrEmpty(name))
                return ObjectId.Null;
            using (Transaction tr = tableId.Database.TransactionManager.StartTransaction())
            {
                var table = (SymbolTable)tr.GetObject(tableId, OpenMode.ForRead);
                return table.Has(name) ? table[name] : ObjectId.Null;
            }
        }

        /// <summary>
        /// The entry of that key in the named objects dictionary's dictionary of that name, or null.
        /// </summary>
        public static ObjectId FindDictEntry(Database db, string dictionaryName, string key)
        {
            if (db == null || string.IsNullOrEmpty(key))
                return ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var named = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (!named.Contains(dictionaryName))
                    return ObjectId.Null;
                var dictionary = (DBDictionary)tr.GetObject(named.GetAt(dictionaryName), OpenMode.ForRead);
                return dictionary.Contains(key) ? dictionary.GetAt(key) : ObjectId.Null;
            }
        }

        /// <summary>
        /// Copies a block (of this or another drawing) into the block table; gives the copy, or the
        /// block of that name already there.
        /// </summary>
        public static ObjectId CloneRecord(ObjectId tableId, ObjectId recordId)
        {
            if (tableId.IsNull || recordId.IsNull)
                return ObjectId.Null;
            using (var mapping = new IdMapping())
            {
                tableId.Database.WblockCloneObjects(new ObjectIdCollection { recordId }, tableId, mapping, DuplicateRecordCloning.Ignore, false);
                return mapping.Lookup(recordId).Value;
            }
        }

        public static ObjectId AppendToModelSpace(Entity entity, Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                ObjectId id = modelSpace.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// The table types whose scheme makes tables of that type.
        /// </summary>
        public static IEnumerable<IsoTableType> OnTableTypeGetTableTypes(IsoTableConfig config, TableType tableType)
        {
            var schemes = new HashSet<string>(config.TableSchemes.Where(s => s.TableType == tableType).Select(s => s.Name));
            return config.TableTypes.Where(t => t.SchemeName != null && schemes.Contains(t.SchemeName)).ToList();
        }

        /// <summary>
        /// The scheme of the first table type of that type, else the first scheme of that type.
        /// </summary>
        public static TableScheme OnTableTypeGetScheme(IsoTableConfig config, TableType tableType)
        {
            IsoTableType first = OnTableTypeGetTableTypes(config, tableType).FirstOrDefault();
            return config.TableSchemes.FirstOrDefault(s => first != null && s.Name == first.SchemeName)
                ?? config.TableSchemes.FirstOrDefault(s => s.TableType == tableType);
        }

        /// <summary>
        /// The data lists named after the table type or after one of its table types.
        /// </summary>
        public static IEnumerable<IsoDataListConfig> OnTableTypeFindDataListConfigs(IsoConfigDefinition config, TableType tableType)
        {
            var names = new HashSet<string>(OnTableTypeGetTableTypes(config.Table, tableType).Select(t => t.Name)) { tableType.ToString() };
            return config.Data.AggregatedLists.Where(l => l.Name != null && names.Contains(l.Name)).ToList();
        }

        public static IsoDataListConfig OnTableTypeFindDataListConfig(IsoConfigDefinition config, TableType tableType) =>
            OnTableTypeFindDataListConfigs(config, tableType).FirstOrDefault();

        public static IsoDataListConfig OnTableTypeFindDataListConfig(IsoConfigDefinition config, string name) =>
            config.Data.AggregatedLists.FirstOrDefault(l => l.Name == name);
    }
}
