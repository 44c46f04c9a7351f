using System;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;

namespace Autodesk.ProcessPower.PnP3dPipeUIUtils
{
    /// <summary>
    /// Part edits made from the Data Manager's grid (019): a part substituted by the part of its type and size of another
    /// spec, the centre-of-gravity snapshots kept with an edited weight or COG cell. (PartUtils.cs, the first commit's empty
    /// declaration of this class, names the native piping modules in its usings and stays out of the build.)
    /// </summary>
    public class PartUtils
    {
        private const string SpecProperty = "Spec";

        /// <summary>
        /// Substitutes the drawing's part linked as ppid by the part of the same type and size in the spec named by value
        /// (propName is the Spec column: the one edit the data manager substitutes for): the part takes the new spec
        /// part's sizes and properties, and its row (of className) the new spec and the properties its table has (not the PnP system columns). False
        /// when the part is not found, the property is not Spec, or the spec has no such part.
        /// </summary>
        public static bool SubstitutePart(PpObjectId ppid, string className, string propName, string value)
        {
            ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
            if (piping == null || ppid == null || ppid.IsNull || string.IsNullOrEmpty(value)
                || string.Compare(propName, SpecProperty, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            DataLinksManager dlm = piping.DataLinksManager;
            ObjectId id = dlm.MakeAcDbObjectId(ppid);
            if (id.IsNull)
                return false;

            SpecPart substitute = null;
            using (SpecManager specs = SpecManager.GetSpecManager())
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                Part part = tr.GetObject(id, OpenMode.ForWrite) as Part;
                if (part == null)
                    return false;
                PartSizeProperties current = part.PartSizeProperties;
                NominalDiameter size = current != null ? current.NominalDiameter : NominalDiameter.FromDisplayString((NominalDiameterMap)null, part.Size);
                using (SpecPartReader reader = specs.SelectParts(value, part.PartType, size))
                {
                    if (reader.Next())
                        substitute = reader.Current;
                }
                if (substitute == null)
                    return false;
                part.PartSizeProperties = substitute;
                tr.Commit();
            }

            int rowId = dlm.FindAcPpRowId(ppid);
            PnPRow row = dlm.GetPnPDatabase().GetRow(rowId);
            if (row != null)
            {
                StringCollection names = new StringCollection { SpecProperty };
                StringCollection values = new StringCollection { value };
                foreach (string name in substitute.PropNames)
                {
                    object v = substitute.PropValue(name);
                    if (!names.Contains(name) && row.Table.AllColumns.Contains(name) && !name.StartsWith("PnP", StringComparison.Ordinal))
                    {
                        names.Add(name);
                        values.Add(v == null ? string.Empty : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                dlm.SetProperties(rowId, names, values);
                dlm.GetPnPDatabase().AcceptChanges();
            }
            return true;
        }

        /// <summary>
        /// After the row's weight or centre-of-gravity cell (propName) was edited: the centre-of-gravity snapshots in the
        /// active drawing holding a part linked to the row note the part as edited and take their weight and position
        /// again.
        /// </summary>
        public static void UpdateCOG(int rowId, string propName, string value)
        {
            ProjectManager.Project piping = PlantApplication.ProjectPart("Piping");
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (piping == null || doc == null)
                return;
            DataLinksManager dlm = piping.DataLinksManager;
            int dwgId = dlm.GetDrawingId(doc.Database);
            ObjectIdCollection linked = new ObjectIdCollection();
            foreach (PpObjectId ppid in dlm.FindAcPpObjectIds(rowId))
            {
                if (ppid.DwgId == dwgId)
                    linked.Add(dlm.MakeAcDbObjectId(ppid));
            }
            if (linked.Count == 0)
                return;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId entityId in space)
                {
                    CenterOfGravity cog = tr.GetObject(entityId, OpenMode.ForRead) as CenterOfGravity;
                    if (cog == null || !linked.Cast<ObjectId>().Any(cog.Parts.Contains))
                        continue;
                    cog.UpgradeOpen();
                    foreach (ObjectId partId in linked)
                    {
                        if (cog.Parts.Contains(partId) && !cog.EditedIds.Contains(partId))
                            cog.EditedIds.Add(partId);
                    }
                    cog.AddParts(new ObjectIdCollection(), true);
                }
                tr.Commit();
            }
        }
    }
}
