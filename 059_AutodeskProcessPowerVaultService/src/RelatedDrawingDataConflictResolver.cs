using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.VaultService
{
    public class RelatedDrawingDataConflictResolver : PnPSyncDefaultConflictResolver
    {
        public RelatedDrawingDataConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res) : base(dir, res)
        {
        }

        /// <summary>
        /// Marking the conflict resolved before calling the base lets the server value win when it
        /// is higher. For example, local 5 and server 8 take the server row, while local 8 and
        /// server 5 are left to the default resolution.
        /// </summary>
        public override void Resolve(PnPSyncConflict c)
        {
            // Handle only deep merge conflict in direction down between PnPAutoGenData tables. 
            // This can be generalized but currently we are targeting this specific item.
            if (c.ConflictType == PnPSyncConflictType.DeepMergeConflict &&
                string.Compare(c.Table.Name, PnPAutoGenProperties, System.StringComparison.OrdinalIgnoreCase) == 0 &&
                Direction == PnPSyncDirection.SyncDown)
            {
                PnPRow localRow = GetRow(c.ClientItemProvider, c.ClientSyncId);
                PnPRow serverRow = GetRow(c.ServerItemProvider, c.ServerSyncId);

                // Both rows must exist and both counters must be non-null, otherwise the default
                // resolver decides alone.
                if (localRow != null && serverRow != null &&
                    !localRow.IsNull(LastUsedValue) &&
                    !serverRow.IsNull(LastUsedValue))
                {
                    // If the local row LastUsedValue is less than the server LastUsedValue we will overwrite the client value
                    int clientValue = (int)localRow[LastUsedValue];
                    if ((int)serverRow[LastUsedValue] > clientValue)
                    {
                        c.Resolved = true;
                    }
                }
            }

            // Always allow default resolver to run and we will override with resolved == true
            base.Resolve(c);
        }

        /// <summary>
        /// Returns null when the item is missing or is not a table item.
        /// </summary>
        private PnPRow GetRow(IPnPSyncItemProvider provider, PnPSyncId id)
        {
            PnPSyncTableItem item = provider.GetItem(id, false) as PnPSyncTableItem;
            if (item != null)
            {
                return item.Row;
            }
            return null;
        }

        static string PnPAutoGenProperties = "PnPAutoGenProperties";
        static string LastUsedValue = "LastUsedValue";
    }
}
