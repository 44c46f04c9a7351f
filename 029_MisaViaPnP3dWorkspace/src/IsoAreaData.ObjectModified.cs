/*
 * Records which tracked iso drawing object a database modification touched, by setting one flag
 * and keeping that object's id in this class's fields. The branches are checked in a fixed order
 * and the first match wins, so one event sets at most one flag.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace MisaVia.PnP3dWorkspace
{
    public partial class IsoAreaData
    {
        /// <summary>
        /// Notes which title block object of the iso drawing was modified (draw area, no-draw area, north arrow, table
        /// area, table, table style); AcadApp_Idle updates it once the edit is over.
        /// </summary>
        private void Database_ObjectModified(object sender, ObjectEventArgs e)
        {
            DBObject obj = e.DBObject;
            if (obj == null)
                return;
            ObjectId id = obj.ObjectId;
            // Any table style counts, whatever its id, and no id is kept for it.
            if (obj is TableStyle)
            {
                m_bIsTableStyleModified = true;
            }
            else if (Commands.m_doesDrawAreaExist && id == Commands.DrawArea.m_AreaId)
            {
                mIsDrawAreaModified = true;
                modifiedDrawAreaId = id;
            }
            else if (Commands.NoDrawAreas.Any(a => a.m_AreaId == id))
            {
                mIsNoDrawAreaModified = true;
                // Several no-draw areas can be edited before the flags are handled, but only the
                // last one's id is kept.
                modifiedNoDrawAreaId = id;
            }
            else if (Commands.NAData != null && id == Commands.NAData.NorthArrowId)
            {
                mIsNorthArrowModified = true;
                modifiedNorthArrowId = id;
            }
            else if (Commands.TableAreas.Any(t => t.TableAreaData.m_AreaId == id))
            {
                mIsTableAreaModified = true;
                modifiedTableAreaId = id;
            }
            else if (obj is Table && Commands.TableAreas.Any(t => t.TableDatas != null && t.TableDatas.Any(d => d.TableId == id)))
            {
                // Reached only for Table objects listed in some table area; areas whose TableDatas
                // is null are skipped rather than throwing.
                mIsTableModified = true;
                modifiedTableId = id;
            }
        }
    }
}
