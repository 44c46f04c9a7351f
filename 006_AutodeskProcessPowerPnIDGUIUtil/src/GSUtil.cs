/*
 * Reads the active viewport record of the working database and returns its height, width, target,
 * view direction and twist through ref parameters. It returns false only when the active document
 * has no editor.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class GSUtil
    {
        /// <summary>
        /// Name of the active viewport entry in the ViewportTable.
        /// </summary>
        public const string strActive = "*Active";

        // Retrieve some view port info
        public static bool GetActiveViewPortInfo
        (ref double height,
            ref double width,
            ref Point3d target,
            ref Vector3d viewDir,
            ref double viewTwist,
            bool getViewCenter)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            if (null == ed)
                return false;

            Database database = HostApplicationServices.WorkingDatabase;

            // If we're in tilemode, force an update of the tiled
            // viewports, so that the information we retrieve will
            // be correct.
            try
            {
                // In tiled mode the tiled viewports are first written into the database so the
                // record holds the current view. A failure here is ignored and the stored values
                // are read anyway.
                if (database.TileMode == true)
                    ed.UpdateTiledViewportsInDatabase();
            }
            catch (System.Exception)
            {
            }

            using (OpenCloseTransaction tr = database.TransactionManager.StartOpenCloseTransaction())
            {
                ViewportTable vpt =
                    (ViewportTable)tr.GetObject(
                        database.ViewportTableId,
                        OpenMode.ForRead);

                // The record is opened read-only in an OpenCloseTransaction, and its values are
                // copied out before the commit.
                ViewportTableRecord vptr =
                  (ViewportTableRecord)tr.GetObject(
                      vpt[strActive],
                      OpenMode.ForRead);

                height = vptr.Height;
                width = vptr.Width;
                target = vptr.Target;
                viewDir = vptr.ViewDirection;
                viewTwist = vptr.ViewTwist;

                tr.Commit();
            }
            return true;
        }
    }
}
