using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Viewport = Autodesk.AutoCAD.DatabaseServices.Viewport;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;


namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// Preview of the sheet area shown as transient graphics. Call SetScale before CreateRegion and
    /// CreateGhost: until then the scale is -1, so Width and Height come out negative and the scale
    /// text shows nothing after its label.
    /// </summary>
    public class OrthoPaperCheck
    {

        #region Member variables

        private Color m_regionColor = null;
        private Color m_textColor = null;
        private Autodesk.AutoCAD.Colors.EntityColor m_entRegionColor = new Autodesk.AutoCAD.Colors.EntityColor(255, 255, 255);  // the more transparent white
        private Autodesk.AutoCAD.Colors.EntityColor m_entTextColor = new Autodesk.AutoCAD.Colors.EntityColor(179, 179, 179);	// mostly transparent light gray.

		private Autodesk.AutoCAD.DatabaseServices.Region m_sourceRegion = null; 

        private bool m_bHiden = true;
        private double m_paperWidth = -1;
        private double m_paperHeight = -1;
        private string m_scaleName = null;
        private double m_scaleValue = -1;
        
        private List<Entity> m_EntListToDraw = new List<Entity>();  // What's actually drawn on the screen as the 'Ghost'

        // Text height in drawing will be: 1 (one inch) if units are imperial, 25 (about one inch in mm) otherwise
        private double m_TextHeight = 1;

        // Corners of the checking region, so that the check also works when the viewport is not centered in the border
        private Point3d m_LowerLeft = new Point3d();    // Start point 
        private Point3d m_UpperRight = new Point3d();   // Corner point
        private List<ObjectId> m_OrthoEntIdList = null; // List of all driving viewports and keepout regions

        #endregion

        // Computed width of paper object in viewport / current scale.
        public double Width
        {
            get
            {
                // Paper units divided by the scale give model units. For example, a 36 wide sheet
                // at scale 0.25 covers 144 model units.
                return m_paperWidth / m_scaleValue;
            }
        }

        // Computed height of paper object in viewport / current scale.
        public double Height
        {
            get
            {
                return m_paperHeight / m_scaleValue;
            }
        }

        // Get the scale value
        public double Scale
        {
            get
            {
                return m_scaleValue;
            }
        }

        // Returns CenterPoint of checking region
        public Point3d CenterPoint
        {
            get
            {
                return m_LowerLeft + 0.5 * (m_UpperRight - m_LowerLeft);
            }
        }

        // Returns the upper left point of the checking region
        public Point3d UpperLeftPoint
        {
            get
            {
                return new Point3d(m_LowerLeft.X, m_UpperRight.Y, m_LowerLeft.Z);
            }
        }

        // Returns true or false depending on if the view is hidden.
        public bool Visible
        {
            get
            {
                return !m_bHiden;
            }
        }


        // Object constructor.  
        public OrthoPaperCheck() 
        {

            // Default value of member variables
            m_sourceRegion = null;
            
            // The paper size and scale start at -1 to mark them as unset. Width and Height are
            // meaningless until SetScale and CreateRegion have both run.
            m_bHiden = true;
            m_paperWidth = -1;
            m_paperHeight = -1;
            m_scaleName = null;
            m_scaleValue = -1;
            

			// Set the default text height to be one inch.
            m_TextHeight = 1;

			// Brute force approach - drawing size depends on units.  Possibly a better approach, but the
			// data call for this is not very straightforward.
            PlantProject plantProject = PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                PipingProject prjPip = plantProject.ProjectParts["Piping"] as PipingProject;

                // Any project that is not imperial is treated as metric. With no current project
                // or piping part, the one-inch default stays in place.
                if (prjPip != null && prjPip.ProjectUnitsType != ProjectUnitsType.ProjectUnitsType_Imperial)
                {
                    m_TextHeight = 25;  // 25.4 mm in 1 inch
                }
            }

        }

        // Creates the object, checks if the object already exists.  
        // If a region already exists, that region is closed.  
        // Width and heigth are double values that bound the region.
  
        public void CreateRegion(double width, double height)
        {
            // Runs before the size check, so bad input still disposes and hides the previous
            // region. The call then leaves nothing behind.
            DoCleanWork();          
            
            // Error checking inital values given for width and height should be positive values
            if (width <= 0 || height <=0 )
                return;

            // Region by height and width
            m_paperWidth = width;
            m_paperHeight = height;

            // Set the start and end points of region
            m_LowerLeft = Point3d.Origin;

            // The region always starts at the origin. It is placed at the pick point later through
            // TransfromGhost.
            m_UpperRight = new Point3d(width, height, 0); 

            // Create the basic region using the Figure Height and Width move to the ClickPoint.
            m_sourceRegion = CreateRegion(m_LowerLeft, m_UpperRight);
            // The region can be null if Region.CreateFromCurves does not give exactly one region.
            // The paper size fields are still set in that case.
            if (m_sourceRegion == null)
            {
                return;
            }

            // Set the default transprancy
            m_sourceRegion.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
            m_sourceRegion.Color = RegionColor();

       }

        // CleanUp work
        private void DoCleanWork()
        {
            // delete the old source region
            if (m_sourceRegion != null)
            {
                // The source region is never added to a database, so this class owns it and must
                // dispose it.
                m_sourceRegion.Dispose();
                m_sourceRegion = null;
            }

            Hide();
        }



        // Closes the current paper region, does clean up work
        public void Close()
        {
            DoCleanWork();
        }

        // Draws the paper region.  If you need to view the paper region
        // on screen call this method.
        public void Draw()
        {
            
            TransientManager tm = TransientManager.CurrentTransientManager;
            
            foreach (Entity ent in m_EntListToDraw)
            {
                // Every entity in the list is added with the same mode, and an empty
                // IntegerCollection puts it on all viewports. Hide must erase each one with an
                // empty collection as well.
                tm.AddTransient(ent, TransientDrawingMode.DirectTopmost, 0, new IntegerCollection());
            }

            m_bHiden = false;
        
        }


        // Hides the current paper region on screen.  If you need to hide the paper region
        // on screen call this method.
        public void Hide()
        {
            try
            {
                TransientManager tm = TransientManager.CurrentTransientManager;
                foreach (Entity ent in m_EntListToDraw)
                {
                    // Entities are erased from the transient manager only if Draw has run. A ghost
                    // that was built but never drawn still gets disposed.
                    if (!m_bHiden)
                    {
                        tm.EraseTransient(ent, new IntegerCollection());
                    }
                    // The transient manager holds these same entity objects, so each must be
                    // erased before it is disposed. The list is then rebuilt from scratch by
                    // CreateGhost.
                    ent.Dispose();
                }
            }
            catch
            {
            }
            
            m_EntListToDraw.Clear();
            m_bHiden = true;
           
        
        }

        // Creates 'Ghost' region to show to the user as they mouse over the region, a border 
        //  or shape that shows where the area to drag the viewport to.  Text is added for the paper size 
        // and scale values.  Also loads the paper region with the viewports and other layers from the drawing.
        public void CreateGhost()
        {
            // The ghost entities are rebuilt each time. Hiding first erases and disposes the
            // previous set, so no transient is left on screen with no owner.
            Hide();
            
            if (m_sourceRegion == null)
            {
                return;
            }
            
            // A clone is drawn instead of m_sourceRegion itself, so transforming or disposing the
            // ghost never changes the source. CreateRegion can then build a fresh ghost from the
            // same source.
            Region Ghost = m_sourceRegion.Clone() as Region;
            Ghost.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
            m_EntListToDraw.Add(Ghost);
            
            DBText textTitle = new DBText();
            string strWidth = Converter.DistanceToString(m_paperWidth, DistanceUnitFormat.Decimal, 1);
            string strHeight = Converter.DistanceToString(m_paperHeight, DistanceUnitFormat.Decimal, 1);
            string strSize = strWidth + " X " + strHeight;

            // Create text block
            textTitle.TextString =  LocalResources.IDS_ORTHO_PAPERCHECK_PAPERSIZE + " " + strSize; 
            // The two labels sit below the sheet's lower-left corner, two and four text heights
            // down, so they never overlap the sheet outline.
            textTitle.Position = new Point3d(m_LowerLeft.X, m_LowerLeft.Y - (2 * m_TextHeight), m_LowerLeft.Z);
            textTitle.Height = m_TextHeight;
            textTitle.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
            textTitle.Color = TextColor();

            m_EntListToDraw.Add(textTitle);

            // Create text block 
            DBText textScale = new DBText();
            textScale.TextString = LocalResources.IDS_ORTHO_PAPERCHECK_VIEWSCALE + " " + m_scaleName; 
            textScale.Position = new Point3d(m_LowerLeft.X, m_LowerLeft.Y - (4 * m_TextHeight), m_LowerLeft.Z);
            textScale.Height = m_TextHeight;
            textScale.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
            textScale.Color = TextColor();

            m_EntListToDraw.Add(textScale);

            // Only the first call reads the ortho drawing. Later ghosts reuse the cached id list,
            // so a drawing that changes after that is not picked up.
            LoadFromOrthoDwg();

            try
            {
                // Each point has X and Y and Z values, subtract the two and use a displacment matrix to 
                // move the points in the border such that the ghost can be moved and redone without a 
                // problem.  

                Matrix3d matTrans = Matrix3d.Displacement(m_LowerLeft - Point3d.Origin);

                // OpenCloseTransaction is not tied to a document, so it can open objects in the
                // separate ortho drawing database.
                using (OpenCloseTransaction trans = new OpenCloseTransaction())
                {
                    // This loop assumes LoadFromOrthoDwg has set the list. If it is somehow null,
                    // the exception is swallowed below and only the region and text are shown.
                    foreach (ObjectId entId in m_OrthoEntIdList)
                    {
                        DBObject dbObj = trans.GetObject(entId, OpenMode.ForRead);
                        Viewport vp = dbObj as Viewport;

                        if (vp != null)
                        {
                            // don't clone the viewport, it won't show up on the screen.
                            Polyline pl = new Polyline(4);
                            pl.Elevation = 0;
                            pl.Normal = new Vector3d(0, 0, 1);
                            pl.AddVertexAt(0, new Point2d(vp.CenterPoint.X - vp.Width / 2.0, vp.CenterPoint.Y - vp.Height / 2.0), 0, 0, 0);
                            pl.AddVertexAt(1, new Point2d(vp.CenterPoint.X + vp.Width / 2.0, vp.CenterPoint.Y - vp.Height / 2.0), 0, 0, 0);
                            pl.AddVertexAt(2, new Point2d(vp.CenterPoint.X + vp.Width / 2.0, vp.CenterPoint.Y + vp.Height / 2.0), 0, 0, 0);
                            pl.AddVertexAt(3, new Point2d(vp.CenterPoint.X - vp.Width / 2.0, vp.CenterPoint.Y + vp.Height / 2.0), 0, 0, 0);
                            pl.Closed = true;
                            // Layer, color and other properties are copied from the viewport, so
                            // the outline matches how the viewport looks in the drawing.
                            pl.SetPropertiesFrom(vp);
                            pl.TransformBy(matTrans);
                            pl.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
                            m_EntListToDraw.Add(pl);
                        }
                        else
                        {
                            // Covers title block references and non-rectangular clip entities,
                            // which LoadFromOrthoDwg stores in place of their viewport. Both are
                            // assumed to be Entity.
                            Entity newEnt = (Entity)dbObj.Clone();
                            newEnt.TransformBy(matTrans);
                            newEnt.Transparency = new Autodesk.AutoCAD.Colors.Transparency(90);
                            m_EntListToDraw.Add(newEnt);
                        }
                    }
                    trans.Commit();
                }
            }
            catch
            {
            }
        }


        // Description:
        // This function collects the ids of the title blocks and viewports (or their clip entities) of the orthoDwg.
        protected void LoadFromOrthoDwg()
        {
            // check whether the list is already loaded
            if (m_OrthoEntIdList != null)
                return;

            // create the list and load.
            // vewport object ids, keepout ids
            m_OrthoEntIdList = new List<ObjectId>();
            
            try
            {
                // With no current ortho view or database, the list stays empty rather than null,
                // so no later call retries the load.
                PlantOrthoView view = Commands.OrthoView;
                if (view != null)
                {
                    Database dbOrth = view.OrthoDwgDatabase;
                    if (dbOrth != null)
                    {
                        // Open the orthodwg and read all entities including viewports
                        using (OpenCloseTransaction trans = new OpenCloseTransaction())
                        {
                            BlockTable blockTable = (BlockTable)trans.GetObject(dbOrth.BlockTableId, OpenMode.ForRead);
                            BlockTableRecord paperSpaceBlockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.PaperSpace], OpenMode.ForRead);

                            // We want ALL the viewports and keepout regions, regardless of visibility.
                            foreach (ObjectId entId in paperSpaceBlockTableRecord)
                            {
                                DBObject dbObj = trans.GetObject(entId, OpenMode.ForRead);
                                BlockReference br = dbObj as BlockReference;
                                if (br != null)
                                {
                                    // Only blocks named "Title Block" are kept, compared without
                                    // regard to case. Other block references are ignored.
                                    if (String.Compare(br.Name, "Title Block", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        m_OrthoEntIdList.Add(entId);
                                    }
                                }
                                else
                                {
                                    Viewport vp = dbObj as Viewport;
                                    if (vp != null)
                                    {
                                        // A clipped viewport is shown by its clip boundary instead
                                        // of its rectangle. Its own id is then left out, so the
                                        // viewport is never drawn twice.
                                        ObjectId nrClipId = vp.NonRectClipEntityId;
                                        if (!nrClipId.IsNull)
                                        {
                                            m_OrthoEntIdList.Add(nrClipId);
                                        }
                                        else
                                        {
                                            m_OrthoEntIdList.Add(entId);
                                        }
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
            }
            catch
            {
            }
        }


        // Sets the scale of the region
        public void SetScale(string scaleName, double scaleValue)
        {
            m_scaleName = scaleName;
            m_scaleValue = scaleValue;
        }


        // Scales the region from the center point as needed.
        public void ScaleRegion(Point3d center)
        {
            // Shrinks the ghost by 1/scale about the given point. Each call shrinks it again, so
            // calling it twice applies the scale twice. A scale of zero gives an infinite factor.
            Matrix3d matScale = Matrix3d.Scaling(1 / m_scaleValue, center);
            TransfromGhost(matScale);
        }

        // Transorfms the ghost according to a mathimatical matrix
        // see AutoCAD Help for information on Matrix3D
        public void TransfromGhost(Matrix3d mat)
        {
            foreach (Entity ent in m_EntListToDraw)
            {
                ent.TransformBy(mat);
            }
        }


        private Region CreateRegion(Point3d startPt, Point3d cornerPt) 
        {
            // Create the four points as a collection
            
            Point3dCollection vetextPts = SetVetextPts(startPt, cornerPt);

            return CreateRegion(vetextPts);
        }

        private Region CreateRegion(Point3dCollection vetextPts)
        {
            // Create polyline by the 2d area
            DBObjectCollection curves = CreatePolyline2d(vetextPts);
            
            if (curves != null && curves.Count > 0)  // check to not null for whether the polylines are valid
            {
                // Create the region and move to the clicked point
                DBObjectCollection regions = Region.CreateFromCurves(curves);

                // Delete the curves
                foreach (DBObject curve in curves)
                {
                    // The boundary curves are only inputs, so they are disposed whether or not a
                    // region was made.
                    curve.Dispose();
                }

                // Anything other than exactly one region is treated as failure. In that case, any
                // regions that were returned are not disposed here.
                if (regions != null && regions.Count == 1)
                {
                    Region actRegion = regions[0] as Region;

                    if (actRegion != null)
                    {
                        return actRegion;
                    }
                }

            }

            return null;
        }


        // Sets the polylines into DB Collection from Polyline2D
        private DBObjectCollection CreatePolyline2d(Point3dCollection vetextPts)
        {
            // Setup the collection of DBObjects
            DBObjectCollection retObjs = new DBObjectCollection();

            // Polyline 2d from Helper function
            Polyline2d plineLayout = new Polyline2d(Poly2dType.SimplePoly, vetextPts, 0, true, 0.0, 0.0, null);
            
            if (plineLayout != null)
            {
                retObjs.Add(plineLayout);
            }

            return retObjs;
        }


        // Generates the points needed to create the Polyline2d in CreatePolyline2d
        private Point3dCollection SetVetextPts(Point3d startPt, Point3d endPt)
        {
            // Make a collection of the points for the polyline2d function in CreatePolyLine2D
            Point3dCollection vertexPts = new Point3dCollection();

            // Create a rectangle between the two points
            Rectangle3d myRect = CreateRectangle(startPt, endPt);

            

            // Place points in the correct order to make a closed-loop polyline.
            vertexPts.Add(myRect.LowerLeft);
            vertexPts.Add(myRect.LowerRight);
            vertexPts.Add(myRect.UpperRight);
            vertexPts.Add(myRect.UpperLeft);
            return vertexPts;
        }

        // Creates a rectangle from the two points, ordering the coordinates so that
        // the corners are placed correctly.
        // Note: Rectangle3D(Point3d UpperLeft, Point3d UpperRight, Point3d LowerLeft, Point3d LowerRight)

        private Rectangle3d CreateRectangle(Point3d startPt, Point3d endPt)
        {
            // Create absolute lower left corner
            double LowerX, UpperX;
            // The corners are sorted so the rectangle is the same whichever two opposite points
            // are passed. The Z value is always dropped to 0.
            if (startPt.X > endPt.X)
            {
                LowerX = endPt.X;
                UpperX = startPt.X;
            }
            else 
            { 
                LowerX = startPt.X;
                UpperX = endPt.X;
            }

            double LowerY, UpperY;
            if (startPt.Y > endPt.Y)
            {
                LowerY = endPt.Y;
                UpperY = startPt.Y;
            }
            else
            {
                LowerY = startPt.Y;
                UpperY = endPt.Y;
            }

            Point3d LowLeft = new Point3d(LowerX, LowerY, 0);
            Point3d LowRight = new Point3d(UpperX, LowerY, 0);
            Point3d UpLeft = new Point3d(LowerX, UpperY, 0);
            Point3d UpRight = new Point3d(UpperX, UpperY, 0); 
            
            return new Rectangle3d(UpLeft, UpRight, LowLeft, LowRight);
        }
     
      
        #region ARGB color functions 

        // Two ARGB color functions are used to accomodate the seperate
        // colors needed in the Region and the DBText Functions
        private Color RegionColor()
        {
            // Each color is built once and cached. Later calls share the same Color instance.
            if (m_regionColor == null)
            {
                m_regionColor = Color.FromEntityColor(m_entRegionColor);
            }

            return m_regionColor;

        }
        private Color TextColor()
        {
            if (m_textColor == null)
            {
                m_textColor = Color.FromEntityColor(m_entTextColor);
            }

            return m_textColor;
        }  

        #endregion
    }
}
