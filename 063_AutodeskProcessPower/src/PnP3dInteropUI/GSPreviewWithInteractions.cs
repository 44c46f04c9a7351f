/*
 * A WinForms preview control, built on GSPreviewCtrlA, that shows a drawing through a graphics
 * view. The user zooms with the wheel, pans by dragging with the left button and inverts the
 * background from a context menu. Init binds it to a document and sets m_bGS1, which chooses
 * between two highlight paths: plain View.Add/Erase, or the GsUtil GSF calls. Highlights are kept
 * in two collections, m_Highlighted for entities opened by ObjectId and m_HighlightedEntities for
 * entities passed in directly; UnhighlightAll, Clear and Dispose empty them. Most public methods
 * do nothing while m_View is null, and GetViewInfo captures the camera settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDServices;
using System.Timers;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    public partial class GSPreviewWithInteractions : GSPreviewCtrlA
    {
        /// <summary>
        /// Holds the cursor swap made at left-button down; disposing it at mouse up restores the
        /// cursor saved then.
        /// </summary>
        private CursorSetter PanCursor
        {
            get;
            set;
        }

		//keep track of highlighted piping objects
        public Model m_HighlightModel;

		//keep track of highlighted non-piping objects
        public List<Entity> m_Highlighted = new List<Entity>();
        /// <summary>
        /// Lowered by one for each GSF highlight of a passed-in entity, so the first three get
        /// handles -1, -2 and -3; UnhighlightAll and Clear reset it to 0.
        /// </summary>
        private int m_LastHandle = 0;
        /// <summary>
        /// Entities passed to Highlight(Entity), each with its highlight handle; the control
        /// disposes them in UnhighlightAll, Clear and Dispose, so callers must not keep using them.
        /// </summary>
        public Dictionary<Entity, int> m_HighlightedEntities = new Dictionary<Entity, int>();

        /// <summary>
        /// Set by a left-button press and cleared by the next mouse up; MouseMove pans only while
        /// it is set.
        /// </summary>
        private bool m_bMoseDown = false;
        /// <summary>
        /// Last mouse position in control pixels; each pan step measures from here and then moves
        /// it to the current point.
        /// </summary>
        private Point3d m_StartPoint;
        private Document m_Doc;

        //extents of piping objects
        private Point3d Extmin
        {
            // Extmin and Extmax both start at the origin, and ZoomExtents() does nothing while
            // they are equal.
            get;
            set;
        } = new Point3d(0, 0, 0);
        private Point3d Extmax
        {
            get;
            set;
        } = new Point3d(0, 0, 0);

        //background color map
        private Color m_BlackBackground = Color.FromArgb(33, 40, 48);
        /// <summary>
        /// Starts empty, so the first invert compares unequal to the dark color and switches to it;
        /// later clicks alternate white and dark.
        /// </summary>
        private Color m_BackgroundColor = Color.Empty;

        public GSPreviewWithInteractions()
        {
            // SizeChanged keeps the graphics device sized to the control; the mouse handlers
            // provide zoom and pan.
            this.SizeChanged += new EventHandler(GSPreviewWithInteractions_SizeChanged);
            this.MouseWheel += new MouseEventHandler(GSPreviewWithInteractions_MouseWheel);
            this.MouseDown += new MouseEventHandler(GSPreviewWithInteractions_MouseDown);
            this.MouseUp += new MouseEventHandler(GSPreviewWithInteractions_MouseUp);
            this.MouseMove += new MouseEventHandler(GSPreviewWithInteractions_MouseMove);

            //background color map
            CreateContextMenu();
        }

        public void Init(Document doc)
        {
            try
            {
                // m_bGS1 is true when either system variable is 0, which selects the
                // View.Add/Erase path; if a read or the Int16 cast throws, m_bGS1 keeps its
                // previous value.
                this.m_bGS1 = ((System.Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantLineListUseGSF") == 0) || ((System.Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FASTSHADEDMODE") == 0);
            }
            catch
            {
            }

            // A null document skips base initialization and leaves m_Doc unchanged.
            if (doc != null)
            {
                m_Doc = doc;
                base.Init(doc, doc.Database, false);
            }
        }

        #region Preview Colors

        //background color map
        private void CreateContextMenu()
        {
            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripMenuItem tmi = new ToolStripMenuItem(Properties.Resources.IDS_MENU_INVERT_COLOR);
            tmi.Click += new EventHandler(InvertColor_Click);
            cms.Items.Add(tmi);
            this.ContextMenuStrip = cms;
        }

        //background color map
        private void InvertColor_Click(object sender, EventArgs e)
        {
            // Before the device and view exist there is nothing to recolor.
            if (m_Device == null || m_View == null)
            {
                return;
            }

            m_BackgroundColor = m_BackgroundColor == m_BlackBackground ? Color.White : m_BlackBackground;

            m_Device.BackgroundColor = m_BackgroundColor;
            // Invalidate and then Update redraw at once with the new background.
            m_View.Invalidate();
            m_View.Update();
        }

        #endregion

        #region Mouse Event Handlers

        private void GSPreviewWithInteractions_SizeChanged(object sender, EventArgs e)
        {
            if (m_Device != null)
            {
                // A minimized or collapsed control reports zero width or height, and the device
                // resize is skipped.
                if (this.Size.Width > 0 && this.Size.Height > 0)
                {
                    m_Device.OnSize(this.Size);
                }
            }
        }

        private void GSPreviewWithInteractions_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_View != null)
            {
                using (new CursorSetter(Cursors.WaitCursor))
                {
                    // Passes 0.5 for a negative Delta and 1.5 otherwise; the factors multiply, so
                    // one notch each way gives 1.5 × 0.5 = 0.75, not 1.
                    m_View.Zoom((e.Delta < 0 ? 0.5 : 1.5));

                    m_View.Invalidate();
                    m_View.Update();
                }
            }
        }

        private void GSPreviewWithInteractions_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bMoseDown = true;
                m_StartPoint = new Point3d(e.X, e.Y, 0);
                // Only the left button starts a pan; the new CursorSetter saves the current cursor
                // for MouseUp to restore.
                PanCursor = new CursorSetter(Cursors.Hand);
            }
        }

        private void GSPreviewWithInteractions_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_bMoseDown)
            {
                m_bMoseDown = false;
                if (PanCursor != null)
                {
                    PanCursor.Dispose();
                    PanCursor = null;
                }
            }
        }

        private void GSPreviewWithInteractions_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bMoseDown)
            {
                if (m_View != null)
                {
                    // Pixel offset from the last point, with Y reversed because screen Y grows
                    // downward; dragging from (100,100) to (110,95) gives (-10,-5,0).
                    Vector3d Percentage = new Vector3d((m_StartPoint.X - e.X), (e.Y - m_StartPoint.Y), 0);
                    // A move event with no change in position neither dollies nor redraws.
                    if (Percentage.Length > 0)
                    {
                        // Moving the start point to the current position makes each event pan only
                        // by its own step, not by the whole drag.
                        m_StartPoint = new Point3d(e.X, e.Y, 0);

                        // The pixel offset goes through the inverse world-to-device matrix
                        // combined with the viewing matrix before Dolly receives it, instead of
                        // being passed in raw pixels.
                        Percentage = Percentage.TransformBy(m_View.ViewingMatrix * m_View.WorldToDeviceMatrix.Inverse());
                        // The parameterless CursorSetter leaves the cursor alone and puts back the
                        // cursor that was current when it was created once the block ends.
                        using (CursorSetter cs = new CursorSetter())
                        {
                            // One-shot 200 ms timer whose Elapsed is raised through this control
                            // (SynchronizingObject), so the cursor change runs on the UI thread;
                            // disposing the timer stops it if it has not fired.
                            using (System.Timers.Timer timer = new System.Timers.Timer())
                            {
                                timer.Interval = 200;

                                timer.Elapsed += (s, ev) =>
                                {
                                    Cursor.Current = Cursors.WaitCursor;
                                };

                                timer.AutoReset = false;
                                timer.SynchronizingObject = this;
                                timer.Enabled = true;
                                m_View.Dolly(Percentage);

                                m_View.Invalidate();
                                m_View.Update();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves Cursor.Current when created and restores it in Dispose, whether it is used in a
        /// using block or kept, like PanCursor, until a later event.
        /// </summary>
        private class CursorSetter : IDisposable
        {
            private Cursor m_OldCursor;

            public CursorSetter()
            {
                m_OldCursor = Cursor.Current;
            }

            public CursorSetter(Cursor newCursor)
            {
                m_OldCursor = Cursor.Current;
                Cursor.Current = (newCursor);
            }

            public void Dispose()
            {
                Cursor.Current = (m_OldCursor);
            }
        }

        #endregion

        //Dispose graphicsSystem, and clear highlights
        protected override void Dispose(bool disposing)
        {
            // Releases managed resources only when disposing is true: highlight model deleted and
            // disposed, entities from Highlight(Entity) disposed.
            if (disposing)
            {
                ClearAll();

                if (m_HighlightModel != null)
                {
                    GsUtil.acppDeleteGsModel(m_HighlightModel);
                    m_HighlightModel.Dispose();
                    m_HighlightModel = null;
                }

                // Entities from Highlight(ObjectId) are only dropped from the list, not disposed.
                m_Highlighted.Clear(); // list of non-piping objects

                foreach (KeyValuePair<Entity, int> kvp in m_HighlightedEntities)
                {
                    kvp.Key.Dispose();
                }
                m_HighlightedEntities.Clear();
            }

            base.Dispose(disposing);
        }


        #region publish methods to other types

        //On size change of the window displaying the dwg, call this method with the extends of PID lines
        public void ZoomExtents(Point3d minPoint, Point3d maxPoint)
        {
            if (m_View != null)
            {
                m_View.ZoomExtents(minPoint, maxPoint);
            }
        }

        //New method for the zoom extend on resize of window
        public void ZoomExtents()
        {
            // Equal extents, both still at the origin by default, leave nothing to fit, so no zoom
            // happens.
            if (m_View != null && Extmin != Extmax)
            {
                using (new CursorSetter(Cursors.WaitCursor))
                {
                    ZoomExtents(Extmin, Extmax);

                    m_View.Invalidate();
                    m_View.Update();
                }
            }
        }

        public void SetCenterPoint(Point3d center)
        {
            if (m_View != null)
            {
                // Offset from the camera position to the requested point; dollying by it moves the
                // view there, inside a Begin/EndInteractivity pair.
                Vector3d Percentage = center - m_View.Position;

                m_View.BeginInteractivity(0);
                m_View.Dolly(Percentage);
                m_View.EndInteractivity();
            }
        }

        //New Method for highlighting PID from line list and re-use highlights of 3D piping on this preview
        public void Highlight(Autodesk.AutoCAD.DatabaseServices.ObjectId objId)
        {
            if (m_View != null)
            {
                // Without a highlight model the request is ignored, on both paths.
                if (m_HighlightModel != null)
                {
                    // The entity is opened for read in an open-close transaction, which is
                    // committed after the highlight is added.
                    using (OpenCloseTransaction trans = objId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        Entity entity = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                        if (m_bGS1)
                        {
                            m_View.Add(entity, m_HighlightModel);
                        }
                        else
                        {
                            // The GSF glow is keyed by the entity's ObjectId.OldIdPtr, and
                            // UnhighlightAll passes the same value to remove it.
                            GsUtil.acppGSFHighlight(m_HighlightModel, entity, (long)entity.ObjectId.OldIdPtr /*Pipe 2D Highlight*/, HighlightStyle.Glow, m_View, false, false);
                        }

                        // Recorded so that UnhighlightAll can erase or unhighlight it later.
                        m_Highlighted.Add(entity);

                        trans.Commit();
                    }
                }
            }
        }

        //New Method for highlighting Plant symbol from explorer and re-use highlights of 3D piping on this preview
        public void Highlight(Entity ent)
        {
            if (m_View != null)
            {
                if (m_HighlightModel != null)
                {
                    using (new OverrideEffectiveDb(m_Database, HostApplicationServices.WorkingDatabase))
                    {
                        if (m_bGS1)
                        {
                            m_View.Add(ent, m_HighlightModel);
                        }
                        else
                        {
                            // Each GSF highlight needs its own key: the first call uses -1, the
                            // next -2.
                            m_LastHandle--;

                            // On this path the entity is also added to the main model and then
                            // glowed in the highlight model.
                            m_View.Add(ent, m_Model);
                            GsUtil.acppGSFHighlight(m_HighlightModel, ent, m_LastHandle /*Graphics 2D Highlight*/, HighlightStyle.Glow, m_View, false, false);
                        }

                        // Assigning through the indexer means highlighting the same entity twice
                        // replaces its handle instead of throwing; on the GS1 path the counter has
                        // not moved, so the stored value is its current value.
                        m_HighlightedEntities[ent] = m_LastHandle;

                        m_View.Update();
                    }
                }
            }
        }

        //New Method to unhighlight all
        public void UnhighlightAll()
        {
            if (m_View != null)
            {
                foreach (Entity ent in m_Highlighted)
                {
                    if (m_bGS1)
                    {
                        m_View.Erase(ent);
                    }
                    else
                    {
                        // Removes each ObjectId highlight with the same OldIdPtr key it was
                        // created with.
                        GsUtil.acppGSFUnhighlight(m_HighlightModel, (long)ent.ObjectId.OldIdPtr /*Pipe 2D highlight*/, m_View);
                    }
                }
                m_Highlighted.Clear();

                foreach (KeyValuePair<Entity, int> kvp in m_HighlightedEntities)
                {
                    Entity ent = kvp.Key;
                    if (m_bGS1)
                    {
                        m_View.Erase(ent);
                    }
                    else
                    {
                        GsUtil.acppGSFUnhighlight(m_HighlightModel, kvp.Value /*Graphics 2D highlight*/, m_View);
                        // The entity was also added to m_Model on this path, so it is erased from
                        // the view after its glow is removed.
                        m_View.Erase(ent);
                    }
                    // Entities passed to Highlight(Entity) are disposed here.
                    ent.Dispose();
                }

                m_HighlightedEntities.Clear();
                // The counter starts again at 0 once every handle above has been released.
                m_LastHandle = 0;
            }
        }

        //clear graphic system, delete 2d highlights (with graphic system api)
        public void Clear()
        {
            // The database reference and handle counter are reset even when there is no view.
            m_Database = null;
            m_LastHandle = 0;

            //Clear Last Preview
            if (m_View != null)
            {
                // Afterwards both models are null, so the Highlight methods do nothing until a new
                // highlight model is set.
                m_View.EraseAll();
                if (m_HighlightModel != null)
                {
                    GsUtil.acppDeleteGsModel(m_HighlightModel);
                    m_HighlightModel.Dispose();
                    m_HighlightModel = null;
                }

                if (m_Model != null)
                {
                    GsUtil.acppDeleteGsModel(m_Model);
                    m_Model.Dispose();
                    m_Model = null;
                }

                // Entities from Highlight(ObjectId) are dropped without disposal; those in
                // m_HighlightedEntities are disposed.
                m_Highlighted.Clear();

                foreach (KeyValuePair<Entity, int> kvp in m_HighlightedEntities)
                {
                    kvp.Key.Dispose();
                }

                m_HighlightedEntities.Clear();
            }
        }

        public void UpdatePreview()
        {
            if (m_View != null)
            {
                using (new CursorSetter(Cursors.WaitCursor))
                {
                    m_View.Invalidate();
                    m_View.Update();
                }
            }
        }

        #endregion

        #region saving and restoring view

        /// <summary>
        /// Holds the camera position, target, up vector and field size that GetViewInfo reads from
        /// the view.
        /// </summary>
        public class ViewInfo
        {
            public Point3d Position
            {
                get;
                set;
            }

            public Point3d Target
            {
                get;
                set;
            }

            public Vector3d UpVector
            {
                get;
                set;
            }

            public double FieldHeight
            {
                get;
                set;
            }

            public double FieldWidth
            {
                get;
                set;
            }
        }

        public ViewInfo GetViewInfo()
        {
            // Returns null before a view exists, so callers must check the result.
            if (m_View == null)
            {
                return null;
            }

            return new ViewInfo
                {
                    Position = m_View.Position,
                    Target = m_View.Target,
                    UpVector = m_View.UpVector,
                    FieldHeight = m_View.FieldHeight,
                    FieldWidth = m_View.FieldWidth
                };
        }

        #endregion
    }
}
