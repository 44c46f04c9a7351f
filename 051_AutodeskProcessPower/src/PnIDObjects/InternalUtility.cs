using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Styles;

namespace Autodesk.ProcessPower.PnIDObjects
{
    /// <summary>Applying a changed style to the objects drawn with it, and style and tag format lookups by name.</summary>
    public static partial class InternalUtility
    {
        /// <summary>
        /// A nozzle's tag: its equipment's tag (the asset owning it) with "-N" and the nozzle's place among the
        /// equipment's nozzles, e.g. "P-101-N2"; empty for a nozzle that no equipment owns. No other property is set.
        /// </summary>
        public static string autogenerateNozzleTag(ObjectId nozzleId, ref string propName, ref string propValue)
        {
            DataLinks.DataLinksManager dlm = PlantInstance.PlantApplication.ProjectPart("PnId")?.DataLinksManager;
            int nozzleRowId = dlm == null ? -1 : dlm.FindAcPpRowId(nozzleId);
            if (nozzleRowId < 0)
                return string.Empty;
            foreach (int owner in dlm.GetRelatedRowIds("AssetOwnership", "Owned", nozzleRowId, "Owner"))
            {
                var names = new System.Collections.Specialized.StringCollection { "Tag" };
                string ownerTag = dlm.GetProperties(owner, names, true)[0];
                if (string.IsNullOrEmpty(ownerTag))
                    return string.Empty;
                int place = 1;
                foreach (int owned in dlm.GetRelatedRowIds("AssetOwnership", "Owner", owner, "Owned"))
                {
                    if (owned == nozzleRowId)
                        break;
                    place++;
                }
                return ownerTag + "-N" + place;
            }
            return string.Empty;
        }

        /// <summary>Redraws the asset in its style: on the style's layer when one is given (mode 0 keeps the asset's own).</summary>
        public static void ApplyStyleChanges(Asset asset, ObjectId layerId, int assetStyleMode)
        {
            if (!layerId.IsNull && assetStyleMode != 0)
                asset.LayerId = layerId;
            asset.RecordGraphicsModified(true);
        }

        public static void ApplyStyleChanges(LineSegment segment) => segment.RecordGraphicsModified(true);

        /// <summary>
        /// A style cloned along with the style that depends on it (an auto nozzle or flow arrow style): the clone of the
        /// dependent style is the one of the same name in the target dictionary, so the copy made on the way is dropped.
        /// </summary>
        public static void FixImplicitlyClonedDependentStyle(ObjectId dependentStyleId, ObjectId dictionaryId, DBObject styleClone)
        {
            using (Transaction tr = dictionaryId.Database.TransactionManager.StartTransaction())
            {
                var dictionary = (DBDictionary)tr.GetObject(dictionaryId, OpenMode.ForRead);
                if (tr.GetObject(dependentStyleId, OpenMode.ForRead) is Style dependent && dictionary.Contains(dependent.Name)
                    && dictionary.GetAt(dependent.Name) != dependentStyleId && dependent.OwnerId != dictionaryId)
                {
                    dependent.UpgradeOpen();
                    dependent.Erase();
                }
                tr.Commit();
            }
        }

        /// <summary>The tag format of the name in the working drawing (Autodesk_PNP/PNP_TAGFORMAT); null when none.</summary>
        public static ObjectId getTagFormatIdByName(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var named = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (string.IsNullOrEmpty(name) || !named.Contains("Autodesk_PNP"))
                    return ObjectId.Null;
                var pnp = (DBDictionary)tr.GetObject(named.GetAt("Autodesk_PNP"), OpenMode.ForRead);
                if (!pnp.Contains("PNP_TAGFORMAT"))
                    return ObjectId.Null;
                var formats = (DBDictionary)tr.GetObject(pnp.GetAt("PNP_TAGFORMAT"), OpenMode.ForRead);
                return formats.Contains(name) ? formats.GetAt(name) : ObjectId.Null;
            }
        }
    }
}
