/*
 * Highlights one face of the current equipment entity for the lifetime of a Highlighter: the
 * constructor turns the highlight on and Dispose turns it off, so a using block scopes it. The
 * static SetState opens the entity read-only in a short transaction. It builds a face subentity
 * path from UIWrapper's current equipment id and port index.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using System;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
                                                         
namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class Highlighter : IDisposable
    {
        /* #region Constructor */

        public Highlighter()
        {
            SetState(true);
        }
                
        /* #endregion */

        /* #region Public methods */

        public static void SetState(bool bHighlight)
        {
            Transaction trans = UIWrapper.CurrentEquipmentId.Database.TransactionManager.StartTransaction();
            using (trans)
            {
                Entity entity = (Entity)trans.GetObject(UIWrapper.CurrentEquipmentId, OpenMode.ForRead);
                SubentityType subType = SubentityType.Face;
                // Face subentity ids here are one-based, so port index 0 selects face 1.
                IntPtr indexPtr = new IntPtr(UIWrapper.m_currentPortIndex + 1);
                SubentityId faceId = new SubentityId(subType, indexPtr);
                ObjectId[] path = new ObjectId[] { UIWrapper.CurrentEquipmentId };
                FullSubentityPath subPath = new FullSubentityPath(path, faceId);
                if (bHighlight)
                    entity.Highlight(subPath, false);
                else
                    entity.Unhighlight(subPath, false);
            }
        }

        public void Dispose()
        {
            // Reads UIWrapper state again, so the face cleared is whichever port is current now,
            // not necessarily the one highlighted at construction.
            SetState(false);
        }
        /* #endregion */
    }
}
