/*
 * A preview control that draws one block table record of a database through the inherited graphics
 * view, model and device. GenerateView measures the record's entities and frames a view around
 * their centre, using the direction and twist of the database's active viewport. Dragging with the
 * middle button pans, the wheel zooms in fixed steps, and resizing passes the new size on to the
 * device. The constructor creates the cursor images and tooltip, and Dispose releases them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class OPCGsPreviewCtrl : GSPreviewCtrlA
    {
        /// <summary>
        /// The wheel passes 1.25 to m_View.Zoom for a positive delta and 0.75 otherwise.
        /// </summary>
        public const double zoomFactor = 0.25;
        /// <summary>
        /// The key of the active viewport record in the viewport table.
        /// </summary>
        public const string strActive = "*Active";

        public OPCGsPreviewCtrl()
        {
            InitializeComponent();
            
            panCursor  = new ImageCursor(Properties.Resources.IDC_CURSOR_PAN);
            zoomCursor = new ImageCursor(Properties.Resources.IDC_CURSOR_ZOOM);
            tt = new ToolTip();
            tt.AutomaticDelay = 500;
            tt.SetToolTip(this,Properties.Resources.IDS_ZOOM_PAN_MIDDLE_MOUSE_BUTTON);
        }

        public bool Zooming = false;
        /// <summary>
        /// True between a middle-button press and its release; OnMouseMove pans only while this is
        /// set.
        /// </summary>
        public bool Panning = false;

        /// <summary>
        /// The last mouse position. Each pan step moves by the offset from this point and then
        /// resets it, so a drag is applied in small increments.
        /// </summary>
        private Point StartPoint;
        private ImageCursor panCursor;
        private ImageCursor zoomCursor;
        private ToolTip tt;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Invalidate followed by Update forces an immediate redraw; does nothing before a view
        /// exists.
        /// </summary>
        public void RefreshView()
        {
            if (m_View != null)
            {
                m_View.Invalidate();
                m_View.Update();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.panCursor != null)
                {
                    this.panCursor.Dispose();
                }
                if (this.zoomCursor != null)
                {
                    this.zoomCursor.Dispose();
                }
                if (this.tt != null)
                {
                    this.tt.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Throws for a null database. btrKey is looked up directly in the block table, with no
        /// existence check.
        /// </summary>
        public void GenerateView(Database db, string btrKey)
        {
            if (db == null)
            {
                throw new ArgumentNullException();
            }

            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[btrKey], OpenMode.ForRead, false);

                double viewWidth  = 1.0;
                double viewHeight = 1.0;
                double scalefactor = 0.05;
                // Extents start inverted so the first measured entity replaces them.
                double nOpposite = Double.MaxValue;
                double pOpposite = Double.MinValue;
                Point3d extMin = new Point3d(nOpposite, nOpposite, nOpposite);
                Point3d extMax = new Point3d(pOpposite, pOpposite, pOpposite);
                CalculateFieldWidthHeight(ref extMin, ref extMax, trans, btr);

                double extX = extMin.X;
                double extY = extMin.Y;
                double extZ = extMax.X;
                double extW = extMax.Y;
                double fieldWidth = extZ - extX;
                double fieldHeight = extW - extY;
                // The absolute differences overwrite the values just computed, so width and height
                // are never negative.
                fieldWidth = Math.Abs(extMax.X - extMin.X);
                fieldHeight = Math.Abs(extMax.Y - extMin.Y);

                // Adds a 5% margin on each axis: a 200×100 extent gives a 210×105 view, and a zero
                // extent gets 0.1.
                if (Math.Abs(fieldWidth) < Double.Epsilon) viewWidth = 0.1;
                else viewWidth = (fieldWidth * (1.0 + scalefactor));
                if (Math.Abs(fieldHeight) < Double.Epsilon) viewHeight = 0.1;
                else viewHeight = (fieldHeight * (1.0 + scalefactor));

                // For example, extents (10,20)-(210,120) give the centre (110,70,0).
                Point3d viewCenter = new Point3d((extX + (fieldWidth * 0.5)), (extY + (fieldHeight * 0.5)), 0);

                // Clears drawables added earlier so that repeated calls do not stack records.
                this.m_View.EraseAll();//must

                double activeHeight = 0;
                double activeWidth = 0;
                double viewTwist = 0;
                Point3d target = new Point3d();
                Vector3d viewDir = new Vector3d();
                GetActiveViewPortInfo(db, ref activeHeight, ref activeWidth, ref target, ref viewDir, ref viewTwist, true);

                // The up vector comes from the active viewport. A vector perpendicular to the view
                // direction is rotated by the twist angle about the reversed direction, and its
                // cross product with the direction becomes the up axis.
                viewDir = viewDir.GetNormal();
                Vector3d perpendicularVec = viewDir.GetPerpendicularVector();
                perpendicularVec = perpendicularVec.GetNormal();
                perpendicularVec = perpendicularVec.RotateBy(viewTwist, -viewDir);
                Vector3d vecY = viewDir.CrossProduct(perpendicularVec);

                // The eye sits one unit from the centre along the active viewport's direction.
                Point3d eye = viewCenter + viewDir;

                m_View.SetView(eye, viewCenter, vecY, viewWidth, viewHeight);
                m_View.Add(btr, m_Model);
                RefreshView();

                if (btr != null)
                {
                    btr.Dispose();
                }
                if (bt != null)
                {
                    bt.Dispose();
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Unions the XY extents of the record's entities, with Z kept at 0. It skips non-entities,
        /// attribute definitions and entities whose GeometricExtents throws. If no entity
        /// qualifies, extMin and extMax keep their incoming values.
        /// </summary>
        private void CalculateFieldWidthHeight(ref Point3d extMin, ref Point3d extMax, Transaction trans, BlockTableRecord btr)
        {
            Extents3d ext = new Extents3d();
            bool bFirstLoop = true;
            Point3d ptExtMax = new Point3d();
            Point3d ptExtMin = new Point3d();

            foreach (ObjectId btrObjId in btr)
            {
                Entity tempEnti = trans.GetObject(btrObjId, OpenMode.ForRead, false) as Entity;
                if (tempEnti == null) continue;
                if (tempEnti is AttributeDefinition) continue;
                try
                {
                    ext = tempEnti.GeometricExtents;
                }
                catch (Exception)
                {
                    continue;
                }
                
                ptExtMax = new Point3d(ext.MaxPoint.X, ext.MaxPoint.Y, ext.MaxPoint.Z);
                ptExtMin = new Point3d(ext.MinPoint.X, ext.MinPoint.Y, ext.MinPoint.Z);

                if (bFirstLoop)
                {
                    bFirstLoop = false;
                    extMin = new Point3d(ptExtMin.X, ptExtMin.Y, 0);
                    extMax = new Point3d(ptExtMax.X, ptExtMax.Y, 0);
                }
                else
                {
                    if (ptExtMin.X < extMin.X)
                    {
                        extMin = new Point3d(ptExtMin.X, extMin.Y, extMin.Z);
                    }

                    if (ptExtMin.Y < extMin.Y)
                    {
                        extMin = new Point3d(extMin.X, ptExtMin.Y, extMin.Z);
                    }

                    if (ptExtMax.X > extMax.X)
                    {
                        extMax = new Point3d(ptExtMax.X, extMax.Y, extMax.Z);
                    }

                    if (ptExtMax.Y > extMax.Y)
                    {
                        extMax = new Point3d(extMax.X, ptExtMax.Y, extMax.Z);
                    }
                }
                if (tempEnti != null)
                {
                    tempEnti.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies height, width, target, view direction and twist from the *Active viewport record;
        /// always returns true.
        /// </summary>
        private bool GetActiveViewPortInfo(Database pDb,
            ref double height, ref double width, ref Point3d target, ref Vector3d viewDir, ref double viewTwist, bool getViewCenter)
        {
            using (Transaction trans = pDb.TransactionManager.StartOpenCloseTransaction())
            {
                ViewportTable vTbl = (ViewportTable)trans.GetObject(pDb.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord vTblRcd = (ViewportTableRecord)trans.GetObject(vTbl[strActive], OpenMode.ForRead);

                height = vTblRcd.Height;
                width = vTblRcd.Width;
                target = vTblRcd.Target;
                viewDir = vTblRcd.ViewDirection;
                viewTwist = vTblRcd.ViewTwist;
                trans.Commit();
            }
            return true;
        }

        // pan, zoom
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_View != null)
            {
                if (Panning)
                {
                    // The drag offset, with X negated, is transformed by the viewing matrix times
                    // the inverse world-to-device matrix before Dolly.
                    Vector3d vec = new Vector3d(-(e.Location.X - StartPoint.X), e.Location.Y - StartPoint.Y, 0.0);
                    vec = vec.TransformBy(m_View.ViewingMatrix * m_View.WorldToDeviceMatrix.Inverse());
                    m_View.Dolly(vec);
                    RefreshView();

                    StartPoint = e.Location;
                }
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Middle)
            {
                Panning = true;
                // Falls back to the default cursor when the pan image gave no cursor.
                this.Cursor = panCursor.Cursor == null ? Cursors.Default : panCursor.Cursor;
            }

            // Any button press takes focus, so the control receives later wheel events.
            Focus();

            StartPoint = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Middle)
            {
                Panning = false;
                this.Cursor = Cursors.Default;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (m_View != null)
            {
                this.Cursor = zoomCursor.Cursor == null ? Cursors.Default : zoomCursor.Cursor;

                // Any positive delta gives 1.25; a negative or zero delta gives 0.75, whatever its
                // size.
                double zoom = (e.Delta > 0 ? zoomFactor : -zoomFactor) + 1.0;
                m_View.Zoom(zoom);
                RefreshView();

                // The zoom cursor is shown only while the zoom runs.
                this.Cursor = Cursors.Default;
            }
        }

        public void ZoomToExtent(Extents3d ext)
        {
            Extents3d temp = new Extents3d();
            // A default Extents3d counts as empty and leaves the view unchanged.
            if (ext == temp)
            {
                return;
            }
            if (m_View != null)
            {
                m_View.ZoomExtents(ext.MinPoint, ext.MaxPoint);
                // After the extents are fitted, a further Zoom(0.5) is applied.
                m_View.Zoom(0.5);
                RefreshView();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Keeps the device's output size in step with the control's size.
            if (m_Device != null)
            {
                m_Device.OnSize(Size);
            }
        }
    }
}
