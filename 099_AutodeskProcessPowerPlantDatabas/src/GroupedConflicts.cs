/*
 * Holds twelve separate lists of PnPSyncConflict objects that other code fills and reads directly,
 * since every list is an internal field with no accessor. Nothing here adds, sorts or checks
 * conflicts. The only behaviour is Clear, which empties all twelve lists at once so that one
 * instance can be reused.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    class GroupedConflicts
    {
        /// <summary>
        /// Each list starts empty from its field initializer, so none is null after construction.
        /// The field names pair a new, del or upd prefix with the kind of item the conflicts in
        /// that list belong to.
        /// </summary>
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> newtabs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> deltabs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> updtabs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> newcols = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> delcols = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> updcols = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> newtabattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> deltabattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> updtabattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> newcolattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> delcolattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();
        internal List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict> updcolattrs = new List<Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict>();

        /// <summary>
        /// Does no work of its own; all setup comes from the field initializers above.
        /// </summary>
        internal GroupedConflicts()
        { }

        /// <summary>
        /// Empties the existing lists in place rather than replacing them, so any reference to one
        /// of these lists held elsewhere stays valid and sees it empty afterwards. A list added to
        /// the fields also needs a line here, or its conflicts would survive a Clear.
        /// </summary>
        internal void Clear()
        {
            newtabs.Clear();
            deltabs.Clear();
            updtabs.Clear();
            newcols.Clear();
            delcols.Clear();
            updcols.Clear();
            newtabattrs.Clear();
            deltabattrs.Clear();
            updtabattrs.Clear();
            newcolattrs.Clear();
            delcolattrs.Clear();
            updcolattrs.Clear();
        }

    }
}
