/*
 * Hosts an AutoCAD graphics-system preview in a WinForms Panel. Init takes the document's
 * GraphicsManager and creates a device bound to this panel's window handle, plus a view and a
 * model, all through GsUtil. ShowPreview then opens a single entity or a block definition, sums
 * its extents, fits the view to them with a 5% margin and adds the object to the view. OnPaint
 * redraws the view. ClearAll, which Dispose also calls, removes and deletes the view, model and
 * device and clears the manager so Init can build them again. ClearView and ShowPreview use m_View
 * directly, so Init must have created it first.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnIDServices;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
#pragma warning disable 612,618



namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class GSPreviewCtrlA : Panel
    {
        /// <summary>
        /// Shared graphics state, created once by Init and released by ClearAll. m_bGS1 is passed
        /// to every GsUtil create call.
        /// </summary>
        public Manager m_Manager;
        public Device m_Device;
        public Database m_Database;
        public Autodesk.AutoCAD.GraphicsSystem.View m_View;
        public Model m_Model;
        public bool m_bGS1 = true;

        public GSPreviewCtrlA()
        {
        }

        //==========================================================================
        public void Init(Document doc, Database db, bool bSetViewFromDoc = true)
        {
            // m_Database is replaced on every call, but the graphics objects are built only while
            // m_Manager is null.
            if (null == doc || null == db)
                return;

            m_Database = db;

            if (null == m_Manager)
            {
                m_Manager = doc.GraphicsManager;

                if (null == m_Manager)
                    return;

                //Create the 2D Device for the drawing
                m_Device = GsUtil.acppCreateGsDevice(m_Manager, Handle, m_bGS1);

                if (null == m_Device)
                    return;

                // Gives the new device the panel's current client size.
                m_Device.OnSize(Size);

                //Create the 2D View using the device
                m_View = GsUtil.acppCreateGsView(m_bGS1);

                if (null == m_View)
                    return;
                m_Model = GsUtil.acppCreateGsModel(m_Manager, m_bGS1);

                //Add the view to the device
                m_Device.Add(m_View);

                // The eye is placed at target plus viewDir, looking at target with world Y as up
                // and a 1 by 1 field. The height, width and twist that are read are not applied to
                // the view.
                if (bSetViewFromDoc)
                {
                    double height = 0.0, width = 0.0, viewTwist = 0.0;

                    Point3d target = new Point3d();
                    Vector3d viewDir = new Vector3d();

                    GSUtil.GetActiveViewPortInfo(ref height, ref width, ref target, ref viewDir, ref viewTwist, true);

                    //view needs world coord space
                    m_View.SetView(target + viewDir, target, new Vector3d(0.0, 1.0, 0.0), 1.0, 1.0);
                }
            }
        }

        //==========================================================================
        // Clear all associated data
        public void ClearAll()
        {
            // Erases the view from the device before deleting it. Each object is then deleted
            // through GsUtil, disposed and set to null. Any exception is swallowed so that
            // disposal can continue.
            try
            {
                if (null != m_Device)
                {
                    // Clear the view
                    m_Device.Erase(m_View);
                }

                // Delete the view/model/device.
                if (null != m_Manager)
                {
                    if (null != m_View)
                    {
                        GsUtil.acppDeleteGsView(m_View);

                        m_View.Dispose();
                        m_View = null;
                    }

                    if (null != m_Model)
                    {
                        GsUtil.acppDeleteGsModel(m_Model);
                        m_Model.Dispose();
                        m_Model = null;
                    }

                    if (null != m_Device)
                    {
                        GsUtil.acppDeleteGsDevice(m_Device);

                        m_Device.Dispose();
                        m_Device = null;
                    }

                    // With the manager cleared, a later Init call rebuilds the device, view and
                    // model.
                    m_Manager = null;
                }
            }
            catch (System.Exception)
            {
            }
        }
        //==========================================================================
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the graphics objects only on explicit disposal, not from the finalizer.
                ClearAll();
            }
            base.Dispose(disposing);
        }

        //==========================================================================
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (null != m_View)
            {
                // Invalidate forces the next Update to redraw the view rather than reuse what it
                // last drew.
                m_View.Invalidate(); //have to use this for now
                m_View.Update();
            }
        }
        //==========================================================================
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.ResumeLayout(false);
        }

        //===========================================================================
        // Clear Preview Display ==================================================
        public void ClearView()
        {
            // Removes all drawables from the view and redraws it empty.
            m_View.EraseAll();
            m_View.Invalidate();
            m_View.Update();
        }

        //===========================================================================
        // Show the preview of the given object Id
        public bool ShowPreview(ObjectId objId, bool ignoreWipeoutsAndAttDef, bool hideWipeoutsAndAttDef, bool createTempAttRef, Vector3d? viewDir = null, Vector3d? viewYDir = null) // support view direction and Y Direction
        {
            // A null or invalid id empties the preview and reports false.
            if(objId.IsNull || !objId.IsValid)
            {
                ClearView();
                return false;
            }
            
            // Stays true for a single entity. For a block it ends false as soon as any entity
            // reaches the extents step, so it stays true only when every member was an attribute
            // definition or a wipeout that was hidden or skipped.
            bool bGoodView = true;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database oldWorkingDb = HostApplicationServices.WorkingDatabase;

            try
            {
                // Paired with PopDbmod and the working-database restore in the finally block, so
                // both happen even when an exception is thrown.
                doc.PushDbmod();

                Database cDrawing =  objId.Database;
                
                bool bBlock = objId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockTableRecord)));

                // The object's own database is made the working database while its extents are
                // computed.
                HostApplicationServices.WorkingDatabase = cDrawing;

                Point3d minPt = new Point3d();
                Point3d maxPt = new Point3d();

                double width = 1.0, height = 1.0;

                maxPt = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
                minPt = new Point3d(double.MinValue, double.MinValue, double.MinValue);

                using (OpenCloseTransaction trans = cDrawing.TransactionManager.StartOpenCloseTransaction())
                {
                    Entity entity = null;
                    BlockTableRecord blTableRec = null;

                    Extents3d bounds = new Extents3d();
                    bool hasBounds = false;

                    if (bBlock)
                    {
                        blTableRec = (BlockTableRecord)trans.GetObject(objId, OpenMode.ForRead);

                        foreach (ObjectId entId in blTableRec)
                        {
                            using (Entity ent = (Entity)trans.GetObject(entId, OpenMode.ForRead, false))
                            {
                                if (ent is AttributeDefinition)
                                {
                                    // Hiding takes precedence over ignoring. The entity is opened
                                    // for write, made invisible and downgraded again; this change
                                    // belongs to the block definition and is committed with the
                                    // transaction. A hidden entity adds nothing to the extents.
                                    if (hideWipeoutsAndAttDef)
                                    {
                                        ent.UpgradeOpen();

                                        ent.Visible = false;

                                        ent.DowngradeOpen();

                                        continue;
                                    }
                                    else if (ignoreWipeoutsAndAttDef)
                                    {
                                        continue;
                                    }
                                    else //create attribute reference text
                                    {
                                        // An attribute definition never adds its own extents. When
                                        // requested, a temporary AttributeReference showing its
                                        // tag is measured in its place, and any failure while
                                        // doing so is ignored.
                                        if (createTempAttRef)
                                        {
                                            AttributeDefinition attDef = ent as AttributeDefinition;
                                            using (AttributeReference attRef = new AttributeReference())
                                            {
                                                try
                                                {
                                                    attRef.SetAttributeFromBlock(attDef, Matrix3d.Identity);
                                                    attRef.Tag = attDef.Tag;
                                                    attRef.TextString = attDef.Tag;

                                                    AddBounds(ref bounds, ref hasBounds, attRef.GeometricExtents);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                }
                                else if (ent is Wipeout)
                                {
                                    // A wipeout with neither flag set falls through and is
                                    // measured like any other entity.
                                    if (hideWipeoutsAndAttDef)
                                    {
                                        ent.UpgradeOpen();

                                        ent.Visible = false;

                                        ent.DowngradeOpen();

                                        continue;
                                    }
                                    else if (ignoreWipeoutsAndAttDef)
                                    {
                                        continue;
                                    }
                                }

                                // Any failure to read extents here is caught, so that entity is
                                // simply left out of the bounds.
                                bGoodView = false;

                                //add the extents
                                try
                                {
                                    AddBounds(ref bounds, ref hasBounds, (ent).GeometricExtents);
                                }
                                catch
                                {
                                    //okay, thrown away an invalid extents
                                    //ignore ...
                                }
                            }
                        }
                    }
                    else
                    {
                        entity = (Entity)trans.GetObject(objId, OpenMode.ForRead);
                        // Unlike the block loop, this call is not wrapped, so an extents error
                        // goes to the outer catch.
                        AddBounds(ref bounds, ref hasBounds, entity.GeometricExtents);
                    }

                    //set points
                    maxPt = new Point3d(bounds.MaxPoint.X, bounds.MaxPoint.Y, 0.0);
                    // Z is dropped, so the fit is done on the XY plane only.
                    minPt = new Point3d(bounds.MinPoint.X, bounds.MinPoint.Y, 0.0);

                    double xDist = minPt.X;
                    double yDist = minPt.Y;
                    double maxX = maxPt.X;
                    double maxY = maxPt.Y;

                    // Each span gets a 5% margin, and a zero span is replaced by 0.1. For example,
                    // extents (0,0)-(100,40) give width 105, height 42 and the center (50,20)
                    // computed below.
                    maxX = Math.Abs(maxPt.X - minPt.X);
                    maxY = Math.Abs(maxPt.Y - minPt.Y);

                    //check min
                    if (maxX - 0.0 == 0)
                    {
                        width = 0.1;
                    }
                    else
                    {
                        width = maxX * 1.05;
                    }

                    if (maxY - 0.0 == 0)
                    {
                        height = 0.1;
                    }
                    else
                    {
                        height = maxY * 1.05;
                    }

                    // xDist and yDist hold the minimum corner, so this is the midpoint of the
                    // bounds.
                    Point3d centPt = new Point3d(xDist + maxX * 0.5, yDist + maxY * 0.5, 0.0);

                    m_View.EraseAll();

                    // By default the eye sits one unit along +Z from the center with world Y up.
                    // Callers can pass viewDir and viewYDir to preview from another direction.
                    Vector3d translateViewDir = viewDir.HasValue ? viewDir.Value : new Vector3d(0.0, 0.0, 1.0); // remain the default
                    Point3d translateViewPoint = centPt + translateViewDir;
                    Vector3d translateViewYDir= viewYDir.HasValue?viewYDir.Value:new Vector3d(0.0, 1.0, 0.0);

                    m_View.SetView(translateViewPoint, centPt, translateViewYDir, width, height);

                    // A block is added to the view as its whole BlockTableRecord, hidden members
                    // included, rather than member by member.
                    if (null != blTableRec)
                    {
                        m_View.Add(blTableRec, m_Model);
                    }
                    else if (null != entity)
                    {
                        m_View.Add(entity, m_Model);
                    }
                    else
                    {
                        m_View.EraseAll();
                    }
                    m_View.Invalidate();
                    m_View.Update();

                    // The opened objects are disposed once they have been added to the view,
                    // before the transaction commits.
                    if (null != entity)
                    {
                        entity.Dispose();
                    }

                    if (null != blTableRec)
                    {
                        blTableRec.Dispose();
                    }
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Only an exception whose message is eNullExtents (compared case-insensitively)
                // clears the preview. Any other exception leaves the view as it was and still
                // returns the current bGoodView.
                if (String.Compare(ex.Message, "eNullExtents", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_View.EraseAll();
                    m_View.Invalidate();
                    m_View.Update();
                }
            }
            finally
            {
                // Undoes PushDbmod and restores the working database captured before the switch.
                doc.PopDbmod();
                HostApplicationServices.WorkingDatabase = oldWorkingDb;
            }

            // Also reached after a caught exception, returning bGoodView as it stood at that
            // point.
            return bGoodView;
        }

        //===========================================================================
        // Grow the bounds, taking the first extents as they are
        private static void AddBounds(ref Extents3d bounds, ref bool hasBounds, Extents3d ext)
        {
            // The first extents are taken as they are, and later ones are merged with AddExtents,
            // so the default-initialised bounds never enter the union. For example, (0,0)-(2,2)
            // followed by (1,-1)-(5,1) gives (0,-1)-(5,2).
            if (hasBounds)
            {
                bounds.AddExtents(ext);
            }
            else
            {
                bounds = ext;
                hasBounds = true;
            }
        }
    }
}
