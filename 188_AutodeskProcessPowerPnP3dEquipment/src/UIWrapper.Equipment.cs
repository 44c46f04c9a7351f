using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>
    /// The equipment commands' state and drawing work: the type being created or modified (m_selectedType), the
    /// equipment and nozzle being edited, inserting an equipment (a PnP3dObjects.Equipment whose ports are its
    /// nozzles, joined to the pipes that end at them) and writing changes back.
    /// </summary>
    public static partial class UIWrapper
    {
        public static EquipmentHelper m_EquipmentHelper = new EquipmentHelper();
        public static EquipmentType m_selectedType;
        public static NozzleInfo m_selectedNozzle;
        public static int m_currentPortIndex = -1;
        public static string m_snapshotBlock;
        public static double m_snapshotBlockScale = 1;
        public static ObjectId CurrentEquipmentId = ObjectId.Null;
        public static Dictionary<string, string> NozzlePropertyOverwrites;
        public static bool IsEquipmentCommandActive;

        /// <summary>Whether the command was started from the shortcut menu (the piping module's m_contextMenuCall).</summary>
        public static bool IsContextMenuCall
        {
            get { return m_contextMenuCall; }
            set { m_contextMenuCall = value; }
        }

        /// <summary>How near (drawing units) a pipe's end must be to a nozzle to be connected to it.</summary>
        public const double ConnectTolerance = 1e-6;

        /// <summary>The settings each type was last created with (by GUID), kept for the session.</summary>
        private static readonly Dictionary<string, EquipmentType> s_settings = new Dictionary<string, EquipmentType>();

        public static PartsRepository.PartsRepository GetRepository()
        {
            ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
            return piping == null ? null : PartsRepository.PartsRepository.AttachedRepository(piping.DataLinksManager.GetPnPDatabase(), true);
        }

        public static DataLinksManager GetDataLinksManager()
        {
            ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
            return piping?.DataLinksManager;
        }

        public static string GetCreateDlgCaption() { return "Create Equipment"; }

        public static string GetModifyDlgCaption()
        {
            return m_selectedType == null ? "Modify Equipment" : "Modify Equipment - " + m_selectedType.EquipmentTag;
        }

        public static string GetSnapshotDirectory()
        {
            string folder = EquipmentHelper.PackageFolder;
            return folder == null ? string.Empty : Path.Combine(folder, "Templates");
        }

        /// <summary>The parameters of an outlet of a shape: its diameter (D) and position (H) as the shape's parameters give them.</summary>
        /// <summary>
        /// The names of the parameters that size an outlet of a shape (0 its bottom, 1 its top): the diameters (D, or D1
        /// at the bottom and D2 at the top of a shape with two), as the shape has them.
        /// </summary>
        public static void GetOutletInfo(string shapeName, int outletId, List<string> parameters)
        {
            CategoryInfo shape;
            if (!EquipmentPrimitives.GetPrimitives().TryGetValue(shapeName, out shape))
                return;
            string own = outletId == 0 ? "D1" : "D2";
            foreach (ParameterInfo pi in shape.Parameters)
            {
                if (pi.Name == own || (pi.Name == "D" && shape.Parameters[own] == null))
                    parameters.Add(pi.Name);
            }
        }

        /// <summary>The type's settings from the last time it was placed (its parameters and shapes), when there are any.</summary>
        public static void RetrieveSettings(EquipmentType eqt)
        {
            EquipmentType kept;
            if (eqt == null || eqt.GUID == null || !s_settings.TryGetValue(eqt.GUID, out kept))
                return;
            eqt.Parameters = kept.Parameters.Copy();
            eqt.Categories = kept.Categories.Select(c => (CategoryInfo)c.Clone()).ToList();
        }

        public static void SaveSettings(EquipmentType eqt)
        {
            if (eqt != null && eqt.GUID != null)
                s_settings[eqt.GUID] = new EquipmentType(eqt);
        }

        /// <summary>Where a nozzle is, relative to the equipment's position, and the way it points (from its location and parameters).</summary>
        public static void NozzleOffset(NozzleInfo nozzle, out Vector3d offset, out Vector3d direction)
        {
            Func<string, double> value = name =>
            {
                double d;
                ParameterInfo pi = nozzle.Parameters[name];
                return pi != null && double.TryParse(pi.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
            };
            double angle = value("A") * Math.PI / 180;
            Vector3d radial = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);
            switch ((NozzleLocation)nozzle.LocationIndex)
            {
                case NozzleLocation.Top:
                    offset = radial * value("R") + Vector3d.ZAxis * value("L");
                    direction = Vector3d.ZAxis;
                    break;
                case NozzleLocation.Bottom:
                    offset = radial * value("R") - Vector3d.ZAxis * value("L");
                    direction = -Vector3d.ZAxis;
                    break;
                case NozzleLocation.Custom:
                    offset = new Vector3d(value("LX1"), value("LY1"), value("LZ1"));
                    direction = offset.Length == 0 ? Vector3d.XAxis : offset.GetNormal();
                    break;
                default:
                    offset = radial * value("L") + Vector3d.ZAxis * value("H");
                    direction = radial;
                    break;
            }
        }

        /// <summary>
        /// Asks for the insertion point and places the selected type there: an equipment with the type's class, tag,
        /// elevation and a port per nozzle, each nozzle connected to the pipes that have a free end at it. The new
        /// equipment becomes the current one. False when no type is selected or the point is not given.
        /// </summary>
        public static bool insertEquipment()
        {
            if (m_selectedType == null)
                return false;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult pr = ed.GetPoint(new PromptPointOptions("\nSpecify insertion point"));
            if (pr.Status != PromptStatus.OK)
                return false;
            InsertAt(new Point3d(pr.Value.X, pr.Value.Y, m_selectedType.Elevation));
            return true;
        }

        /// <summary>Places the selected type at the point (as insertEquipment does once the point is given).</summary>
        private static void InsertAt(Point3d position)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                Equipment equipment = new Equipment();
                ms.AppendEntity(equipment);
                tr.AddNewlyCreatedDBObject(equipment, true);
                CurrentEquipmentId = equipment.ObjectId;
                Write(tr, equipment, position, m_selectedType);
                tr.Commit();
            }
            LinkToRow(CurrentEquipmentId, m_selectedType);
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n{0} {1} created.", m_selectedType.DisplayName, CurrentEquipmentId.Handle);
        }

        /// <summary>Writes the selected type back to the current equipment (its nozzles reconnected); false without one.</summary>
        public static bool applyChanges(bool keepConnections)
        {
            return applyChanges(CurrentEquipmentId, m_selectedType, keepConnections);
        }

        public static bool applyChanges(ObjectId equipmentId, EquipmentType eqt)
        {
            return applyChanges(equipmentId, eqt, true);
        }

        /// <summary>
        /// Writes the type to the equipment: its data and nozzles; the nozzles' connections are then made anew, to the
        /// pipes that end at them (so a nozzle still in place keeps its pipe either way).
        /// </summary>
        public static bool applyChanges(ObjectId equipmentId, EquipmentType eqt, bool keepConnections)
        {
            if (eqt == null || equipmentId.IsNull)
                return false;
            using (Transaction tr = equipmentId.Database.TransactionManager.StartTransaction())
            {
                Equipment equipment = (Equipment)tr.GetObject(equipmentId, OpenMode.ForWrite);
                foreach (PartConnection c in equipment.GetConnections())
                    equipment.Disconnect((Part)tr.GetObject(c.OtherPartId, OpenMode.ForWrite));
                Write(tr, equipment, equipment.Position, eqt);
                tr.Commit();
            }
            LinkToRow(equipmentId, eqt);
            return true;
        }

        /// <summary>
        /// Gives equipment in a drawing of the piping part its row in its class's table, with its tag (113 links it once:
        /// equipment already linked keeps its row, which takes the tag).
        /// </summary>
        private static void LinkToRow(ObjectId equipmentId, EquipmentType eqt)
        {
            DataLinksManager dlm = GetDataLinksManager();
            if (dlm != null && dlm.GetDrawingId(equipmentId.Database) > 0 && dlm.GetPnPDatabase().Tables.Contains(eqt.PartType))
                dlm.CreateLinkSetProperties(equipmentId, eqt.PartType, new StringCollection { "Tag" }, new StringCollection { eqt.EquipmentTag });
        }

        private static void Write(Transaction tr, Equipment equipment, Point3d position, EquipmentType eqt)
        {
            equipment.PartType = eqt.PartType;
            equipment.Size = eqt.PartSubType;
            equipment.ScriptName = eqt.Name;
            equipment.Position = position;
            equipment.Tag = eqt.EquipmentTag;
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(EquipmentType)).Serialize(writer, eqt);
                equipment.TypeData = writer.ToString();
            }
            PortCollection ports = new PortCollection();
            foreach (NozzleInfo nozzle in eqt.Nozzles)
            {
                Vector3d offset, direction;
                NozzleOffset(nozzle, out offset, out direction);
                ports.Add(new Port(nozzle.PortName, position + offset, direction));
            }
            equipment.SetPorts(ports);
            ConnectNozzlesToPipes(tr, equipment);
        }

        /// <summary>
        /// Connects each nozzle of the equipment (open for write; or each port of a part 028 places) to the parts
        /// with a port at the nozzle that is not connected yet; the number of connections made.
        /// </summary>
        public static int ConnectNozzlesToPipes(Transaction tr, Part equipment)
        {
            int count = 0;
            BlockTableRecord owner = (BlockTableRecord)tr.GetObject(equipment.OwnerId, OpenMode.ForRead);
            List<Part> parts = owner.Cast<ObjectId>().Where(id => id != equipment.ObjectId)
                .Select(id => tr.GetObject(id, OpenMode.ForRead) as Part).Where(p => p != null && !(p is Equipment) && !(p is Support)).ToList();
            foreach (Port nozzle in equipment.GetPorts())
            {
                foreach (Part part in parts)
                {
                    List<PartConnection> connections = part.GetConnections();
                    foreach (Port port in part.GetPorts())
                    {
                        if (port.Position.DistanceTo(nozzle.Position) > ConnectTolerance || connections.Any(c => c.Port == port.Name))
                            continue;
                        part.UpgradeOpen();
                        equipment.Connect(nozzle.Name, part, port.Name);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The equipment type an equipment was placed with (null for another object), with the tag its row has now when
        /// it has a row (the tag may have changed since).
        /// </summary>
        public static EquipmentType retrieveFromInstance(ObjectId id)
        {
            DataLinksManager dlm = GetDataLinksManager();
            int rowId = dlm == null ? -1 : dlm.FindAcPpRowId(id);
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Equipment equipment = tr.GetObject(id, OpenMode.ForRead) as Equipment;
                if (equipment == null || string.IsNullOrEmpty(equipment.TypeData))
                    return null;
                using (StringReader reader = new StringReader(equipment.TypeData))
                {
                    EquipmentType eqt = (EquipmentType)new XmlSerializer(typeof(EquipmentType)).Deserialize(reader);
                    eqt.Elevation = equipment.Position.Z;
                    if (rowId > 0 && dlm.HasProperty(rowId, "Tag"))
                        eqt.EquipmentTag = dlm.GetProperties(rowId, new StringCollection { "Tag" }, false)[0];
                    return eqt;
                }
            }
        }

        /// <summary>As retrieveFromInstance, for adding a nozzle: the equipment becomes the current one.</summary>
        public static EquipmentType retrieveFromInstanceForAdd(ObjectId id)
        {
            EquipmentType eqt = retrieveFromInstance(id);
            if (eqt != null)
                CurrentEquipmentId = id;
            return eqt;
        }

        /// <summary>Asks for an equipment to modify; it becomes the current equipment and its type the selected type.</summary>
        public static bool selectEquipmentForModify()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityResult pr = ed.GetEntity(new PromptEntityOptions("\nSelect equipment"));
            if (pr.Status != PromptStatus.OK)
                return false;
            EquipmentType eqt = retrieveFromInstance(pr.ObjectId);
            if (eqt == null)
            {
                ed.WriteMessage("\nThe object is no equipment.");
                return false;
            }
            CurrentEquipmentId = pr.ObjectId;
            m_selectedType = eqt;
            return true;
        }

        /// <summary>Takes the selected nozzle (m_selectedNozzle) off the selected type.</summary>
        public static void RemoveNozzle()
        {
            if (m_selectedType != null && m_selectedNozzle != null)
                m_selectedType.Nozzles.RemoveAll(n => n.PortIndex == m_selectedNozzle.PortIndex);
        }

        public static void clearPickFirstSet()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new ObjectId[0]);
        }

        /// <summary>Where a nozzle (port "N" + index) of the equipment is and the way it points; the equipment's position when it has no such nozzle.</summary>
        public static void getNozzleLocation(ObjectId equipmentId, int portIndex, out Point3d location, out Vector3d direction)
        {
            using (Transaction tr = equipmentId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Part part = (Part)tr.GetObject(equipmentId, OpenMode.ForRead);
                Port port = part.GetPorts().FirstOrDefault(p => p.Name == "N" + portIndex);
                location = port == null ? part.Position : port.Position;
                direction = port == null ? Vector3d.XAxis : port.Direction;
            }
        }

        /// <summary>Marks the selected nozzle among the type's nozzles (Tag), unmarking the others; bOneMarked tells whether one was.</summary>
        public static void markNozzle(EquipmentType eqt, ref bool bOneMarked)
        {
            bOneMarked = false;
            foreach (NozzleInfo ni in eqt.Nozzles)
            {
                ni.Tag = m_selectedNozzle != null && ni.PortIndex == m_selectedNozzle.PortIndex;
                bOneMarked |= ni.Tag;
            }
        }

        /// <summary>Asks for a pipe and places the selected nozzle where the pipe ends nearest the equipment, pointing along the pipe.</summary>
        public static bool selectLine(EquipmentType eqt)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityResult pr = ed.GetEntity(new PromptEntityOptions("\nSelect line"));
            if (pr.Status != PromptStatus.OK || m_selectedNozzle == null || CurrentEquipmentId.IsNull)
                return false;
            using (Transaction tr = pr.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Pipe pipe = tr.GetObject(pr.ObjectId, OpenMode.ForRead) as Pipe;
                Part equipment = (Part)tr.GetObject(CurrentEquipmentId, OpenMode.ForRead);
                if (pipe == null)
                    return false;
                Point3d end = pipe.StartPoint.DistanceTo(equipment.Position) <= pipe.EndPoint.DistanceTo(equipment.Position) ? pipe.StartPoint : pipe.EndPoint;
                Vector3d offset = end - equipment.Position;
                m_selectedNozzle.LocationIndex = (int)NozzleLocation.Custom;
                m_selectedNozzle.Parameters.Clear();
                m_selectedNozzle.InitSubTypeSpecificParameters();
                m_selectedNozzle.Parameters["LX1"].Value = offset.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                m_selectedNozzle.Parameters["LY1"].Value = offset.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                m_selectedNozzle.Parameters["LZ1"].Value = offset.Z.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            }
            return true;
        }
    }

    /// <summary>The requests of the nozzle editor's loop (ModelessDialogManager reasons).</summary>
    public enum NozzleEditCodes
    {
        NEC_KILLCMD = 1,
        NEC_OKCMD = 2,
        NEC_SELECTLINEFOR_LOCATION = 3,
        NEC_SELECTSLOPEDLINEFOR_LOCATION = 4,
        NEC_REMOVENOZZLE = 5,
        NEC_UPDATE_POSITION = 6,
        NEC_ASSIGNTAG = 7,
        NEC_UPDATE_PARTS = 8,
        NEC_UPDATEATTRIBUTECOMPLETE = 9,
        NEC_HIDECOMPASS = 10,
        NEC_SHOWCOMPASS = 11,
    }

    /// <summary>
    /// Places a nozzle of an equipment by a picked point (the nozzle editor's jig): the point gives the nozzle's
    /// height (H), angle (A, degrees) and distance from the axis (L) around the equipment's position, handed to the
    /// editor's update (only the focused parameter when one is named).
    /// </summary>
    public class NozzleJig : IDisposable
    {
        private readonly ObjectId m_equipmentId;
        private readonly EquipmentType m_equipmentType;
        private readonly Action<string, double> m_update;
        private bool m_compass;

        public NozzleJig(ObjectId equipmentId, EquipmentType equipmentType, Action<string, double> update)
        {
            m_equipmentId = equipmentId;
            m_equipmentType = equipmentType;
            m_update = update;
        }

        public void ShowCompass() { m_compass = true; }
        public void HideCompass() { m_compass = false; }

        public PromptStatus Jig(int portIndex, string parameterName)
        {
            PromptPointOptions options = new PromptPointOptions(string.Format("\nSpecify location of nozzle N{0}{1}", portIndex + 1, m_compass ? " (compass on)" : string.Empty));
            PromptPointResult pr = Application.DocumentManager.MdiActiveDocument.Editor.GetPoint(options);
            if (pr.Status != PromptStatus.OK)
                return pr.Status;
            Point3d origin;
            using (Transaction tr = m_equipmentId.Database.TransactionManager.StartOpenCloseTransaction())
                origin = ((Part)tr.GetObject(m_equipmentId, OpenMode.ForRead)).Position;
            Vector3d v = pr.Value - origin;
            Dictionary<string, double> values = new Dictionary<string, double>
            {
                { "H", v.Z },
                { "A", Math.Atan2(v.Y, v.X) * 180 / Math.PI },
                { "L", Math.Sqrt(v.X * v.X + v.Y * v.Y) },
            };
            foreach (KeyValuePair<string, double> kv in values)
            {
                if (string.IsNullOrEmpty(parameterName) || parameterName == kv.Key)
                    m_update(kv.Key, kv.Value);
            }
            return pr.Status;
        }

        public void Dispose()
        {
            m_compass = false;
        }
    }
}
