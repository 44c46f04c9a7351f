/*
 * Keeps one translucent Solid3d box in the model space of the active drawing, tracked by m_boxId,
 * and exposes its corner, size and frame. It also colours the box faces for the current view type
 * and positions a paper-outline ghost against it. ReInitializeCube erases the old box through
 * DeleteCurrentOrthoCube. It then builds the new one through InitializeCube, which calls
 * appendBoxToCurrentDb, and that method attaches the grip overrule to the new entity id. Changing
 * the view type recolours the faces and then redraws the paper check. Reads open the box in short
 * OpenCloseTransactions, while writes also take a document lock. OnCloseDoc, triggered when the
 * database is destroyed, releases the overrule and the paper check.
 */
using System;
using System.ComponentModel;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

using Autodesk.ProcessPower.Drawings2d;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Material = Autodesk.AutoCAD.DatabaseServices.Material;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	/// <summary>
	/// Most members that touch the box first reject an id that is null, invalid or erased, so they
	/// return defaults when no cube exists yet.
	/// </summary>
	public class PlantOrthoCube
	{
		#region Public

		/// <summary>
		/// Needs an active document when constructed. The PlantOrthoPaperCheck subscription redraws
		/// the paper outline on each system variable change, and the DatabaseToBeDestroyed
		/// subscription makes OnCloseDoc run when the drawing goes away.
		/// </summary>
		public PlantOrthoCube()
		{
            m_PaperCheck = new OrthoPaperCheck();
            AcApp.UIBindings.SystemVariables["PlantOrthoPaperCheck"].PropertyChanged += new PropertyChangedEventHandler(OrthoPaperCheck_PropertyChanged);

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            if (db != null)
            {
                db.DatabaseToBeDestroyed += DatabaseToBeDestroyedEventHandler;
            }
        }

        /// <summary>
        /// The handler detaches itself from the dying database before tearing down, so it runs at
        /// most once for that database.
        /// </summary>
        private void DatabaseToBeDestroyedEventHandler(object sender, EventArgs e)
        {
            Database db = sender as Database;
            if (db != null)
            {
                db.DatabaseToBeDestroyed -= DatabaseToBeDestroyedEventHandler;
            }

            OnCloseDoc();
        }

        /// <summary>
        /// Stops the overrule and closes the paper check, then clears both fields, so a second call
        /// skips both blocks. After this, DoOrthoPaperCheck returns at once because m_PaperCheck is
        /// null.
        /// </summary>
        public void OnCloseDoc()
		{
			if (m_boxOverrule != null)
			{
				m_boxOverrule.StopOverrule();
				m_boxOverrule = null;
			}

            if (m_PaperCheck != null)
            {
                // A freshly built delegate removes the earlier subscription, because delegate
                // equality compares the target object and the method.
                AcApp.UIBindings.SystemVariables["PlantOrthoPaperCheck"].PropertyChanged -= new PropertyChangedEventHandler(OrthoPaperCheck_PropertyChanged);
                m_PaperCheck.Close();
                m_PaperCheck = null;
            }
        }
        #endregion

        #region Paper Check
        /// <summary>
        /// Becomes null after OnCloseDoc.
        /// </summary>
        public OrthoPaperCheck PaperCheck
        {
            get { return m_PaperCheck; }
        }

        /// <summary>
        /// Every property change except MutedValue re-runs the full paper check.
        /// </summary>
        void OrthoPaperCheck_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MutedValue")
            {
                // ignore 
                return;
            }

            // do the paper check
            DoOrthoPaperCheck();
        }
        /// <summary>
        /// Hides the ghost when PlantOrthoPaperCheck is 0 and does nothing while the paper scale is
        /// not positive. Otherwise it places the paper region in the view plane, anchored to the
        /// box's centre or upper-left corner. The view vectors come from the box's own
        /// Transformation, so moving or rotating the box changes the frame.
        /// </summary>
        public void DoOrthoPaperCheck()
        {
            if (m_PaperCheck == null)
            {
                return;
            }

            // The system variable value arrives boxed as a short, so it must be unboxed as short
            // before the comparison.
            if ((short)AcApp.UIBindings.SystemVariables["PlantOrthoPaperCheck"].Value == 0)
            {
                m_PaperCheck.Hide();
                return;
            }

            if (m_PaperCheck.Scale <= 0.0)
            {
                return;
            }

            // The old ghost is hidden before the new one is built, so a stale outline does not
            // stay on screen.
            m_PaperCheck.Hide();

            Vector3d viewDir;
            Vector3d perpDir;
            UIUtils.GetViewVectors(m_viewType, Transformation, out viewDir, out perpDir);
            perpDir = perpDir.Negate();

            // Maps world axes onto a view frame: X is perp × view, Y is the negated perp and Z is
            // the view direction. Its inverse therefore takes the box into a frame where XY is the
            // view plane and Z is depth along the view.
            Matrix3d gbltoLclXform = Matrix3d.AlignCoordinateSystem(
                                                        Point3d.Origin,
                                                        Vector3d.XAxis,
                                                        Vector3d.YAxis,
                                                        Vector3d.ZAxis,
                                                        Point3d.Origin,
                                                        perpDir.CrossProduct(viewDir),
                                                        perpDir,
                                                        viewDir);

            try
            {
                using (OpenCloseTransaction acTran = new OpenCloseTransaction())
                {
                    using (Solid3d box = (Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead))
                    {
                        // The clone is transformed, not the database entity, and the using block
                        // disposes it.
                        using (Solid3d tmpBox = (Solid3d)box.Clone())
                        {
                            tmpBox.TransformBy(gbltoLclXform.Inverse());

                            Extents3d exts = tmpBox.GeometricExtents;
                            Point3d regPt = Point3d.Origin;
                            Point3d boxPt = Point3d.Origin;

                            double tmpy = 0.0;
                            // For the four side views the anchor depth is the middle of the box.
                            // Any other view uses the far end along the view direction. For
                            // example, local Z from 0 to 10 gives 5 for ViewFront and 10 for the
                            // default case.
                            switch (m_viewType)
                            {
                                case Commands.ViewType.ViewFront:
                                case Commands.ViewType.ViewBack:
                                case Commands.ViewType.ViewLeft:
                                case Commands.ViewType.ViewRight:
                                    {
                                        tmpy = 0.5 * (exts.MinPoint.Z + exts.MaxPoint.Z);
                                        break;
                                    }

                                default:
                                    {
                                        tmpy = exts.MaxPoint.Z;
                                        break;
                                    }
                            };

                            // If either in-plane size exceeds the paper width, the region is
                            // pinned at its upper-left corner to the box corner (MinX, MaxY).
                            // Otherwise the two are centre to centre. For example, a 30×20 box
                            // with Width 25 gives 30 > 25, so the corner is used.
                            if (exts.MaxPoint.X - exts.MinPoint.X > m_PaperCheck.Width ||
                                exts.MaxPoint.Y - exts.MinPoint.Y > m_PaperCheck.Width)
                            {
                                // use top left point
                                regPt = m_PaperCheck.UpperLeftPoint;
                                boxPt = new Point3d(exts.MinPoint.X, exts.MaxPoint.Y, tmpy);
                            }
                            else
                            {
                                // use center
                                regPt = m_PaperCheck.CenterPoint;
                                boxPt = new Point3d(0.5 * (exts.MinPoint.X + exts.MaxPoint.X), 0.5 * (exts.MinPoint.Y + exts.MaxPoint.Y), tmpy);
                            }

                            // Brings the anchor back to world coordinates. The new matrix then
                            // carries regPt, in the region's own axes, onto boxPt with the view
                            // axes.
                            boxPt = boxPt.TransformBy(gbltoLclXform);
                            gbltoLclXform = Matrix3d.AlignCoordinateSystem(
                                                        regPt,
                                                        Vector3d.XAxis,
                                                        Vector3d.YAxis,
                                                        Vector3d.ZAxis,
                                                        boxPt,
                                                        perpDir.CrossProduct(viewDir),
                                                        perpDir,
                                                        viewDir);

                            // The region is scaled about regPt before it is moved, so the anchor
                            // stays fixed during scaling and lands exactly on boxPt.
                            m_PaperCheck.CreateGhost();
                            m_PaperCheck.ScaleRegion(regPt);
                            m_PaperCheck.TransfromGhost(gbltoLclXform);
                            m_PaperCheck.Draw();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        #endregion

		#region Cube creation, maintennance and access

		#region Cube creation

		/// <summary>
		/// Appends the entity to model space of the active drawing and commits, then attaches the
		/// grip overrule and the OnGripsDone handler to the new id. It returns false for a null
		/// box, and for any exception after writing the message to the command line.
		/// </summary>
		public bool appendBoxToCurrentDb( Entity box )
		{
			if ( box == null )
				return false;

			try
			{
				Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database ;
				using ( OpenCloseTransaction trans = new OpenCloseTransaction() )
				{
					BlockTable bt = (BlockTable)trans.GetObject( db.BlockTableId, OpenMode.ForRead );
					BlockTableRecord btr = (BlockTableRecord)trans.GetObject( bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite ) ;
					
					btr.AppendEntity( box ) ;
					// AddNewlyCreatedDBObject registers the new entity with the transaction; it is
					// required before Commit for a newly appended object.
					trans.AddNewlyCreatedDBObject( box, true) ;
					
					trans.Commit() ;
				}

				// Attach an Overrule to the box
				m_boxOverrule.StartOverrule(box.Id, LocalResources.IDS_ELEVATION_DIM_PREFIX);
				// This subscription is paired with the unsubscription in DeleteCurrentOrthoCube,
				// which runs before each re-initialisation.
				m_boxOverrule.OnGripsDone += new PnPDwg2dSoliGripOverrule.GripsDoneEventHandler(OnGripsDone);
			}
			catch ( System.Exception ex )
			{
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
				return false;
			}
			return true;
		}

		public ObjectId BoxId
		{
			get { return m_boxId; }
		}

		/// <summary>
		/// First tries to restore a saved solid from "&lt;cube library&gt;\&lt;view config
		/// name&gt;.qry" when a name is given and an ortho view exists. Whatever happens, it
		/// deletes the old cube. It then copies the restored solid, or else builds a box from the
		/// view configuration's corner and sizes. Exceptions are rethrown after the finally block
		/// releases the lock.
		/// </summary>
		public void ReInitializeCube(IDwgViewConfiguration viewConfig)
		{
			DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument() ;
			try
			{
				Solid3d newBox = null ;

				// see if there is a view config file to match with the
				// current view configuration file
				string viewConfigName = viewConfig.ViewConfigurationName;
				if ( ( !string.IsNullOrEmpty( viewConfigName ) ) && ( Commands.OrthoView != null ) )
				{
					string cubeLibPath = UIUtils.OrthoProjectPart.GetOrthoCubeLibraryPath();

					if ( !string.IsNullOrEmpty( cubeLibPath ) )
					{
						newBox = PnPDwg2dSolidUtil.RestoreFromFile( cubeLibPath + "\\" + viewConfigName + ".qry" );
					}
				}

				// first remove existing box
				DeleteCurrentOrthoCube();

				if ( newBox != null )
				{
					InitializeCube(newBox);

					// InitializeCube(Solid3d) appends a copy, so the restored solid is not in the
					// database and is disposed here.
					newBox.Dispose();
				}
				else
				{
					// create the box from the extents
					Extents3d exts = new Extents3d();
					Point3d lowerLeft = viewConfig.LowerLeft;
					exts.AddPoint(lowerLeft);

					Point3d endPt = new Point3d();
					// The opposite corner is the lower-left point plus the sizes. For example,
					// LowerLeft (0,0,0) with Length 10, Width 5 and Height 3 gives extents
					// (0,0,0)-(10,5,3).
					endPt = new Point3d(lowerLeft.X + viewConfig.Length, lowerLeft.Y + viewConfig.Width, lowerLeft.Z + viewConfig.Height);
					exts.AddPoint(endPt);

					InitializeCube(exts);
				}
			}
			catch ( System.Exception )
			{
				throw;
			}
			finally
			{
				// The lock is released before ReApplyOrthoViewFaceColor, which takes its own lock.
				dlock.Dispose() ;
			}

			// make sure the right color faces are set
			ReApplyOrthoViewFaceColor();
        }

		/// <summary>
		/// Same flow as the view-configuration overload but always builds from the given extents.
		/// Here exceptions are swallowed instead of rethrown.
		/// </summary>
		public void ReInitializeCube(Extents3d exts)
		{
			DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument() ;
			try
			{
				// first remove existing box
				DeleteCurrentOrthoCube();

				// re initialize the cube
				InitializeCube(exts);
			}
			catch ( System.Exception ex )
			{
			}
			finally
			{
				dlock.Dispose() ;
			}
			// make sure the right color faces are set
			ReApplyOrthoViewFaceColor();
		}

		/// <summary>
		/// Sizes are absolute differences, so swapped min and max points still work. Each size is
		/// raised to at least 0.5, and the box is centred on the midpoint of the extents. For
		/// example, (0,0,0)-(10,0.2,4) gives a 10×0.5×4 box centred at (5,0.1,2).
		/// </summary>
		public void InitializeCube(Extents3d exts)
		{
			try
			{
				double len	 = Math.Abs(exts.MaxPoint.X - exts.MinPoint.X);
				double width = Math.Abs(exts.MaxPoint.Y - exts.MinPoint.Y);
				double height= Math.Abs(exts.MaxPoint.Z - exts.MinPoint.Z);

				const double minDim = 0.5;
				if (len < minDim) len = minDim;
				if (width < minDim) width = minDim;
				if (height < minDim) height = minDim;

				double x     = (exts.MaxPoint.X + exts.MinPoint.X)/2.0;
				double y     = (exts.MaxPoint.Y + exts.MinPoint.Y)/2.0;
				double z     = (exts.MaxPoint.Z + exts.MinPoint.Z)/2.0;

				// create a box
				Point3d centerPt = new Point3d(x, y, z);
				// Source and target axes are identical, so this matrix is a pure translation from
				// the origin to the centre point.
				Matrix3d boxXform = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
											Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
											centerPt,
											Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

				// The box takes a fixed transparency of 75 and the base cube colour before it is
				// added to the drawing.
				Solid3d box = PnPDwg2dSolidUtil.CreateBox(len, width, height, boxXform, true);

				// set the color of the box
				box.Color = OrthoCubeColor();
				box.Transparency = new Autodesk.AutoCAD.Colors.Transparency(75);

				// add the box to the db
				appendBoxToCurrentDb(box);

				// The id is only known after appendBoxToCurrentDb has added the entity to the
				// database.
				m_boxId = box.Id;

				// set the paper check
				PlantOrthoView orthoView = Commands.OrthoView;
				// The paper region is rebuilt from the active ortho view's paper size whenever a
				// cube is created and both objects exist.
				if (orthoView != null && m_PaperCheck != null)
				{
					double width_0 = orthoView.PaperWidth;
					double height_0 = orthoView.PaperHeight;
					m_PaperCheck.CreateRegion(width_0, height_0);
				}
			}
			catch ( System.Exception )
			{
				throw;
			}
		}

		/// <summary>
		/// Appends a coloured copy of the given solid, so the caller keeps ownership of the
		/// original.
		/// </summary>
		public void InitializeCube(Solid3d solid)
		{
			try
			{
				// protect the one and only Cube
				// validate that the passed object is a solid cube
				// this function was created to wrap the initial implementation
				// however the intiailzation only created an orthocube so to protect
				// the encapsulation we create a solid with the right color from the passed
				// one and then go forward
				Solid3d clone = PnPDwg2dSolidUtil.MakeSolidCopy(solid, true); 
				clone.Color = OrthoCubeColor();
				clone.Transparency = new Autodesk.AutoCAD.Colors.Transparency(75);
				appendBoxToCurrentDb(clone);
				m_boxId = clone.Id;
				PlantOrthoView orthoView = Commands.OrthoView;
				if(orthoView != null && m_PaperCheck != null)
				{
					double width = orthoView.PaperWidth;
					double height = orthoView.PaperHeight;
					m_PaperCheck.CreateRegion(width, height);
				}

			}
			catch ( System.Exception )
			{
				throw;
			}
		}

		/// <summary>
		/// Does nothing when there is no valid box or the view type is unchanged. Because the box
		/// check comes first, a view type passed while no cube exists is not remembered.
		/// </summary>
		public void SetOrthoViewFaceColor(Commands.ViewType viewType)
		{
            if ( m_boxId.IsNull ||
                 !m_boxId.IsValid ||
                 m_boxId.IsErased )
            {
                return;
            }
			if (m_viewType == viewType)
				return;
			m_viewType = viewType;
			ReApplyOrthoViewFaceColor();
        }

        /// <summary>
        /// Gives every face the base colour, except that faces whose normal points along the view
        /// direction get the highlight colour. The paper check is redrawn afterwards, even if
        /// colouring failed.
        /// </summary>
        private void ReApplyOrthoViewFaceColor()
        {
            if ( m_boxId.IsNull ||
                 !m_boxId.IsValid ||
                 m_boxId.IsErased )
            {
                return;
            }

            Vector3d viewdir;
            Vector3d perpdir;

            // The view vectors are taken before the write transaction opens; Transformation reads
            // the box in its own transaction.
            UIUtils.GetViewVectors(m_viewType, Transformation, out viewdir, out perpdir);
			DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument() ;
			try
			{
				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
					Solid3d box = (Solid3d)acTran.GetObject(m_boxId, OpenMode.ForWrite);
					SubentityId[] subIds =	PnPDwg2dSolidUtil.GetAllSubentities(box, SubentityType.Face);
					foreach (SubentityId faceId in subIds)
					{
						Color clr = OrthoCubeColor();
						// With ViewNone no normal is examined, so all faces keep the base colour.
						if (m_viewType != Commands.ViewType.ViewNone)
						{
							// If GetFaceNormal fails, this default is never compared and the face
							// keeps the base colour.
							Vector3d normal = new Vector3d(Vector3d.ZAxis.X, Vector3d.ZAxis.Y, Vector3d.ZAxis.Z);
							if (PnPDwg2dSolidUtil.GetFaceNormal(box, faceId, ref normal))
							{
								// With viewdir (0,0,1), a normal of (0,0,1) gives a dot product of
								// 1 and is highlighted. A normal of (0,0,-1) gives -1 and keeps
								// the base colour. A normal of (1,0,0) is perpendicular to the
								// view and is excluded.
								if (!normal.IsPerpendicularTo(viewdir) && normal.DotProduct(viewdir) > 0)
								{
									clr = OrthoCubeFaceColor();
								}
							}
						}

						box.SetSubentityColor(faceId, clr);
					}
					acTran.Commit() ;
				}
            }
			catch ( System.Exception ex )
            {
            }
			finally
			{
				dlock.Dispose() ;
			}
			DoOrthoPaperCheck();
        }

		/// <summary>
		/// The getter returns the box corner from GetCubeProperties, rounded to the drawing's
		/// LUPREC. The setter moves the box by a pure translation from the current rounded Position
		/// to the new value.
		/// </summary>
		public Point3d Position
		{
			get
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

				return RoundedPoint(pt);
			}

			set
			{
				Matrix3d boxXform = Matrix3d.AlignCoordinateSystem(this.Position, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
											value, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

				TransformBox(boxXform);
			}
		}

		/// <summary>
		/// Length, Width and Height each re-read the box on every get and round the value to
		/// LUPREC.
		/// </summary>
		public double Length
		{
			get
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                return RoundedValue(length);
			}	
		
			set
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                SetCubeProperties(value, width, height);
			}
		}

		public double Width
		{
			get
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                return RoundedValue(width);
			}	
		
			set
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                SetCubeProperties(length, value, height);
			}
		}

		public double Height
		{
			get
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                return RoundedValue(height);
			}	
			set
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                SetCubeProperties(length, width, value);
			}
		}

		/// <summary>
		/// Returns the box's own frame from PnPDwg2dSolidUtil.GetProperties, or the identity matrix
		/// when there is no box or the read fails.
		/// </summary>
		public Matrix3d Transformation
		{
			get
			{
                Point3d pt = Point3d.Origin;
                double length = 0.0;
                double width = 0.0;
                double height = 0.0;
                Matrix3d trans = Matrix3d.Identity;

                GetCubeProperties(out pt, out length, out width, out height, out trans);

                return trans;	
			}	
		}

		/// <summary>
		/// These are world-aligned geometric extents. An empty Extents3d is returned when there is
		/// no box.
		/// </summary>
		public Extents3d Extents
		{
			get
			{
				return GetBoxExtents();
			}	
		}

		/// <summary>
		/// IsBox and IsOrthoBox return false both when there is no box and when reading the box
		/// throws.
		/// </summary>
		public bool IsBox
		{
			get
			{
                if ( m_boxId.IsNull ||
                     !m_boxId.IsValid ||
                     m_boxId.IsErased )
                {
                    return false;
                }

                bool bResult = false;
				try
				{
					using (OpenCloseTransaction acTran = new OpenCloseTransaction())
					{
                        bResult = PnPDwg2dSolidUtil.IsBox((Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead));
						acTran.Commit() ;
					}
				}
				catch ( System.Exception ex )
				{
				}
                return bResult;
			}	
		}

        public bool IsOrthoBox
        {
            get
            {
                if ( m_boxId.IsNull ||
                     !m_boxId.IsValid ||
                     m_boxId.IsErased )
                {
                    return false;
                }

                bool bResult = false;
                try
                {
                    using (OpenCloseTransaction acTran = new OpenCloseTransaction())
                    {
                        bResult = PnPDwg2dSolidUtil.IsOrthoBox((Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead));
						acTran.Commit();
                    }
                }
                catch (System.Exception ex)
                {
                }
                return bResult;
            }
        }
		#endregion

		#region Public Utilities
		/// <summary>
		/// GetProperties yields a local centre point. Subtracting half of each size gives the local
		/// minimum corner, which trans then carries to world. For example, centre (5,2.5,1.5) with
		/// sizes 10×5×3 gives (0,0,0), and with a translation of (100,0,0) gives (100,0,0). On
		/// failure the outputs stay at origin, zeros and identity.
		/// </summary>
		public static bool GetCubeProperties(Solid3d box,
                                            out Point3d position,
                                            out double length,
                                            out double width,
                                            out double height,
                                            out Matrix3d trans)
        {
            position = Point3d.Origin;
            length = 0.0;
            width = 0.0;
            height = 0.0;
            trans = Matrix3d.Identity;

            if (!PnPDwg2dSolidUtil.GetProperties(box, ref position, ref length, ref width, ref height, ref trans))
            {
                return false;
            }

            position = new Point3d(position.X - (length / 2.0), position.Y - (width / 2.0), position.Z - (height / 2.0));
            position = position.TransformBy(trans);

            return true;
        }

		/// <summary>
		/// Opens the tracked box read-only and delegates to the static overload. It returns false
		/// with default outputs when there is no box or an exception occurs.
		/// </summary>
		public bool GetCubeProperties(out Point3d position,
                                            out double length,
                                            out double width,
                                            out double height,
                                            out Matrix3d trans)
        {
			position = Point3d.Origin;
            length = 0.0;
            width = 0.0;
            height = 0.0;
            trans = Matrix3d.Identity;

            if (m_boxId.IsNull ||
			     !m_boxId.IsValid ||
                m_boxId.IsErased )
            {
                return false;
            }

            bool bResult = false;
			try
			{
				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
                    bResult = GetCubeProperties((Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead),
                                                        out position,
                                                        out length,
                                                        out width,
                                                        out height,
                                                        out trans);
					acTran.Commit() ;
				}
			}
			catch ( System.Exception ex )
			{
			}
			return bResult;
		}

		public bool SetCubeProperties(double length, double width, double height)
        {
			// The cube dimensions will not be set
			return false ;
		}

		/// <summary>
		/// Returns the copy made by PnPDwg2dSolidUtil.MakeSolidCopy, or null when there is no valid
		/// box or the read fails.
		/// </summary>
		public Solid3d MakeCubeCopy()
		{
			if (m_boxId.IsNull ||
			     !m_boxId.IsValid ||
			     m_boxId.IsErased)
			{
				return null;
			}

			Solid3d boxCopy = null;
			try
			{
				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
					boxCopy = PnPDwg2dSolidUtil.MakeSolidCopy((Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead), true);
					acTran.Commit() ;
				}
			}
			catch ( System.Exception ex )
			{
			}
			return boxCopy;
		}
		#endregion

		#region Utilities

		ObjectId	OrthoCubeMaterial()
		{
			if (m_matId.IsNull == false)
			{
				return m_matId;
			}

			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database ;
			if ( db == null )
				return ObjectId.Null;

			ObjectId matId = db.Cmaterial ;

			using ( OpenCloseTransaction trans = new OpenCloseTransaction() )
			{
				Material mat = new Material();
				MaterialMap clrMap = new MaterialMap();
				MaterialColor matClr = new MaterialColor(Method.Override, 1.0, m_EntCubeColor);
				MaterialDiffuseComponent diffComp = new MaterialDiffuseComponent(matClr, clrMap);
				mat.Diffuse = diffComp;

				MaterialOpacityComponent oppComp = new MaterialOpacityComponent(0.25, clrMap);
				mat.Opacity = oppComp;
				mat.ChannelFlags = ChannelFlags.UseDiffuse | ChannelFlags.UseSpecular | ChannelFlags.UseReflection |
				                   ChannelFlags.UseOpacity | ChannelFlags.UseBump | ChannelFlags.UseRefraction;

				matId = ((DBDictionary)trans.GetObject(db.MaterialDictionaryId, OpenMode.ForWrite)).SetAt(PLANTORTHOCUBEMAT, mat);

				mat.Dispose();

				trans.Commit();
			}

			m_matId = matId;
			return matId;
		}

		/// <summary>
		/// The Color is built once from the RGB entity colour and then cached.
		/// </summary>
		Color	OrthoCubeColor()
		{
			if (m_CubeColor == null)
				m_CubeColor = Autodesk.AutoCAD.Colors.Color.FromEntityColor(m_EntCubeColor);
			return m_CubeColor;
		}

		ObjectId	OrthoCubeFaceMaterial()
		{
			if (m_facematId.IsNull == false)
				return m_facematId ;

			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database ;
			if ( db == null )
				return ObjectId.Null ;

			ObjectId matId = db.Cmaterial ;
			using ( OpenCloseTransaction trans = new OpenCloseTransaction() )
			{
				Material mat = new Material();
				MaterialMap clrMap = new MaterialMap();
				MaterialColor matClr = new MaterialColor(Method.Override, 1.0, m_EntHighlightColor);
				MaterialDiffuseComponent diffComp = new MaterialDiffuseComponent(matClr, clrMap);
				mat.Diffuse = diffComp;

				MaterialOpacityComponent oppComp = new MaterialOpacityComponent(0.25, clrMap);
				mat.Opacity = oppComp;
				mat.ChannelFlags = ChannelFlags.UseDiffuse | ChannelFlags.UseSpecular | ChannelFlags.UseReflection |
				                   ChannelFlags.UseOpacity | ChannelFlags.UseBump | ChannelFlags.UseRefraction;

				matId = ((DBDictionary)trans.GetObject(db.MaterialDictionaryId, OpenMode.ForWrite)).SetAt(PLANTORTHOCUBEFACEMAT, mat);

				mat.Dispose();
				trans.Commit();

			}
			m_facematId = matId;
			return m_facematId;
		}

		/// <summary>
		/// The highlight Color is built the same way from the highlight entity colour.
		/// </summary>
		Color	OrthoCubeFaceColor()
		{
			if (m_HighlightColor == null)
				m_HighlightColor = Autodesk.AutoCAD.Colors.Color.FromEntityColor(m_EntHighlightColor);
			return m_HighlightColor;
		}

		Extents3d GetBoxExtents()
		{
			Extents3d extents = new Extents3d();
			if (m_boxId.IsNull ||
			     !m_boxId.IsValid ||
			     m_boxId.IsErased)
			{
				return extents;
			}

			try
			{
				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
                    extents = ((Entity)(Solid3d)acTran.GetObject(m_boxId, OpenMode.ForRead)).GeometricExtents;
                    acTran.Commit();
				}
			}
			catch ( System.Exception ex )
			{
			}
			return extents;
		}

		/// <summary>
		/// Stops the overrule and detaches the grip handler before erasing. It also clears the
		/// implied selection so the pickfirst set does not keep the erased id. Exceptions are
		/// swallowed, so callers continue to create the new box.
		/// </summary>
		void DeleteCurrentOrthoCube()
		{
			try
			{
				m_boxOverrule.StopOverrule();
				m_boxOverrule.OnGripsDone -= new PnPDwg2dSoliGripOverrule.GripsDoneEventHandler(OnGripsDone);

				Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
				ObjectId[] implied = null;
				ed.SetImpliedSelection(implied);

				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
					((DBObject)(Solid3d)acTran.GetObject(m_boxId, OpenMode.ForWrite)).Erase();
					acTran.Commit() ;
				}
			}
			catch ( System.Exception ex )
			{
			}
		}

		/// <summary>
		/// Applies the matrix to the database entity under a document lock; failures are ignored.
		/// </summary>
		void TransformBox(Matrix3d xForm)
		{
			DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument() ;
			try
			{
				using (OpenCloseTransaction acTran = new OpenCloseTransaction())
				{
					((Entity)(Solid3d)acTran.GetObject(m_boxId, OpenMode.ForWrite)).TransformBy(xForm);
					acTran.Commit() ;
				}
			}
			catch
            {
            }
			finally
			{
				dlock.Dispose() ;
			}
		}

		/// <summary>
		/// Rounds each coordinate separately with RoundedValue.
		/// </summary>
		Point3d RoundedPoint(Point3d inPoint)
        {
            return new Point3d(RoundedValue(inPoint.X), RoundedValue(inPoint.Y), RoundedValue(inPoint.Z));
        }

        /// <summary>
        /// Rounds to LUPREC decimal places and returns the input unchanged when there is no active
        /// document or database. Math.Round defaults to round-half-to-even, so with LUPREC 4,
        /// 2.123456 gives 2.1235, and with LUPREC 2, 2.125 gives 2.12.
        /// </summary>
        double RoundedValue(double inValue)
        {
                if ( Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null )
                    return inValue ;

                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                if ( db == null )
                    return inValue ;

                return System.Math.Round(inValue, db.Luprec) ;
        }

        #endregion

        #region Jog

        /// <summary>
        /// Prompts until the user cancels or a jog is added. Each pass allows one subentity pick;
        /// only a single edge of the tracked box is acted on, and other picks re-prompt silently. A
        /// failed AddJog shows a message and prompts again. After a jog the faces are recoloured,
        /// and the box is left as the implied selection even after cancel.
        /// </summary>
        public void AddJogUI()
        {
            if (m_boxId.IsNull ||
                 !m_boxId.IsValid ||
                 m_boxId.IsErased)
            {
                return ;
            }

            SubentityId subId ;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor ;

            PromptSelectionOptions selOpt = new PromptSelectionOptions();
            selOpt.MessageForAdding = LocalResources.IDS_Add_Jog_Prompt;
            selOpt.SinglePickInSpace = true;
            selOpt.ForceSubSelections = true;
            selOpt.SingleOnly = true;

            bool bCancelled = false;
            while ( true )
            {
                // The handler is attached only around GetSelection, so the pick fields are written
                // only by this prompt. SubObjSelectionMode is forced to 2 for the pick and
                // restored straight afterwards.
                ed.SelectionAdded += new SelectionAddedEventHandler(AddJogSelectionAddedEventHandler);
                short selMode = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SubObjSelectionMode");
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SubObjSelectionMode", 2);

                PromptSelectionResult selRes = ed.GetSelection(selOpt);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SubObjSelectionMode", selMode);
                ed.SelectionAdded -= new SelectionAddedEventHandler(AddJogSelectionAddedEventHandler);

                if (selRes.Status == PromptStatus.Cancel)
                {
                    bCancelled = true;
                    break;
                }

                // Any status other than OK or Cancel simply loops back to the prompt.
                if (selRes.Status == PromptStatus.OK)
                {
                    SelectionSet selSet = selRes.Value as SelectionSet;
                    if (selSet != null)
                    {
                        if (selSet.Count == 1)
                        {
                            SelectedObject selObj = selSet[0];
                            if (selObj != null)
                            {
                                if (selObj.ObjectId == m_boxId)
                                {
                                    SelectedSubObject[] selSubObjs = selObj.GetSubentities();
                                    if (selSubObjs != null)
                                    {
                                        if (selSubObjs.Length == 1)
                                        {
                                            subId = selSubObjs[0].FullSubentityPath.SubentId;
                                            // Faces and vertices are ignored; only an edge
                                            // subentity can take a jog.
                                            if (subId.Type == SubentityType.Edge)
                                            {
                                                bool bOk = true;
                                                DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                                                try
                                                {
                                                    using (OpenCloseTransaction acTran = new OpenCloseTransaction())
                                                    {
                                                        // The pick point and direction captured by the
                                                        // SelectionAdded handler during this prompt locate
                                                        // the jog on the chosen edge.
                                                        bOk = PnPDwg2dSolidUtil.AddJog((Solid3d)acTran.GetObject(m_boxId, OpenMode.ForWrite),
                                                                                subId, m_PickPoint, m_PickDirection, true);

                                                        acTran.Commit();
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                }
                                                finally
                                                {
                                                    dlock.Dispose();
                                                }

                                                if (bOk)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    System.Windows.Forms.MessageBox.Show(LocalResources.IDS_Add_Jog_Error, LocalResources.IDS_Add_Jog_Error_Title, System.Windows.Forms.MessageBoxButtons.OK);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!bCancelled)
            {
                // The jog adds faces, so colours are reapplied to cover them.
                ReApplyOrthoViewFaceColor();
            }

			ed.SetImpliedSelection(new ObjectId[]{m_boxId});
		}

		/// <summary>
		/// Records the pick ray only when exactly one object with exactly one subentity was added
		/// and that subentity carries pick-point data. Otherwise the previous values stay.
		/// </summary>
		private void AddJogSelectionAddedEventHandler(object sender, SelectionAddedEventArgs args)
		{
			SelectionSet selSet =args.AddedObjects;
			if (selSet.Count == 1)
			{
				SelectedSubObject[] selSubObjs = selSet[0].GetSubentities();
				if (selSubObjs != null && selSubObjs.Length == 1)
				{
					PickPointSelectedSubObject selPPObj = selSubObjs[0] as PickPointSelectedSubObject;
					if (selPPObj != null)
					{
						m_PickPoint = selPPObj.PickPoint.PointOnLine;
						m_PickDirection = selPPObj.PickPoint.Direction;
					}
				}
			}
		}

		#endregion
		#endregion

		private void OnGripsDone(object sender, bool bChanged)
		{
		}

		#region Data Members
		/// <summary>
		/// The only link to the cube entity; it stays Null until InitializeCube appends a box.
		/// </summary>
		ObjectId			m_boxId = ObjectId.Null;
		ObjectId			m_matId = ObjectId.Null;
		ObjectId			m_facematId = ObjectId.Null;
		

		const string		PLANTORTHOCUBEMAT = "PlantOrthoCubeMat";
		const string		PLANTORTHOCUBEFACEMAT = "PlantOrthoCubeFaceMat";
		/// <summary>
		/// Created with the instance and cleared in OnCloseDoc.
		/// </summary>
		Autodesk.ProcessPower.Drawings2d.PnPDwg2dSoliGripOverrule	m_boxOverrule = new Autodesk.ProcessPower.Drawings2d.PnPDwg2dSoliGripOverrule();

		// view type
		Commands.ViewType	m_viewType = Commands.ViewType.ViewNone;

		// colors
		Color			m_CubeColor;
		/// <summary>
		/// RGB (100,255,100) for ordinary faces and the whole box.
		/// </summary>
		EntityColor		m_EntCubeColor = new EntityColor(100, 255, 100);
		Color			m_HighlightColor = null;
		/// <summary>
		/// RGB (255,0,0) for faces that point along the view direction.
		/// </summary>
		EntityColor		m_EntHighlightColor = new EntityColor(255, 0, 0);

        // paper check
        OrthoPaperCheck m_PaperCheck;

		// jog pick
		Point3d			m_PickPoint = new Point3d();
		/// <summary>
		/// Together with m_PickPoint, this holds the last pick ray captured during AddJogUI.
		/// </summary>
		Vector3d		m_PickDirection = new Vector3d();

		#endregion
	}
}
