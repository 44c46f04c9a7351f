using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnIDUi
{
    // Members 006 (PnIDGUIUtil) calls after an object's tag (and so maybe its spec or size) changed.
    public static partial class SpecUtils
    {
        private const string SpecPartGuidColumn = "SpecPartGuid";

        /// <summary>
        /// Keeps the line's spec part in step with its spec and size: a line without a spec or a size has no spec part.
        /// </summary>
        public static void UpdateSpecPartValue(ObjectId id) => ClearSpecPartWithoutSpec(id);

        /// <summary>The same for an asset (an inline asset's spec part follows its spec and size).</summary>
        public static void UpdateAssetSpecPartValues(ObjectId id) => ClearSpecPartWithoutSpec(id);

        private static void ClearSpecPartWithoutSpec(ObjectId id)
        {
            DataLinksManager dlm = PlantInstance.PlantApplication.ProjectPart("PnId")?.DataLinksManager;
            int rowId = dlm == null || id.IsNull ? -1 : dlm.FindAcPpRowId(id);
            PnPRow row = rowId < 0 ? null : dlm.GetPnPDatabase().GetRow(rowId);
            if (row == null || !row.Table.AllColumns.Contains(SpecPartGuidColumn) || !row.Table.AllColumns.Contains("Spec") || !row.Table.AllColumns.Contains("Size"))
                return;
            if (string.IsNullOrEmpty(row["Spec"] as string) || string.IsNullOrEmpty(row["Size"] as string))
                dlm.SetProperties(rowId, new StringCollection { SpecPartGuidColumn }, new StringCollection { string.Empty });
        }
    }
}
