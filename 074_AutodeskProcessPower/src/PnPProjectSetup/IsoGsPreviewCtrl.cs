using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ProjectManagerUI;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// A graphics preview control derived from GSPreviewCtrlA
    /// </summary>
    public class IsoGsPreviewCtrl : Autodesk.ProcessPower.PnIDGUIUtil.GSPreviewCtrlA
    {
        public const double zoomFactor = 0.25;
        public const string strActive = "*Active";
        public bool Zooming = false;
        public bool Panning = false;
        private System.Drawing.Point StartPoint;
        private BitmapCursor panCursor;
        private BitmapCursor zoomCursor;

        /// <summary>
        /// Contructor
        /// </summary>
        public IsoGsPreviewCtrl()
        {
            InitializeComponent();
            // Load the pan and zoom cursors.
            panCursor = new BitmapCursor(LocalResources.IDC_CURSOR_PAN);
            zoomCursor = new BitmapCursor(LocalResources.IDC_CURSOR_ZOOM);

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This method is similar to the base eleement class Invalidate(), 
        /// in that this will schedule an update of the display
        /// </summary>
        public void RefreshView()
        {
            // The view can be null before the base control has created it.
            if (m_View != null)
            {
                m_View.Invalidate();
                m_View.Update();
            }
        }

        /// <summary>
        /// Generates the view using a tiled block with the specified key
        /// </summary>
        public void GenerateView(Database db, string btrKey)
        {
            if (db == null) throw new ArgumentNullException();

            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                double zoomHeight = 1.0;
                double zoomWidth = 1.0;
                int first = 0;
                
                //Define empty 3D extents for referencing
                Extents3d ext = new Extents3d();
                
                /**************************************************************************************
                * This ratio value is used to set a boundary around the outer entity for the h and w 
                * of the Zoom parameter.  A lower value means that the outer boundary will not be given
                * as much space and conversely a large value will leave more space around the outer 
                * boundary.
                * 
                **************************************************************************************/
                double drawingHWMinimizingRatioValue = 0.05;

                Point3d initFirstPos = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
                Point3d initSecondPos = new Point3d(double.MinValue, double.MinValue, double.MinValue);

                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Precondition: btrKey must name a block that exists in db.
                BlockTableRecord tiled = (BlockTableRecord)tr.GetObject(bt[btrKey], OpenMode.ForRead);

                foreach (ObjectId oId in tiled)
                {
                    var ent = tr.GetObject(oId, OpenMode.ForRead) as Entity;
                    if (ent == null)
                        continue;
                    // Attribute definitions are left out so their tag text does not widen the
                    // fitted area.
                    if (ent is AttributeDefinition)
                        continue;

                    try
                    {
                        // GeometricExtents throws for entities that have no extents; those are
                        // skipped so they cannot move the fit.
                        ext = ent.GeometricExtents;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    var secondPos = new Point3d(ext.MaxPoint.X, ext.MaxPoint.Y, ext.MaxPoint.Z);
                    var firstPos = new Point3d(ext.MinPoint.X, ext.MinPoint.Y, ext.MinPoint.Z);

                    // The first entity with extents replaces the sentinel corners outright, and Z
                    // is flattened to 0 so the fit and its center lie in the XY plane.
                    if (first == 0)
                    {
                        first = 1;
                        initFirstPos = new Point3d(firstPos.X, firstPos.Y, 0);
                        initSecondPos = new Point3d(secondPos.X, secondPos.Y, 0);
                    }
                    else
                    {
                        if (firstPos.X < initFirstPos.X) { initFirstPos = new Point3d(firstPos.X, initFirstPos.Y, initFirstPos.Z); }
                        if (firstPos.Y < initFirstPos.Y) { initFirstPos = new Point3d(initFirstPos.X, firstPos.Y, initFirstPos.Z); }
                        if (secondPos.X > initSecondPos.X) { initSecondPos = new Point3d(secondPos.X, initSecondPos.Y, initSecondPos.Z); }
                        if (secondPos.Y > initSecondPos.Y) { initSecondPos = new Point3d(initSecondPos.X, secondPos.Y, initSecondPos.Z); }
                    }
                } //end foreach

                double minX = Math.Abs(initSecondPos.X - initFirstPos.X);
                double minY = Math.Abs(initSecondPos.Y - initFirstPos.Y);

                //Get the center of the entity extents(2015SP6)
                Point3d extcenter = new Point3d(
                initFirstPos.X + minX* 0.5,
                initFirstPos.Y + minY* 0.5,
                0.0);

                /**************************************************************************************
                  * If the HW term in the view call would be 0, 0.1 is used instead
                  * since 0 is not valid
                  * 
                  **************************************************************************************/
                if (Math.Abs(minX) < double.Epsilon)
                {
                    // A zero span would give a zero field width, which the view does not accept,
                    // so 0.1 is used instead.
                    zoomWidth = 0.1;
                }
                else
                {
                    // Adds a 5% margin; a block 200 units wide gives a zoom width of 210.
                    zoomWidth = (minX) * (1 + drawingHWMinimizingRatioValue);
                }
                if (Math.Abs(minY) < double.Epsilon)
                {
                    zoomHeight = 0.1;
                }
                else
                {
                    zoomHeight = (minY) * (1 + drawingHWMinimizingRatioValue);
                }

                // Clears whatever the previous call added; otherwise each generated block would be
                // drawn on top of the last.
                this.m_View.EraseAll();

                // Get the viewing parameters for the active viewport
                // and use that to properly orient the preview.
                double lvHeight = 0;
                double lvWidth = 0;
                double lvTwist = 0;
                Point3d lvTarget;
                Vector3d lvViewDir;
                GetActiveViewPortInfo(db, out lvHeight, out lvWidth, out lvTarget, out lvViewDir, out lvTwist);

                // Update the view based on the input file being displayed.
                //Build a perpendicular Vector to the View Direction of the database
                lvViewDir = lvViewDir.GetNormal();

                Vector3d vDir0 = lvViewDir.GetPerpendicularVector().GetNormal();

                // Turns the up vector about the reversed view direction by the viewport twist, so
                // the preview is rotated the same way as the active viewport.
                vDir0 = vDir0.RotateBy(lvTwist, -lvViewDir);

                //use a Cross product to build a perpediclar that will be used to 
                //rotate normally(90) to the given zoom direction 
                Vector3d vDir1 = lvViewDir.CrossProduct(vDir0);

                // The eye sits one unit from the center along the viewport's view direction, so it
                // looks back at the center from the same side as the viewport.
                Point3d vPosition = extcenter + lvViewDir;
                this.m_View.SetView(vPosition, extcenter, vDir1, zoomWidth, zoomHeight);

                this.m_View.Add(tiled, this.m_Model);

                RefreshView();
            }
            
        }

        /// <summary>
        /// Gets the active ViewPort Info
        /// </summary>
        private bool GetActiveViewPortInfo(Database pDb, out double height, out double width, out Point3d target, out Vector3d viewDir, out double viewTwist)
        {
            // Writes the editor's current view into the active viewport record before it is read,
            // so the preview matches what is on screen. This needs an active document.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.UpdateTiledViewportsInDatabase();
            Transaction tr = pDb.TransactionManager.StartTransaction();

            using (tr)
            {
                ViewportTable vt = (ViewportTable)tr.GetObject(pDb.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord av = (ViewportTableRecord)tr.GetObject(vt[SymbolUtilityServices.ViewportActiveName], OpenMode.ForRead);

                height = av.Height;
                width = av.Width;
                target = av.Target;
                viewDir = av.ViewDirection;
                viewTwist = av.ViewTwist;

                // Nothing is changed; committing simply closes the transaction.
                tr.Commit();
            }

            return true;

        }


        /// <summary>
        /// MouseMove event handler 
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            //move the data 
            if (this.m_View == null)
            {
                this.Cursor = Cursors.Default;
            }
            else
            {
                if (Panning)
                {
                    // X is negated so the drawing follows the mouse. Y is not, because screen Y
                    // grows downward while view Y grows upward.
                    Vector3d v = new Vector3d((double)-(e.Location.X - StartPoint.X), (double)(e.Location.Y - StartPoint.Y), 0);
                    // Converts the pixel offset into the displacement that Dolly works with.
                    v = v.TransformBy(this.m_View.ViewingMatrix * this.m_View.WorldToDeviceMatrix.Inverse());
                    this.m_View.Dolly(v);
                    RefreshView();

                    // Resetting the anchor means each move applies only the distance since the
                    // last event, not the total since the button went down.
                    StartPoint = e.Location;
                }
            }
        }

        /// <summary>
        /// MouseDown event handler 
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                Panning = true;
                // Falls back to the default cursor if the bitmap cursor could not be loaded.
                this.Cursor = (panCursor.Cursor == null) ? Cursors.Default : panCursor.Cursor;
            }
            // Taking focus lets the control receive mouse wheel messages.
            this.Focus();
            // The anchor is set for any button, but only the middle button turns on panning.
            StartPoint = e.Location;
        }

        /// <summary>
        /// MouseUp event handler 
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                Panning = false;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// MouseWheel event handler 
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) 
        { 
            base.OnMouseWheel(e);

            if (this.m_View == null)
                this.Cursor = Cursors.Default;
            else
            {
                this.Cursor = (zoomCursor.Cursor == null) ? Cursors.Default : zoomCursor.Cursor;
                // Gives 1.25 when the wheel rolls forward and 0.75 otherwise, including when Delta
                // is 0.
                double zoomLambda = ((e.Delta > 0) ? (zoomFactor) : -zoomFactor) + 1;
                this.m_View.Zoom(zoomLambda);
                RefreshView();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Size Change event handler 
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            //resize the drawing to fit the control 
            if (m_Device != null)
            {
                // Resizes the graphics device so rendering matches the new control size.
                m_Device.OnSize(this.Size);
            }
        }
    }
}
