/*
 * Receives data dropped from the grid onto the drawing and hands it to the annotation command.
 * DragDropData carries the target entity's ObjectId, two strings and a world point that can be
 * changed. OnDrop validates the data, stores it in DataManager.s_dragDropData, converts the drop
 * location to world coordinates and queues LocateAnnotation, whose jig reads the same shared
 * object.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
namespace Autodesk.ProcessPower.PnIdDataManager
{
    public class DragDropData
    {
        private ObjectId m_objectId;
        private string m_formattedString;
        private string m_currentText;
        private Point3d m_point;
        public DragDropData(ObjectId objectId, string formattedText, string currentText)
        {
            m_objectId = objectId;
            m_formattedString = formattedText;
            m_currentText = currentText;
        }
        public ObjectId AssetObjectId
        {
            get { return m_objectId; }
        }
        public string FormattedString
        {
            get { return m_formattedString; }
        }
        public string CurrentText
        {
            get { return m_currentText; }
        }

        /// <summary>
        /// Set first by OnDrop to the drop location, then by AnnotationJig.Sampler on each sample.
        /// </summary>
        public Point3d Point
        {
            get { return m_point; }
            set { m_point = value; }
        }

    }

    class DataGridDropTarget : DropTarget
    {

        public DataGridDropTarget()
            : base()
        {

        }

        /// <summary>
        /// The enter, leave and over handlers give no drag feedback; only OnDrop acts.
        /// </summary>
        public override void OnDragEnter(DragEventArgs e)
        {

        }
        public override void OnDragLeave()
        {

        }
        public override void OnDragOver(DragEventArgs e)
        {

        }
        public override void OnDrop(System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                if (e.Data == null)
                {
                    return;
                }

                // GetData returns null when the drag carries no DragDropData, and the method then
                // ends quietly.
                DragDropData data = (DragDropData)e.Data.GetData(typeof(DragDropData));
                if (data == null)
                {
                    return;
                }
                // Rejects a null id or an entity from a different drawing than the active one,
                // since the jig opens it in the working database.
                if (data.AssetObjectId == ObjectId.Null || data.AssetObjectId.Database != AcApp.DocumentManager.MdiActiveDocument.Database)
                {
                    System.Windows.Forms.MessageBox.Show(null, PnIDDataGrid.Properties.Resources.IDS_ANNOTATE_ENTITY_NOT_EXIST_WARNING
                        , PnIDDataGrid.Properties.Resources.IDS_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Must be stored before the command is queued, because the AnnotationJig
                // constructor reads it.
                DataManager.s_dragDropData = data;
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Editor editor = doc.Editor;
                    System.Drawing.Point localPt = new System.Drawing.Point(e.X, e.Y);
                    // Converts the drop location given by e.X and e.Y into a world point;
                    // GetAssetPosition later uses it to pick the closest point on a line segment.
                    DataManager.s_dragDropData.Point = editor.PointToWorld(localPt);
                }

                // The command is queued and runs after this handler returns, so the shared data
                // must stay unchanged until then.
                AcApp.DocumentManager.MdiActiveDocument.SendStringToExecute("_.LocateAnnotation\n", false, false, false);

            }
            catch (System.Exception)
            {
            }
        }

    }
}
