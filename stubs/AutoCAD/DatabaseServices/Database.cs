// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices.Database): objects by handle,
// the symbol tables, the named objects dictionary, transactions, and reading/saving the stand-in's own text drawing
// format (see DrawingFile.cs) in place of DWG.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        Current = 0,
        Newest = 0,
        AC1027 = 1,
        AC1032 = 2,
        AC1800 = 3,
        AC1021
    }

    public enum FileOpenMode
    {
        OpenForReadAndReadShare = 1,
        OpenForReadAndWriteNoShare = 2,
        OpenForReadAndAllShare = 3,
        OpenTryForReadShare = 4,
        OpenForReadAndWriteShare = 5,
    }

    public sealed partial class Database : DisposableWrapper
    {
        private readonly SortedDictionary<long, DBObject> m_objects = new SortedDictionary<long, DBObject>();
        private long m_nextHandle = 0x100;

        public Database() : this(true, true) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            // Both flags are ignored, so every database starts with the default tables and
            // records, whereas the host, given false for buildDefaultDrawing, makes an empty
            // database to read a file into.
            BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager { get; }

        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }

        /// <summary>The dimension style table, made with its "Standard" style when first asked for.</summary>
        public ObjectId DimStyleTableId
        {
            get
            {
                DimStyleTable table = Objects.OfType<DimStyleTable>().FirstOrDefault();
                if (table == null)
                {
                    table = new DimStyleTable();
                    AddDBObject(table, ObjectId.Null);
                    var standard = new DimStyleTableRecord { Name = "Standard" };
                    AddDBObject(standard, table.ObjectId);
                    table.AddRecord(standard);
                }
                return table.ObjectId;
            }
        }
        public ObjectId TableStyleDictionaryId { get; private set; }
        public ObjectId CurrentSpaceId { get; set; }
        /// <summary>True while model space is shown in tiled viewports; false in a layout (paper space).</summary>
        public bool TileMode { get; set; } = true;
        /// <summary>The paper space user coordinate system: origin and axes.</summary>
        public Geometry.Point3d Pucsorg { get; set; } = Geometry.Point3d.Origin;
        public Geometry.Vector3d Pucsxdir { get; set; } = Geometry.Vector3d.XAxis;
        public Geometry.Vector3d Pucsydir { get; set; } = Geometry.Vector3d.YAxis;
        /// <summary>The model space user coordinate system's axes.</summary>
        public Geometry.Vector3d Ucsxdir { get; set; } = Geometry.Vector3d.XAxis;
        public Geometry.Vector3d Ucsydir { get; set; } = Geometry.Vector3d.YAxis;
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Tablestyle { get; set; }

        /// <summary>File the drawing was read from or last saved to; empty for a new drawing.</summary>
        public string Filename { get; private set; } = string.Empty;
        public string OriginalFileName => Filename;

        /// <summary>The drawing's identity guid ("{...}"): made when first asked, kept in the drawing file.</summary>
        public string FingerprintGuid
        {
            get { return m_fingerprintGuid ?? (m_fingerprintGuid = Guid.NewGuid().ToString("B").ToUpperInvariant()); }
            set { m_fingerprintGuid = value; }
        }
        internal string m_fingerprintGuid;

        /// <summary>The drawing's insertion units (INSUNITS).</summary>
        public UnitsValue Insunits { get; set; } = UnitsValue.Undefined;
        public bool IsModified { get; internal set; }

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        /// <summary>Adds an object owned by ownerId (or by nothing) and gives it the next handle.</summary>
        internal ObjectId AddDBObject(DBObject obj, ObjectId ownerId) => AddDBObject(obj, ownerId, new Handle(m_nextHandle));

        internal ObjectId AddDBObject(DBObject obj, ObjectId ownerId, Handle handle)
        {
            if (obj == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (obj.Database != null)
                throw new Runtime.Exception(ErrorStatus.WrongDatabase);
            if (m_objects.ContainsKey(handle.Value))
                throw new Runtime.Exception(ErrorStatus.DuplicateKey);
            obj.Attach(this, handle, ownerId);
            m_objects[handle.Value] = obj;
            m_nextHandle = Math.Max(m_nextHandle, handle.Value + 1);
            IsModified = true;
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        /// <summary>Adds an object that has no owner yet; the caller sets the owner.</summary>
        public ObjectId AddDBObject(DBObject obj) => AddDBObject(obj, ObjectId.Null);

        internal void ReserveHandle(Handle handle) => m_nextHandle = Math.Max(m_nextHandle, handle.Value + 1);

        internal void RemoveDBObject(DBObject obj)
        {
            m_objects.Remove(obj.Handle.Value);
            obj.Detach();
        }

        internal void OnObjectModified(DBObject obj)
        {
            IsModified = true;
            ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
        }

        internal void OnObjectErased(DBObject obj, bool erased)
        {
            IsModified = true;
            ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased));
        }

        internal IEnumerable<DBObject> Objects => m_objects.Values;

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // The createIfNotFound flag and the identifier are ignored, so an unknown handle
            // always throws KeyNotFound, whereas the host, when asked to create, returns a new id
            // for the handle.
            if (TryGetObjectId(objHandle, out ObjectId id))
                return id;
            throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = m_objects.TryGetValue(handle.Value, out DBObject obj) ? obj.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        private T AddRoot<T>(T obj, long handle) where T : DBObject
        {
            AddDBObject(obj, ObjectId.Null, new Handle(handle));
            return obj;
        }

        /// <summary>The objects every drawing has, at fixed low handles.</summary>
        private void BuildDefaultDrawing()
        {
            var blockTable = AddRoot(new BlockTable(), 1);
            var layerTable = AddRoot(new LayerTable(), 2);
            var namedObjects = AddRoot(new DBDictionary(), 0xC);
            var regAppTable = AddRoot(new RegAppTable(), 3);
            var textStyleTable = AddRoot(new TextStyleTable(), 4);
            var linetypeTable = AddRoot(new LinetypeTable(), 5);
            BlockTableId = blockTable.ObjectId;
            LayerTableId = layerTable.ObjectId;
            NamedObjectsDictionaryId = namedObjects.ObjectId;
            RegAppTableId = regAppTable.ObjectId;
            TextStyleTableId = textStyleTable.ObjectId;
            LinetypeTableId = linetypeTable.ObjectId;

            var tableStyles = new DBDictionary();
            AddDBObject(tableStyles, NamedObjectsDictionaryId, new Handle(0xD));
            namedObjects.AddEntry("ACAD_TABLESTYLE", tableStyles.ObjectId);
            TableStyleDictionaryId = tableStyles.ObjectId;
            var mleaderStyles = new DBDictionary();
            AddDBObject(mleaderStyles, NamedObjectsDictionaryId, new Handle(0xE));
            namedObjects.AddEntry("ACAD_MLEADERSTYLE", mleaderStyles.ObjectId);
            var mleaderStandard = new MLeaderStyle();
            AddDBObject(mleaderStandard, mleaderStyles.ObjectId, new Handle(0x18));
            mleaderStyles.AddEntry("Standard", mleaderStandard.ObjectId);
            var tableStandard = new TableStyle();
            AddDBObject(tableStandard, TableStyleDictionaryId, new Handle(0x19));
            tableStyles.AddEntry("Standard", tableStandard.ObjectId);
            Tablestyle = tableStandard.ObjectId;

            var modelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            AddDBObject(modelSpace, BlockTableId, new Handle(0x10));
            blockTable.AddRecord(modelSpace);
            var paperSpace = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            AddDBObject(paperSpace, BlockTableId, new Handle(0x11));
            blockTable.AddRecord(paperSpace);
            var layer0 = new LayerTableRecord { Name = "0" };
            AddDBObject(layer0, LayerTableId, new Handle(0x12));
            layerTable.AddRecord(layer0);
            var acad = new RegAppTableRecord { Name = "ACAD" };
            AddDBObject(acad, RegAppTableId, new Handle(0x13));
            regAppTable.AddRecord(acad);
            var standard = new TextStyleTableRecord { Name = "Standard" };
            AddDBObject(standard, TextStyleTableId, new Handle(0x14));
            textStyleTable.AddRecord(standard);
            long handle = 0x15;
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                var linetype = new LinetypeTableRecord { Name = name };
                AddDBObject(linetype, LinetypeTableId, new Handle(handle++));
                linetypeTable.AddRecord(linetype);
            }

            CurrentSpaceId = modelSpace.ObjectId;
            Clayer = layer0.ObjectId;
            Textstyle = standard.ObjectId;
            IsModified = false;
        }

        /// <summary>Reads a drawing in the stand-in's text format (the DWG reader of the host).</summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) =>
            ReadDwgFile(fileName, System.IO.FileShare.Read, allowCPConversion, password);

        public void ReadDwgFile(string fileName, System.IO.FileShare fileSharing, bool allowCPConversion, string password)
        {
            // The share mode, code-page flag and password are ignored here, whereas the host uses
            // them when it opens a DWG file.
            if (!System.IO.File.Exists(fileName))
                throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            DrawingFile.Read(this, fileName);
            Filename = System.IO.Path.GetFullPath(fileName);
            IsModified = false;
        }

        /// <summary>
        /// This does nothing in this stub, whereas the host reads every object into memory and
        /// releases the file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        /// <summary>
        /// Adds the linetypes named (or all, for "*") from a linetype file ("*NAME,description" lines), looked for
        /// as given, then in the host's folder.
        /// </summary>
        public void LoadLineTypeFile(string lineTypeName, string fileName)
        {
            string path = System.IO.File.Exists(fileName) ? fileName : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!System.IO.File.Exists(path))
                throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            var table = (LinetypeTable)LinetypeTableId.Object;
            bool found = false;
            foreach (string line in System.IO.File.ReadAllLines(path).Where(l => l.StartsWith("*")))
            {
                string[] fields = line.Substring(1).Split(new[] { ',' }, 2);
                if (lineTypeName != "*" && !string.Equals(fields[0].Trim(), lineTypeName, StringComparison.OrdinalIgnoreCase))
                    continue;
                found = true;
                // A linetype already in the table is skipped here, whereas the host throws
                // eDuplicateRecordName for it.
                if (table.Has(fields[0].Trim()))
                    continue;
                // Only the name and description are kept, and the pattern line after each header
                // is not read, whereas the host loads the dashes as well.
                var record = new LinetypeTableRecord { Name = fields[0].Trim(), AsciiDescription = fields.Length > 1 ? fields[1].Trim() : string.Empty };
                AddDBObject(record, LinetypeTableId);
                table.AddRecord(record);
            }
            if (!found)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, lineTypeName);
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
            DrawingFile.Write(this, fileName);
            Filename = System.IO.Path.GetFullPath(fileName);
            IsModified = false;
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(Filename));
        }

        /// <summary>
        /// The backup-and-rename flag and the security argument are ignored here, whereas the host
        /// acts on both.
        /// </summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => SaveAs(fileName, version);

        public void Save()
        {
            if (string.IsNullOrEmpty(Filename))
                throw new Runtime.Exception(ErrorStatus.FileNotFound, "The drawing has no file name.");
            SaveAs(Filename, DwgVersion.Current);
        }
    }

    /// <summary>Stand-in for the host's application services: the working database.</summary>
    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; set; } = new HostApplicationServices();

        public string Product => "CAD host stand-in";

        /// <summary>The user's roaming settings folder of the host.</summary>
        public string RoamableRootFolder { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CADHost");

        private static Database s_workingDatabase;

        public static Database WorkingDatabase
        {
            get => s_workingDatabase ??= new Database(true, true);
            set => s_workingDatabase = value;
        }

        public virtual string Program => "acad";

        /// <summary>
        /// Both registry keys are empty strings in this stub, whereas the host returns its
        /// product's registry paths.
        /// </summary>
        public virtual string MachineRegistryProductRootKey => string.Empty;

        public virtual string UserRegistryProductRootKey => string.Empty;

        public virtual string AlternateFontName => "simplex.shx";

        /// <summary>The host's environment: the process environment variable of the name.</summary>
        public virtual string GetEnvironmentVariable(string name) => Environment.GetEnvironmentVariable(name);

        /// <summary>
        /// The file's full path when it exists as named, else in the host's support folders (the host program's folder
        /// and those it loaded modules from), else an empty string.
        /// </summary>
        public virtual string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (File.Exists(fileName))
                return Path.GetFullPath(fileName);
            IEnumerable<string> folders = new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => Path.GetDirectoryName(a.Location)));
            // The database and hint are ignored, and a file that is not found gives an empty
            // string, whereas the host throws eFileNotFound.
            return folders.Select(folder => Path.Combine(folder, fileName)).FirstOrDefault(File.Exists) ?? string.Empty;
        }
    }
}
