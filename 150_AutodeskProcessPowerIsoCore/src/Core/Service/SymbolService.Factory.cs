/*
 * Reads a drawing template into a library database, looks up named blocks, dimension styles, text
 * styles and multileader styles there, and copies them into output drawings. Library builds the
 * database on its first read, so the first Find or Clone call triggers the template read.
 * Terminate disposes the database and clears it, so a later access reads the template again. Clone
 * methods return an id in the target database. When the target is the library itself, they return
 * the library's own id; when the name already exists in the target, they keep that record. Extents
 * are read in whichever database holds the block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// The symbol library: the blocks, dimension styles, text styles and multileader styles of the
    /// drawing template named by the settings (Files.DrawingTemplate, taken from the controller's
    /// working directory by the configuration), read on first use; with no template a default drawing's styles stand.
    /// Find* look a name up in the library, Clone* copy it into an output drawing and give the copy.
    /// </summary>
    public class SymbolService : ControlledService
    {
        /// <summary>
        /// Held from the first read of Library until Terminate or the setter replaces it; null
        /// means the next access reads the template.
        /// </summary>
        private Database _library;

        public SymbolService(Controller controller)
            : base(controller)
        {
        }

        /// <summary>
        /// The drawing template's path (the configuration's Init has taken a relative one from the
        /// working directory), or null when none is set.
        /// </summary>
        public string TemplatePath
        {
            get
            {
                string path = Controller.Config.Settings?.Files?.DrawingTemplate;
                // An empty setting counts as none, so the library's check needs only a null test.
                return string.IsNullOrEmpty(path) ? null : path;
            }
        }

        public Database Library
        {
            get
            {
                if (_library == null)
                {
                    // Database(true, true) builds a default drawing with its standard tables, so
                    // with no template, or a missing file, the library holds the default styles.
                    var db = new Database(true, true);
                    string path = TemplatePath;
                    // A path that is set but not found on disk is not an error; the default
                    // drawing stands.
                    if (path != null && File.Exists(path))
                        db.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, null);
                    _library = db;
                }
                return _library;
            }
            // The setter replaces the field without disposing the database held before.
            set { _library = value; }
        }

        /// <summary>
        /// Alias of Library; reading it also triggers the first-use read.
        /// </summary>
        public Database Template => Library;

        public override void Terminate()
        {
            // Clearing the field after disposing makes the next access read afresh instead of
            // using a disposed database.
            _library?.Dispose();
            _library = null;
            base.Terminate();
        }

        public ObjectId FindBlock(string name) => FindBlock(name, false);

        /// <summary>
        /// A block of the library; with symbolsOnly, layouts and anonymous blocks are not taken.
        /// </summary>
        public ObjectId FindBlock(string name, bool symbolsOnly)
        {
            ObjectId id = Find(Library.BlockTableId, name);
            // The transaction is opened only when a record was found and filtering was asked for.
            if (!id.IsNull && symbolsOnly)
            {
                using (Transaction tr = Library.TransactionManager.StartTransaction())
                {
                    var btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                    if (btr.IsLayout || btr.IsAnonymous)
                        id = ObjectId.Null;
                }
            }
            return id;
        }

        public ObjectId FindDimStyle(string name) => Find(Library.DimStyleTableId, name);

        public ObjectId FindTextStyle(string name) => Find(Library.TextStyleTableId, name);

        public ObjectId FindMLeaderStyle(string name) => FindEntry(Library, "ACAD_MLEADERSTYLE", name);

        public ObjectId CloneBlock(string name, Database db) => CloneBlock(name, db, false);

        /// <summary>
        /// Copies the library's block into db (a block of that name already there is kept).
        /// </summary>
        public ObjectId CloneBlock(string name, Database db, bool purgeable)
        {
            // The purgeable flag is passed as symbolsOnly, so with it a layout or anonymous block
            // of that name gives Null.
            ObjectId source = FindBlock(name, purgeable);
            if (source.IsNull)
                return ObjectId.Null;
            // Copying into the library would copy a block onto itself, so the library's own id is
            // returned.
            if (db == Library)
                return source;
            using (var mapping = new IdMapping())
            {
                // With DuplicateRecordCloning.Ignore an existing block of the name is kept, and
                // the mapping then gives that block's id in db.
                db.WblockCloneObjects(new ObjectIdCollection { source }, db.BlockTableId, mapping, DuplicateRecordCloning.Ignore, false);
                return mapping.Lookup(source).Value;
            }
        }

        /// <summary>
        /// Copies the library's dimension style into db, with its text style.
        /// </summary>
        public ObjectId CloneDimStyle(string name, Database db)
        {
            ObjectId source = FindDimStyle(name);
            // CloneRecord returns the source itself when it is Null or already in db's database;
            // nothing more is needed then.
            ObjectId id = CloneRecord(source, db.DimStyleTableId, () => new DimStyleTableRecord());
            // A dimension style already in db also gets past this check, so the text-style step
            // below sets its text style as well.
            if (id.IsNull || id == source)
                return id;
            string textStyle;
            using (Transaction tr = source.Database.TransactionManager.StartTransaction())
            {
                var record = (DimStyleTableRecord)tr.GetObject(source, OpenMode.ForRead);
                // The text style is carried across by name, because the library's ids mean nothing
                // in db.
                textStyle = record.Dimtxsty.IsNull ? null : ((TextStyleTableRecord)tr.GetObject(record.Dimtxsty, OpenMode.ForRead)).Name;
            }
            // A null name gives Null through Find, so the dimension style then keeps its current
            // text style.
            ObjectId text = CloneTextStyle(textStyle, db);
            if (!text.IsNull)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ((DimStyleTableRecord)tr.GetObject(id, OpenMode.ForWrite)).Dimtxsty = text;
                    tr.Commit();
                }
            }
            return id;
        }

        public ObjectId CloneTextStyle(string name, Database db) =>
            CloneRecord(FindTextStyle(name), db.TextStyleTableId, () => new TextStyleTableRecord());

        public ObjectId CloneMLeaderStyle(string name, Database db)
        {
            ObjectId source = FindMLeaderStyle(name);
            // Returns Null for a missing name, and the library's own id when the target is the
            // library.
            if (source.IsNull || db == Library)
                return source;
            ObjectId existing = FindEntry(db, "ACAD_MLEADERSTYLE", name);
            if (!existing.IsNull)
                return existing;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var styles = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                var dictionary = (DBDictionary)tr.GetObject(styles.GetAt("ACAD_MLEADERSTYLE"), OpenMode.ForWrite);
                // The new style takes MLeaderStyle's default settings; only the name comes from
                // the library.
                var style = new MLeaderStyle();
                ObjectId id = dictionary.SetAt(name, style);
                // Registering the style with the transaction lets the commit keep it.
                tr.AddNewlyCreatedDBObject(style, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Whether the library's block holds an attribute definition for each tag.
        /// </summary>
        public bool HasAttributeDefinitions(string blockName, List<string> tags)
        {
            ObjectId id = FindBlock(blockName);
            if (id.IsNull)
                return false;
            using (Transaction tr = Library.TransactionManager.StartTransaction())
            {
                var btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                // Tags are compared ignoring case, so a definition tagged SIZE matches a requested
                // size.
                var defined = new HashSet<string>(btr.Cast<ObjectId>().Select(e => tr.GetObject(e, OpenMode.ForRead))
                    .OfType<AttributeDefinition>().Select(a => a.Tag), System.StringComparer.OrdinalIgnoreCase);
                // A null list asks only whether any definition exists; an empty list gives the
                // same result, since All over nothing is true.
                return btr.HasAttributeDefinitions && (tags == null || tags.All(defined.Contains));
            }
        }

        /// <summary>
        /// A null reference is sent to the Null-id overload and gets the origin point.
        /// </summary>
        public Extents3d GetBlockExtents(BlockReference reference, Fitting fitting) =>
            reference == null ? GetBlockExtents(ObjectId.Null, fitting) : GetBlockExtents(reference.BlockTableRecord, fitting);

        /// <summary>
        /// The extents of the block's entities in its own coordinates (attributes left out); an
        /// empty or missing block gives the point at the origin.
        /// </summary>
        public Extents3d GetBlockExtents(ObjectId blockId, Fitting fitting)
        {
            // This starting value is returned for a Null id and when no entity yields extents.
            var extents = new Extents3d(Point3d.Origin, Point3d.Origin);
            if (blockId.IsNull)
                return extents;
            // The flag keeps the origin out of the box: a block spanning (5,5) to (9,9) gives that
            // box, not (0,0) to (9,9).
            bool first = true;
            // The transaction is opened on the block's own database, so blocks of the library and
            // of output drawings both work.
            using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
            {
                var btr = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    var entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    // Attribute definitions are skipped so their text does not widen the box.
                    if (entity == null || entity is AttributeDefinition)
                        continue;
                    Extents3d e;
                    // Entities whose extents cannot be computed throw here and are passed over.
                    try { e = entity.GeometricExtents; }
                    catch (Autodesk.AutoCAD.Runtime.Exception) { continue; }
                    if (first)
                        extents = e;
                    else
                        extents.AddExtents(e);
                    first = false;
                }
            }
            return extents;
        }

        private static ObjectId Find(ObjectId tableId, string name)
        {
            // An empty name or a Null table gives Null without opening a transaction.
            if (string.IsNullOrEmpty(name) || tableId.IsNull)
                return ObjectId.Null;
            using (Transaction tr = tableId.Database.TransactionManager.StartTransaction())
            {
                var table = (SymbolTable)tr.GetObject(tableId, OpenMode.ForRead);
                // Has is checked first because the indexer throws for a missing name.
                return table.Has(name) ? table[name] : ObjectId.Null;
            }
        }

        private static ObjectId FindEntry(Database db, string dictionaryName, string name)
        {
            if (string.IsNullOrEmpty(name))
                return ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var named = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                // A drawing without the dictionary gives Null instead of an error.
                if (!named.Contains(dictionaryName))
                    return ObjectId.Null;
                var dictionary = (DBDictionary)tr.GetObject(named.GetAt(dictionaryName), OpenMode.ForRead);
                return dictionary.Contains(name) ? dictionary.GetAt(name) : ObjectId.Null;
            }
        }

        /// <summary>
        /// A record of the target table of the source's name: the one there, else a new one taking
        /// the source's text size.
        /// </summary>
        private ObjectId CloneRecord(ObjectId source, ObjectId targetTableId, System.Func<SymbolTableRecord> create)
        {
            // A source in the target's own database is already where it is wanted.
            if (source.IsNull || source.Database == targetTableId.Database)
                return source;
            string name;
            double textSize = 0;
            using (Transaction tr = source.Database.TransactionManager.StartTransaction())
            {
                var record = (SymbolTableRecord)tr.GetObject(source, OpenMode.ForRead);
                name = record.Name;
                // Only text style records carry a text size; for other kinds the 0 goes unused.
                textSize = (record as TextStyleTableRecord)?.TextSize ?? 0;
            }
            ObjectId existing = Find(targetTableId, name);
            // A record of that name already in the target is returned as it stands.
            if (!existing.IsNull)
                return existing;
            using (Transaction tr = targetTableId.Database.TransactionManager.StartTransaction())
            {
                var table = (SymbolTable)tr.GetObject(targetTableId, OpenMode.ForWrite);
                // The factory supplies the record type that matches the target table.
                SymbolTableRecord copy = create();
                copy.Name = name;
                // Copying the size keeps a fixed-height text style at its height; 0 leaves the
                // height to each text.
                if (copy is TextStyleTableRecord text)
                    text.TextSize = textSize;
                ObjectId id = table.Add(copy);
                // The record is added to the table first, then registered so that the commit keeps
                // it.
                tr.AddNewlyCreatedDBObject(copy, true);
                tr.Commit();
                return id;
            }
        }
    }
}
