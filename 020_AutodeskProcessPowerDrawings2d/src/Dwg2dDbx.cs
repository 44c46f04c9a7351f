/*
 * Stores ortho drawing data in the drawing's named objects dictionary. The DwgViewList Xrecord
 * holds pairs of a view name and a viewport pointer. PnPDwg2dViews holds one Xrecord per view,
 * keyed "V|" plus the name, with tagged text values. Drawn entities carry PnPDwg2dRep xdata that
 * names their view and model object. DwgSheet and DwgView cache nothing: each read opens the
 * records again, and each set rewrites a whole record in its own transaction. BOM tables are
 * registered on a view, then filled by grouping the view's drawn entities by part type and size.
 * PlantOrthoBOMConfig goes through XmlSerializer, either to a file or into a chunked text Xrecord.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>An ortho drawing (sheet): its views by name and viewport, and the model object behind a drawn entity.</summary>
    public interface IDwgSheet : IEnumerable<IDwgView>
    {
        Database DwgDatabase { get; }
        /// <summary>
        /// The number of name and viewport pairs in the view list, read again on each call.
        /// </summary>
        uint NumViews { get; }
        string GetViewName(ObjectId viewportId);
        ObjectId GetViewportId(string viewName);
        IDwgView GetView(ObjectId viewportId);
        IDwgView GetView(string viewName);
        IDwgView GetView(uint index);
        void DeleteView(string viewName);
        MdObjectId GetModelObjectId(ObjectId entityId);
    }

    /// <summary>
    /// One view of an ortho drawing: its viewport, how its model is placed (offset, rotation), the layers and xrefs
    /// left out, the entities drawn for it (each knows its model object), its single line piping and its BOM tables.
    /// </summary>
    public interface IDwgView
    {
        string Name { get; }
        ObjectId ViewportId { get; }
        Vector3d Offset { get; set; }
        double Rotation { get; set; }
        StringCollection FrozenLayers { get; set; }
        StringCollection OffLayers { get; set; }
        StringCollection UnloadedXrefs { get; set; }
        ObjectIdCollection DwgRepresentations { get; }
        /// <summary>
        /// The id is matched on handle, database id and non-project drawing only; see
        /// DwgView.GetDwgRepresentation.
        /// </summary>
        ObjectId GetDwgRepresentation(ref MdObjectId modelObjectId);
        MdObjectId GetModelEntity(ObjectId entityId);
        ObjectId AddPipeGap(ObjectId containerId, MdObjectId pipeId, Point3d startPoint, Point3d endPoint, double outerDiameter, Point3d pickedPoint, double gapLength);
        ObjectId AddPipeInsulation(ObjectId containerId, MdObjectId pipeId, Point3d startPoint, Point3d endPoint, double outerDiameter, Point3d pickedPoint, double thickness, string insulationType);
        PnPSingleLineConfig LoadSingleLineConfig();
        void SaveSingleLineConfig(PnPSingleLineConfig config);
        int BOMLastUsedId { get; set; }
        List<ObjectId> BOMTableIds { get; }
        bool HasBOMTable { get; }
        bool HasBOMTableType(int tableType);
        List<ObjectId> GetBOMTableIds(int tableType);
        int GetBOMTableType(ObjectId tableId);
        /// <summary>
        /// lastBOMId comes in as the last number used and goes out as the last number given to a
        /// new row.
        /// </summary>
        bool CreateBOM(int tableType, List<ObjectId> templateTableIds, PlantOrthoBOMConfig config, bool placeTable, ref int lastBOMId);
        bool UpdateBOM(int tableType, ref int lastBOMId);
        bool UpdateBOM();
        List<MdObjectId> FindBOMEntities(string bomId, ObjectId tableId);
    }

    /// <summary>
    /// The ortho drawing's own data: the view list (Xrecord DwgViewList: name, viewport), one Xrecord per view in
    /// the dictionary PnPDwg2dViews, the drawn entities tagged with their model object (xdata PnPDwg2dRep), the BOM
    /// configuration (Xrecord PnPDwg2dBOMConfig) and BOM tables.
    /// </summary>
    public class Dwg2dDbx
    {
        /// <summary>
        /// Keys in the named objects dictionary. Having a ViewListKey entry, even an empty one, is
        /// what marks a drawing as an ortho drawing.
        /// </summary>
        internal const string ViewListKey = "DwgViewList";
        internal const string ViewsKey = "PnPDwg2dViews";
        /// <summary>
        /// Also the xdata application name on BOM template tables, where it is followed by the
        /// table type instead of a view name.
        /// </summary>
        internal const string RepApplication = "PnPDwg2dRep";
        internal const string BOMConfigKey = "PnPDwg2dBOMConfig";

        /// <summary>
        /// A new wrapper that holds only the database; it is cheap to create on each call.
        /// </summary>
        public static IDwgSheet GetSheet(Database db) => new DwgSheet(db);

        public static bool IsDwg2dSheetDwg(Database db) => db != null && NamedEntry(db, ViewListKey) != ObjectId.Null;

        public static bool HasConfigInDwg(Database db) => db != null && NamedEntry(db, BOMConfigKey) != ObjectId.Null;

        /// <summary>The BOM configuration kept in the drawing (a PlantOrthoBOMConfig); null when none.</summary>
        public static object ReadConfigFromDwg(Database db)
        {
            // A missing or empty record reads as null, so this returns null rather than an empty
            // configuration.
            string text = ReadTextRecord(db, BOMConfigKey);
            return text == null ? null : PlantOrthoBOMConfig.FromXml(text);
        }

        /// <summary>
        /// The XML is stored as 250-character text chunks; see WriteTextRecord.
        /// </summary>
        public static void SaveConfigInDWG(Database db, PlantOrthoBOMConfig config) => WriteTextRecord(db, BOMConfigKey, config.ToXml());

        public static void RemoveConfigFromDwg(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                if (nod.Contains(BOMConfigKey))
                {
                    // The Xrecord is erased and also removed from the dictionary, so NamedEntry
                    // and HasConfigInDwg no longer find it.
                    tr.GetObject(nod.GetAt(BOMConfigKey), OpenMode.ForWrite).Erase();
                    nod.Remove(BOMConfigKey);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// ACI color 7.
        /// </summary>
        public static Autodesk.AutoCAD.Colors.Color DefaultBOMColor() => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 7);

        public static string DefaultBOMLayer() => "BOM";

        /// <summary>One empty table for the table type's scheme of the configuration, placed at the top left of the extents.</summary>
        public static List<ObjectId> CreateBOMTemplate(ObjectId btrId, Extents3d extents, int tableType, IsoConfigDefinition config)
        {
            List<ObjectId> ids = new List<ObjectId>();
            Database db = btrId.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForWrite);
                Table table = new Table();
                table.SetDatabaseDefaults(db);
                // The table is anchored at the top left corner of the extents: the smallest X with
                // the largest Y.
                table.Position = new Point3d(extents.MinPoint.X, extents.MaxPoint.Y, 0);
                string[] header = { "ITEM", "QTY", "DESCRIPTION", "SIZE" };
                // A header row only, with the same four columns FillTables writes.
                table.SetSize(1, header.Length);
                for (int c = 0; c < header.Length; c++)
                    table.Cells[0, c].TextString = header[c];
                table.Cells[0, 0].Style = "_HEADER";
                ids.Add(btr.AppendEntity(table));
                tr.AddNewlyCreatedDBObject(table, true);
                // The table type is kept in xdata on the table itself; the xdata is set after the
                // table has been added to the database.
                table.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, RepApplication), new TypedValue((int)DxfCode.ExtendedDataInteger32, tableType));
                tr.Commit();
            }
            return ids;
        }

        /// <summary>A template table for each table scheme of the configuration.</summary>
        public static List<ObjectId> CreateBOMTemplates(ObjectId btrId, Extents3d extents, IsoConfigDefinition config)
        {
            List<ObjectId> ids = new List<ObjectId>();
            // Each scheme gets its own table, all anchored at the same corner of the extents.
            foreach (var scheme in config.Table.TableSchemes)
                ids.AddRange(CreateBOMTemplate(btrId, extents, (int)scheme.TableType, config));
            return ids;
        }

        /// <summary>The BOM table a BOM annotation refers to (kept in its xdata), or null.</summary>
        public static ObjectId FindBOMVport(ObjectId annotationId)
        {
            using (OpenCloseTransaction tr = annotationId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                // Walks the views in view-list order and returns the first BOM table of the first
                // view that has one. The annotation only supplies the database here; the result is
                // Null when no view has a table.
                foreach (ObjectId viewportId in ViewportsOf(annotationId.Database))
                {
                    DwgView view = new DwgView(annotationId.Database, NameOfViewport(annotationId.Database, viewportId));
                    if (view.BOMTableIds.Count > 0)
                        return view.BOMTableIds[0];
                }
                return ObjectId.Null;
            }
        }

        /// <summary>The BOM ids (first column) of the table's rows; the table's view viewport in tableVpId.</summary>
        public static StringCollection FindBOMIDs(ObjectId annotationId, ObjectId tableId, int tableType, ref ObjectId tableVpId)
        {
            StringCollection ids = new StringCollection();
            Database db = tableId.Database;
            // If the table is registered on several views, the last one in the list wins. If no
            // view has it, tableVpId is left as the caller passed it.
            foreach (ObjectId viewportId in ViewportsOf(db))
            {
                if (new DwgView(db, NameOfViewport(db, viewportId)).BOMTableIds.Contains(tableId))
                    tableVpId = viewportId;
            }
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                Table table = (Table)tr.GetObject(tableId, OpenMode.ForRead);
                // Only data rows with a non-empty first cell count, so header and title rows and
                // blank rows are skipped.
                for (int row = 0; row < table.Rows.Count; row++)
                    if (table.RowType(row) == RowType.DataRow && table.Cells[row, 0].TextString.Length > 0)
                        ids.Add(table.Cells[row, 0].TextString);
            }
            return ids;
        }

        /// <summary>Where the view's model coordinates stand in the drawing: the view's offset and rotation.</summary>
        public static void GetVportCoordinateSystem(ObjectId viewportId, ref Vector3d offset, ref double rotation)
        {
            // The view is found through its name in the view list; offset and rotation come from
            // that view's record.
            DwgView view = new DwgView(viewportId.Database, NameOfViewport(viewportId.Database, viewportId));
            offset = view.Offset;
            rotation = view.Rotation;
        }

        /// <summary>Makes the drawing an ortho drawing: an empty view list.</summary>
        public static void WriteViewList(Database db) => WriteRecord(db, ViewListKey, ReadRecord(db, ViewListKey));

        /// <summary>Adds a view to the sheet (or points it at another viewport).</summary>
        public static void AddView(IDwgSheet sheet, string viewName, ObjectId viewportId) => ((DwgSheet)sheet).AddView(viewName, viewportId);

        /// <summary>The viewports of the drawing's views.</summary>
        public static List<ObjectId> ViewportIds(Database db) => ViewportsOf(db).Where(id => !id.IsNull && !id.IsErased).ToList();

        /// <summary>The entry of the named objects dictionary; null when there is none.</summary>
        internal static ObjectId NamedEntry(Database db, string key)
        {
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                // Returns ObjectId.Null when the key is absent, which callers test with IsNull.
                return nod.Contains(key) ? nod.GetAt(key) : ObjectId.Null;
            }
        }

        internal static List<ObjectId> ViewportsOf(Database db)
        {
            List<ObjectId> ids = new List<ObjectId>();
            TypedValue[] values = ReadRecord(db, ViewListKey);
            // The list alternates name and viewport, so viewports sit at odd indexes; a trailing
            // unpaired value is ignored because of the i + 1 check.
            for (int i = 0; i + 1 < values.Length; i += 2)
                ids.Add((ObjectId)values[i + 1].Value);
            return ids;
        }

        internal static string NameOfViewport(Database db, ObjectId viewportId)
        {
            TypedValue[] values = ReadRecord(db, ViewListKey);
            // The first pair with this viewport wins; null when the viewport is not listed.
            for (int i = 0; i + 1 < values.Length; i += 2)
                if ((ObjectId)values[i + 1].Value == viewportId)
                    return (string)values[i].Value;
            return null;
        }

        internal static TypedValue[] ReadRecord(Database db, string key)
        {
            ObjectId id = NamedEntry(db, key);
            // A missing record reads as empty, so every list reader treats it as a drawing with no
            // views.
            if (id.IsNull)
                return new TypedValue[0];
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                ResultBuffer data = ((Xrecord)tr.GetObject(id, OpenMode.ForRead)).Data;
                return data == null ? new TypedValue[0] : data.AsArray();
            }
        }

        internal static void WriteRecord(Database db, string key, TypedValue[] values)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                Xrecord record;
                // The Xrecord is created and added to the dictionary on first write; after that
                // its whole data is replaced on each write.
                if (nod.Contains(key))
                    record = (Xrecord)tr.GetObject(nod.GetAt(key), OpenMode.ForWrite);
                else
                {
                    record = new Xrecord();
                    nod.SetAt(key, record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                record.Data = new ResultBuffer(values);
                tr.Commit();
            }
        }

        internal static string ReadTextRecord(Database db, string key)
        {
            TypedValue[] values = ReadRecord(db, key);
            // Concatenates every value as a string; it returns null only when the record is
            // missing or has no values.
            return values.Length == 0 ? null : string.Concat(values.Select(v => (string)v.Value));
        }

        internal static void WriteTextRecord(Database db, string key, string text)
        {
            List<TypedValue> values = new List<TypedValue>();
            // Splits the text into chunks of at most 250 characters, so 600 characters give 250,
            // 250 and 100. Empty text writes no values, which ReadTextRecord then reads back as
            // null.
            for (int i = 0; i < text.Length; i += 250)
                values.Add(new TypedValue((int)DxfCode.Text, text.Substring(i, Math.Min(250, text.Length - i))));
            WriteRecord(db, key, values.ToArray());
        }
    }

    internal class DwgSheet : IDwgSheet
    {
        public DwgSheet(Database db) { DwgDatabase = db; }

        public Database DwgDatabase { get; }

        /// <summary>
        /// Counts the viewports the list holds, including null or erased ones.
        /// </summary>
        public uint NumViews => (uint)Dwg2dDbx.ViewportsOf(DwgDatabase).Count;

        public string GetViewName(ObjectId viewportId) => Dwg2dDbx.NameOfViewport(DwgDatabase, viewportId);

        public ObjectId GetViewportId(string viewName)
        {
            TypedValue[] values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey);
            for (int i = 0; i + 1 < values.Length; i += 2)
                if (string.Equals((string)values[i].Value, viewName, StringComparison.OrdinalIgnoreCase))
                    return (ObjectId)values[i + 1].Value;
            return ObjectId.Null;
        }

        public IDwgView GetView(ObjectId viewportId)
        {
            string name = GetViewName(viewportId);
            // Null when the viewport is not in the view list.
            return name == null ? null : new DwgView(DwgDatabase, name);
        }

        public IDwgView GetView(string viewName)
        {
            TypedValue[] values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey);
            for (int i = 0; i + 1 < values.Length; i += 2)
                if (string.Equals((string)values[i].Value, viewName, StringComparison.OrdinalIgnoreCase))
                    return new DwgView(DwgDatabase, (string)values[i].Value);
            return null;
        }

        public IDwgView GetView(uint index)
        {
            TypedValue[] values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey);
            // Index n is the pair at values[2n] and values[2n + 1]. For example, index 1 needs at
            // least 4 values and reads its name from values[2].
            return 2 * index + 1 < values.Length ? new DwgView(DwgDatabase, (string)values[2 * index].Value) : null;
        }

        /// <summary>Adds a view (or points an existing one at another viewport).</summary>
        public void AddView(string viewName, ObjectId viewportId)
        {
            List<TypedValue> values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey).ToList();
            for (int i = 0; i + 1 < values.Count; i += 2)
            {
                // An existing name keeps its place in the list; only its viewport pointer changes.
                if (string.Equals((string)values[i].Value, viewName, StringComparison.OrdinalIgnoreCase))
                {
                    values[i + 1] = new TypedValue((int)DxfCode.SoftPointerId, viewportId);
                    Dwg2dDbx.WriteRecord(DwgDatabase, Dwg2dDbx.ViewListKey, values.ToArray());
                    return;
                }
            }
            // A new name is added at the end as a text value and a soft pointer, which keeps the
            // pair layout.
            values.Add(new TypedValue((int)DxfCode.Text, viewName));
            values.Add(new TypedValue((int)DxfCode.SoftPointerId, viewportId));
            Dwg2dDbx.WriteRecord(DwgDatabase, Dwg2dDbx.ViewListKey, values.ToArray());
        }

        /// <summary>Removes the view: its entities, viewport and data.</summary>
        public void DeleteView(string viewName)
        {
            // The viewport id is read before the list entry is removed, since the lookup needs it.
            ObjectId viewportId = GetViewportId(viewName);
            DwgView view = new DwgView(DwgDatabase, viewName);
            using (Transaction tr = DwgDatabase.TransactionManager.StartTransaction())
            {
                // The drawn entities are found through their view-name xdata. The view's own
                // record is erased last, after the list entry is gone.
                foreach (ObjectId id in view.DwgRepresentations)
                    tr.GetObject(id, OpenMode.ForWrite).Erase();
                if (!viewportId.IsNull && !viewportId.IsErased)
                    tr.GetObject(viewportId, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
            List<TypedValue> values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey).ToList();
            for (int i = 0; i + 1 < values.Count; i += 2)
            {
                if (string.Equals((string)values[i].Value, viewName, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first pair with that name is removed.
                    values.RemoveRange(i, 2);
                    break;
                }
            }
            // The list is written back even when the name was not found.
            Dwg2dDbx.WriteRecord(DwgDatabase, Dwg2dDbx.ViewListKey, values.ToArray());
            view.EraseData();
        }

        public MdObjectId GetModelObjectId(ObjectId entityId) => DwgView.ModelIdOf(entityId);

        public IEnumerator<IDwgView> GetEnumerator()
        {
            // The views come from a snapshot of the list, so changes made while enumerating are
            // not seen.
            TypedValue[] values = Dwg2dDbx.ReadRecord(DwgDatabase, Dwg2dDbx.ViewListKey);
            List<IDwgView> views = new List<IDwgView>();
            for (int i = 0; i + 1 < values.Length; i += 2)
                views.Add(new DwgView(DwgDatabase, (string)values[i].Value));
            return views.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal class DwgView : IDwgView
    {
        private readonly Database m_db;

        public DwgView(Database db, string name)
        {
            m_db = db;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Looked up by name in the view list on every access; Null when the name is no longer
        /// listed.
        /// </summary>
        public ObjectId ViewportId => new DwgSheet(m_db).GetViewportId(Name);

        /// <summary>
        /// The view's key in PnPDwg2dViews.
        /// </summary>
        private string Key => "V|" + Name;

        /// <summary>The view's values by tag (O offset, R rotation, F/X/U layer and xref names, S single line, B BOM).</summary>
        private List<TypedValue> Values
        {
            get
            {
                // A missing views dictionary or view record reads as an empty list; the setter
                // creates both when needed.
                ObjectId viewsId = ViewsDictionary(false);
                if (viewsId.IsNull)
                    return new List<TypedValue>();
                using (OpenCloseTransaction tr = m_db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary views = (DBDictionary)tr.GetObject(viewsId, OpenMode.ForRead);
                    if (!views.Contains(Key))
                        return new List<TypedValue>();
                    ResultBuffer data = ((Xrecord)tr.GetObject(views.GetAt(Key), OpenMode.ForRead)).Data;
                    return data == null ? new List<TypedValue>() : data.AsArray().ToList();
                }
            }
            set
            {
                using (Transaction tr = m_db.TransactionManager.StartTransaction())
                {
                    DBDictionary views = (DBDictionary)tr.GetObject(ViewsDictionary(true), OpenMode.ForWrite);
                    Xrecord record;
                    if (views.Contains(Key))
                        record = (Xrecord)tr.GetObject(views.GetAt(Key), OpenMode.ForWrite);
                    else
                    {
                        record = new Xrecord();
                        views.SetAt(Key, record);
                        tr.AddNewlyCreatedDBObject(record, true);
                    }
                    // The whole record is replaced with the new list.
                    record.Data = new ResultBuffer(value.ToArray());
                    tr.Commit();
                }
            }
        }

        private ObjectId ViewsDictionary(bool create)
        {
            ObjectId existing = Dwg2dDbx.NamedEntry(m_db, Dwg2dDbx.ViewsKey);
            // With create false this only looks the dictionary up, so reads never add objects to
            // the drawing.
            if (!existing.IsNull || !create)
                return existing;
            using (Transaction tr = m_db.TransactionManager.StartTransaction())
            {
                DBDictionary writable = (DBDictionary)tr.GetObject(m_db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                DBDictionary views = new DBDictionary();
                writable.SetAt(Dwg2dDbx.ViewsKey, views);
                tr.AddNewlyCreatedDBObject(views, true);
                tr.Commit();
                return views.ObjectId;
            }
        }

        internal void EraseData()
        {
            ObjectId viewsId = ViewsDictionary(false);
            if (viewsId.IsNull)
                return;
            using (Transaction tr = m_db.TransactionManager.StartTransaction())
            {
                DBDictionary writable = (DBDictionary)tr.GetObject(viewsId, OpenMode.ForWrite);
                // Nothing to erase when the view never stored data.
                if (!writable.Contains(Key))
                    return;
                tr.GetObject(writable.GetAt(Key), OpenMode.ForWrite).Erase();
                writable.Remove(Key);
                tr.Commit();
            }
        }

        /// <summary>
        /// Keeps Text values that start with the tag and "|", and strips that prefix, in stored
        /// order. For example, "O|1,2,3" with tag "O" gives "1,2,3". The separator keeps tag "F"
        /// from matching other tags that start with F.
        /// </summary>
        private List<string> Strings(string tag) => Values.Where(v => v.TypeCode == (int)DxfCode.Text && ((string)v.Value).StartsWith(tag + "|", StringComparison.Ordinal)).Select(v => ((string)v.Value).Substring(tag.Length + 1)).ToList();

        private void SetStrings(string tag, IEnumerable<string> strings)
        {
            // All values of the tag are dropped and the new ones appended at the end, so the tag's
            // old order and position are not kept; values of other tags stay.
            List<TypedValue> values = Values.Where(v => !(v.TypeCode == (int)DxfCode.Text && ((string)v.Value).StartsWith(tag + "|", StringComparison.Ordinal))).ToList();
            values.AddRange(strings.Select(s => new TypedValue((int)DxfCode.Text, tag + "|" + s)));
            Values = values;
        }

        private string String(string tag) => Strings(tag).FirstOrDefault();

        private void SetString(string tag, string value) => SetStrings(tag, new[] { value });

        public Vector3d Offset
        {
            get
            {
                // Stored as "x,y,z" in invariant round-trip format, for example "O|1.5,0,-2"; a
                // missing value reads as the zero vector.
                string[] parts = (String("O") ?? "0,0,0").Split(',');
                return new Vector3d(Double(parts[0]), Double(parts[1]), Double(parts[2]));
            }
            set { SetString("O", string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", value.X, value.Y, value.Z)); }
        }

        public double Rotation
        {
            // A missing value reads as 0.
            get { return Double(String("R") ?? "0"); }
            set { SetString("R", value.ToString("R", CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// Setting null clears the tag; the getter returns a new collection each time, so changing
        /// that collection does not change the drawing.
        /// </summary>
        public StringCollection FrozenLayers { get => Collection("F"); set => SetStrings("F", value?.Cast<string>() ?? new string[0]); }
        public StringCollection OffLayers { get => Collection("X"); set => SetStrings("X", value?.Cast<string>() ?? new string[0]); }
        public StringCollection UnloadedXrefs { get => Collection("U"); set => SetStrings("U", value?.Cast<string>() ?? new string[0]); }

        private StringCollection Collection(string tag)
        {
            StringCollection strings = new StringCollection();
            strings.AddRange(Strings(tag).ToArray());
            return strings;
        }

        /// <summary>
        /// Invariant culture matches how Offset and Rotation are written; malformed text throws
        /// FormatException.
        /// </summary>
        private static double Double(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>The entities of model space drawn for this view.</summary>
        public ObjectIdCollection DwgRepresentations
        {
            get
            {
                ObjectIdCollection ids = new ObjectIdCollection();
                using (OpenCloseTransaction tr = m_db.TransactionManager.StartOpenCloseTransaction())
                {
                    // Every entity in model space is opened. An entity counts for this view when
                    // the second value of its PnPDwg2dRep xdata equals Name, ignoring case.
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(m_db), OpenMode.ForRead);
                    foreach (ObjectId id in modelSpace)
                    {
                        TypedValue[] rep = RepOf(tr.GetObject(id, OpenMode.ForRead));
                        if (rep.Length > 1 && string.Equals((string)rep[1].Value, Name, StringComparison.OrdinalIgnoreCase))
                            ids.Add(id);
                    }
                }
                return ids;
            }
        }

        private static TypedValue[] RepOf(DBObject obj)
        {
            // Null when the object has no xdata for the application.
            ResultBuffer data = obj.GetXDataForApplication(Dwg2dDbx.RepApplication);
            return data == null ? new TypedValue[0] : data.AsArray();
        }

        /// <summary>Tags an entity as drawn for a view from a model object.</summary>
        public static ResultBuffer RepData(string viewName, MdObjectId id)
        {
            // Values in order: application name, view name, model handle as a decimal string,
            // database id, sub index, project name and non-project drawing. Nulls are stored as
            // empty strings. ModelIdOf reads them back by these positions.
            return new ResultBuffer(
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, Dwg2dDbx.RepApplication),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, viewName),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, id.DbHandle.ToString(CultureInfo.InvariantCulture)),
                new TypedValue((int)DxfCode.ExtendedDataInteger32, id.DbId),
                new TypedValue((int)DxfCode.ExtendedDataInteger32, id.SubIndex),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, id.PrjName ?? string.Empty),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, id.NonPrjDwg ?? string.Empty));
        }

        /// <summary>The model object an entity was drawn for (null id when it was not drawn for a view).</summary>
        internal static MdObjectId ModelIdOf(ObjectId entityId)
        {
            // The default id, with an identity transform, comes back for null, erased or untagged
            // entities.
            MdObjectId id = new MdObjectId { Xform = Matrix3d.Identity };
            if (entityId.IsNull || entityId.IsErased)
                return id;
            using (OpenCloseTransaction tr = entityId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                TypedValue[] rep = RepOf(tr.GetObject(entityId, OpenMode.ForRead));
                // All seven values of RepData are needed.
                if (rep.Length < 7)
                    return id;
                // The handle is parsed as decimal, matching how RepData writes it. Project and
                // drawing names come back as empty strings, not null, when they were stored as
                // null.
                id.DbHandle = long.Parse((string)rep[2].Value, CultureInfo.InvariantCulture);
                id.DbId = Convert.ToInt32(rep[3].Value, CultureInfo.InvariantCulture);
                id.SubIndex = Convert.ToInt32(rep[4].Value, CultureInfo.InvariantCulture);
                id.PrjName = (string)rep[5].Value;
                id.NonPrjDwg = (string)rep[6].Value;
            }
            return id;
        }

        public ObjectId GetDwgRepresentation(ref MdObjectId modelObjectId)
        {
            foreach (ObjectId id in DwgRepresentations)
            {
                MdObjectId other = ModelIdOf(id);
                // Matches on handle, database id and non-project drawing, with null and empty
                // treated alike. Sub index and project name are not compared, so for several drawn
                // entities of one model object the first in model space order is returned.
                if (other.DbHandle == modelObjectId.DbHandle && other.DbId == modelObjectId.DbId
                    && string.Equals(other.NonPrjDwg ?? string.Empty, modelObjectId.NonPrjDwg ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                    return id;
            }
            return ObjectId.Null;
        }

        public MdObjectId GetModelEntity(ObjectId entityId) => ModelIdOf(entityId);

        /// <summary>A gap mark on the pipe: a rectangle of the gap's length across the pipe around the picked point.</summary>
        public ObjectId AddPipeGap(ObjectId containerId, MdObjectId pipeId, Point3d startPoint, Point3d endPoint, double outerDiameter, Point3d pickedPoint, double gapLength)
        {
            // For example, gapLength 10 and outerDiameter 4 draw a rectangle 10 long along the
            // pipe and 4 wide, centred on the picked point.
            return AddAlongPipe(pipeId, startPoint, endPoint, pickedPoint, gapLength / 2, outerDiameter / 2, "GAP");
        }

        /// <summary>Insulation drawn along the whole pipe: its outline widened by the thickness.</summary>
        public ObjectId AddPipeInsulation(ObjectId containerId, MdObjectId pipeId, Point3d startPoint, Point3d endPoint, double outerDiameter, Point3d pickedPoint, double thickness, string insulationType)
        {
            // The outline is centred on the pipe's midpoint and spans its full length. For a pipe
            // from (0,0) to (100,0) with outer diameter 10 and thickness 2, it runs from x 0 to
            // 100 and reaches 7 to either side.
            Point3d middle = startPoint + (endPoint - startPoint) / 2;
            return AddAlongPipe(pipeId, startPoint, endPoint, middle, startPoint.DistanceTo(endPoint) / 2, outerDiameter / 2 + thickness, insulationType);
        }

        private ObjectId AddAlongPipe(MdObjectId pipeId, Point3d startPoint, Point3d endPoint, Point3d centre, double halfLength, double halfWidth, string kind)
        {
            // along is the unit pipe direction; across is a perpendicular scaled to the half
            // width. The four corners go round the rectangle in order.
            Vector3d along = (endPoint - startPoint).GetNormal();
            Vector3d across = along.GetPerpendicularVector().GetNormal() * halfWidth;
            Point3d a = centre - along * halfLength, b = centre + along * halfLength;
            using (Transaction tr = m_db.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(m_db), OpenMode.ForWrite);
                Polyline outline = new Polyline();
                outline.SetDatabaseDefaults(m_db);
                Point3d[] corners = { a + across, b + across, b - across, a - across };
                for (int i = 0; i < corners.Length; i++)
                    outline.AddVertexAt(i, new Point2d(corners[i].X, corners[i].Y), 0, 0, 0);
                outline.Closed = true;
                ObjectId id = modelSpace.AppendEntity(outline);
                tr.AddNewlyCreatedDBObject(outline, true);
                // The tag is what makes DwgRepresentations list the outline for this view and
                // ModelIdOf resolve it to the pipe.
                outline.XData = RepData(Name, pipeId);
                tr.Commit();
                return id;
            }
        }

        public PnPSingleLineConfig LoadSingleLineConfig()
        {
            List<string> lines = Strings("S");
            // The saved lines start with an empty entry, so even an empty configuration leaves one
            // "S|" value; that is how a saved empty config loads as a config rather than null.
            // Empty lines are then dropped before parsing.
            return lines.Count == 0 ? null : PnPSingleLineConfig.FromLines(lines.Where(l => l.Length > 0));
        }

        public void SaveSingleLineConfig(PnPSingleLineConfig config) => SetStrings("S", new[] { string.Empty }.Concat(config.ToLines()));

        public int BOMLastUsedId
        {
            // A view that never stored the value reads as 0.
            get { return int.Parse(String("B") ?? "0", CultureInfo.InvariantCulture); }
            set { SetString("B", value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>The view's BOM tables ("T|type|handle").</summary>
        public List<ObjectId> BOMTableIds => Tables().Select(t => t.Item2).ToList();

        /// <summary>
        /// Each "T|type|handle" entry gives the table type in decimal and the handle in hex; for
        /// example "T|2|1A3" is type 2 with handle 0x1A3. Entries whose handle no longer resolves,
        /// or whose table is erased, are skipped.
        /// </summary>
        private List<Tuple<int, ObjectId>> Tables()
        {
            List<Tuple<int, ObjectId>> tables = new List<Tuple<int, ObjectId>>();
            foreach (string entry in Strings("T"))
            {
                string[] parts = entry.Split('|');
                if (m_db.TryGetObjectId(new Handle(long.Parse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture)), out ObjectId id) && !id.IsErased)
                    tables.Add(Tuple.Create(int.Parse(parts[0], CultureInfo.InvariantCulture), id));
            }
            return tables;
        }

        public bool HasBOMTable => Tables().Count > 0;

        public bool HasBOMTableType(int tableType) => Tables().Any(t => t.Item1 == tableType);

        public List<ObjectId> GetBOMTableIds(int tableType) => Tables().Where(t => t.Item1 == tableType).Select(t => t.Item2).ToList();

        /// <summary>
        /// -1 when the table is not registered on this view.
        /// </summary>
        public int GetBOMTableType(ObjectId tableId) => Tables().Where(t => t.Item2 == tableId).Select(t => t.Item1).DefaultIfEmpty(-1).First();

        /// <summary>
        /// Fills the template tables (or a new table beside the viewport) with the view's parts: one row per part type
        /// and size, numbered on from lastBOMId, with its count; the drawn entities get the row's BOM id.
        /// </summary>
        public bool CreateBOM(int tableType, List<ObjectId> templateTableIds, PlantOrthoBOMConfig config, bool placeTable, ref int lastBOMId)
        {
            // Null and erased ids are dropped; if none is left, nothing is registered or filled
            // and the result is false.
            List<ObjectId> tables = (templateTableIds ?? new List<ObjectId>()).Where(id => !id.IsNull && !id.IsErased).ToList();
            if (tables.Count == 0)
                return false;
            // The tables are appended to the view's existing registrations under the given type;
            // handles are written in hex, as Tables reads them.
            SetStrings("T", Strings("T").Concat(tables.Select(id => tableType.ToString(CultureInfo.InvariantCulture) + "|" + id.Handle.ToString())));
            return FillTables(tables, ref lastBOMId);
        }

        /// <summary>
        /// Numbering continues from the caller's lastBOMId.
        /// </summary>
        public bool UpdateBOM(int tableType, ref int lastBOMId) => FillTables(GetBOMTableIds(tableType), ref lastBOMId);

        public bool UpdateBOM()
        {
            // Numbering restarts, so the first row gets 1.
            int lastBOMId = 0;
            return FillTables(BOMTableIds, ref lastBOMId);
        }

        private bool FillTables(List<ObjectId> tables, ref int lastBOMId)
        {
            if (tables.Count == 0)
                return false;
            // part type and size of each drawn model object
            Dictionary<string, List<ObjectId>> rows = new Dictionary<string, List<ObjectId>>();
            // Holds the type and size of each key. Under key + "#" it also holds, as text in
            // Item1, the number of distinct model objects counted so far.
            Dictionary<string, Tuple<string, string>> descriptions = new Dictionary<string, Tuple<string, string>>();
            // A model object is counted once per key, by database id, handle and non-project
            // drawing. For example, two entities drawn for one pipe and one for another pipe of
            // the same type and size give three entities in rows and a QTY of 2.
            HashSet<string> seen = new HashSet<string>();
            foreach (ObjectId id in DwgRepresentations)
            {
                MdObjectId model = ModelIdOf(id);
                string[] part = PartOf(model);
                // Entities whose model object has no part data get no BOM row and keep their BOM
                // xdata.
                if (part == null)
                    continue;
                string key = part[0] + "|" + part[1];
                if (!rows.ContainsKey(key))
                {
                    rows[key] = new List<ObjectId>();
                    descriptions[key] = Tuple.Create(part[0], part[1]);
                }
                rows[key].Add(id);
                if (seen.Add(key + "|" + model.DbId + "|" + model.DbHandle + "|" + model.NonPrjDwg))
                    descriptions[key + "#"] = Tuple.Create(((descriptions.TryGetValue(key + "#", out var count) ? int.Parse(count.Item1, CultureInfo.InvariantCulture) : 0) + 1).ToString(CultureInfo.InvariantCulture), string.Empty);
            }
            using (Transaction tr = m_db.TransactionManager.StartTransaction())
            {
                // Only the first table of the list is written.
                Table table = (Table)tr.GetObject(tables[0], OpenMode.ForWrite);
                int columns = Math.Max(table.Columns.Count, 4);
                // One header row plus one row per type and size, with at least the four columns
                // written here; 3 groups make 4 rows.
                table.SetSize(rows.Count + 1, columns);
                string[] header = { "ITEM", "QTY", "DESCRIPTION", "SIZE" };
                for (int c = 0; c < header.Length; c++)
                    table.Cells[0, c].TextString = header[c];
                table.Cells[0, 0].Style = "_HEADER";
                int row = 1;
                // Keys are sorted ordinally, so rows and their numbers follow part type, then
                // size.
                foreach (string key in rows.Keys.OrderBy(k => k, StringComparer.Ordinal))
                {
                    // Pre-increment: with lastBOMId 5 and two groups, the rows get 6 and 7 and
                    // lastBOMId ends at 7.
                    string bomId = (++lastBOMId).ToString(CultureInfo.InvariantCulture);
                    table.Cells[row, 0].TextString = bomId;
                    table.Cells[row, 1].TextString = descriptions[key + "#"].Item1;
                    table.Cells[row, 2].TextString = descriptions[key].Item1;
                    table.Cells[row, 3].TextString = descriptions[key].Item2;
                    foreach (ObjectId id in rows[key])
                    {
                        DBObject drawn = tr.GetObject(id, OpenMode.ForWrite);
                        // Each entity drawn for the group is given the row's BOM id under the
                        // PnPDwg2dBOM application; FindBOMEntities reads it back.
                        drawn.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "PnPDwg2dBOM"), new TypedValue((int)DxfCode.ExtendedDataAsciiString, bomId));
                    }
                    row++;
                }
                tr.Commit();
            }
            // Stored on the view so that later numbering can go on from here.
            BOMLastUsedId = lastBOMId;
            return true;
        }

        /// <summary>The model objects drawn with the BOM id.</summary>
        public List<MdObjectId> FindBOMEntities(string bomId, ObjectId tableId)
        {
            List<MdObjectId> ids = new List<MdObjectId>();
            using (OpenCloseTransaction tr = m_db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in DwgRepresentations)
                {
                    ResultBuffer data = tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication("PnPDwg2dBOM");
                    TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                    // The second value is the BOM id, after the application name; entities without
                    // BOM xdata are skipped.
                    if (values.Length > 1 && (string)values[1].Value == bomId)
                    {
                        MdObjectId model = ModelIdOf(id);
                        // Contains keeps one entry per equal id, so several entities drawn for one
                        // object yield it once.
                        if (!ids.Contains(model))
                            ids.Add(model);
                    }
                }
            }
            return ids;
        }

        /// <summary>Part type and size of a model object (its part data); null when it is no part.</summary>
        private static string[] PartOf(MdObjectId id)
        {
            bool close = false;
            // close comes back true when the database has to be disposed here, which the finally
            // block does on every path.
            Database db = id.GetDatabase(true, ref close);
            if (db == null)
                return null;
            try
            {
                // The stored handle is looked up in the model object's database; an unknown handle
                // gives null.
                if (!db.TryGetObjectId(new Handle(id.DbHandle), out ObjectId objectId))
                    return null;
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    ResultBuffer data = tr.GetObject(objectId, OpenMode.ForRead).GetXDataForApplication("AcPp3dPart");
                    TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                    // Values 1 and 2 of the AcPp3dPart xdata are taken as part type and size, so
                    // at least three values are needed.
                    return values.Length > 2 ? new[] { Convert.ToString(values[1].Value, CultureInfo.InvariantCulture), Convert.ToString(values[2].Value, CultureInfo.InvariantCulture) } : null;
                }
            }
            finally
            {
                if (close)
                    db.Dispose();
            }
        }
    }

    /// <summary>
    /// The ortho BOM configuration (OrthoBOMConfig.xml): the iso-style table configuration and, per table, client
    /// settings; read from and written to its file, or kept in the drawing.
    /// </summary>
    [XmlRoot("PlantOrthoBOMConfig")]
    public class PlantOrthoBOMConfig
    {
        /// <summary>How an ortho BOM table groups its rows (074's table setup lists them in this order).</summary>
        public enum OrthoTableGroupBy { Default, Mixed, Itemized }

        /// <summary>
        /// UpgradeToVersion1 sets this to 1.
        /// </summary>
        [XmlAttribute] public int OrthoConfigVersion { get; set; }

        [XmlElement("IsoConfigDefinition")] public IsoConfigDefinition orthoConfigDefinition { get; set; }

        /// <summary>
        /// Starts as an empty list, so a configuration without ClientConfigs is not null after
        /// reading.
        /// </summary>
        [XmlArray("ClientConfigs"), XmlArrayItem("ClientConfig")]
        public List<PlantOrthoClientConfig> orthoClientDefinitions { get; set; } = new List<PlantOrthoClientConfig>();

        /// <summary>The client settings of one ortho BOM table, named as the table: the iso client settings' shape (the BOM setup page edits them as such).</summary>
        public class PlantOrthoClientConfig : Autodesk.ProcessPower.PnP3dIsoDbx.PnPClientIsoSettings
        {
            [XmlAttribute] public string Name { get; set; }
        }

        public class IsoLDSConfig
        {
            [XmlAttribute] public bool UseLDS { get; set; }
        }

        /// <summary>The configuration in the file (a PlantOrthoBOMConfig); null when the file is missing.</summary>
        public static object ReadConfigFromFile(string fileName)
        {
            // Only a missing file gives null; XML that does not deserialize makes XmlSerializer
            // throw.
            if (!File.Exists(fileName))
                return null;
            return FromXml(File.ReadAllText(fileName));
        }

        public static void WriteConfigToFile(string fileName, PlantOrthoBOMConfig config) => File.WriteAllText(fileName, config.ToXml());

        /// <summary>Takes the machine configuration's client settings the project configuration lacks; version 1 from then on.</summary>
        public void UpgradeToVersion1(PlantOrthoBOMConfig machineConfig)
        {
            if (machineConfig != null)
            {
                // Client settings are merged by Name, with exact case, and the project's own
                // entries win. The table configuration is only taken from the machine when the
                // project has none. The version becomes 1 even when machineConfig is null.
                foreach (PlantOrthoClientConfig client in machineConfig.orthoClientDefinitions)
                    if (!orthoClientDefinitions.Any(c => c.Name == client.Name))
                        orthoClientDefinitions.Add(client);
                if (orthoConfigDefinition == null)
                    orthoConfigDefinition = machineConfig.orthoConfigDefinition;
            }
            OrthoConfigVersion = 1;
        }

        internal string ToXml()
        {
            // Invariant culture keeps number formatting the same whatever the user's locale.
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(typeof(PlantOrthoBOMConfig)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        internal static PlantOrthoBOMConfig FromXml(string xml)
        {
            // The same serializer type as ToXml, so text written by ToXml reads back into a
            // PlantOrthoBOMConfig.
            using (StringReader reader = new StringReader(xml))
                return (PlantOrthoBOMConfig)new XmlSerializer(typeof(PlantOrthoBOMConfig)).Deserialize(reader);
        }
    }
}
