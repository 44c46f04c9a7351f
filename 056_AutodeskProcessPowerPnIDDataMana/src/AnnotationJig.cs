/*
 * Drags a text annotation from a picked drawing entity to a point the user chooses, with a
 * rubber-band line from the entity's anchor to the cursor. The constructor reads the shared
 * DataManager.s_dragDropData, finds the anchor with GetAssetPosition and builds a DBText styled
 * from the drawing's current text style. During the drag, Sampler acquires each point and writes
 * it back into the shared data, and Update moves the text to the latest point.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.PnIDObjects;
using System.Windows.Forms;
using PnIDDataGrid;

namespace Autodesk.ProcessPower.PnIdDataManager
{
    public class AnnotationJig : EntityJig
    {
        /// <summary>
        /// The jig's own entity cast to DBText, so any change made to it changes what is dragged.
        /// </summary>
        private DBText m_dbText;
        /// <summary>
        /// Last sampled point; it starts at the origin, so a first sample exactly at the origin
        /// reports NoChange.
        /// </summary>
        private Point3d m_ptCurrent = new Point3d(0, 0, 0);
        /// <summary>
        /// Anchor on the target entity, used as the rubber-band base point in every Sampler call.
        /// </summary>
        private Point3d m_ptAsset;
        private JigPromptPointOptions m_jigOpts;

        #region Constructor
        /// <summary>
        /// Constructor. 
        /// </summary>
        public AnnotationJig() : base(new DBText())
        {
            // DataManager.s_dragDropData must already be set (OnDrop does this); if it is null,
            // the next line throws.
            DragDropData data = DataManager.s_dragDropData;
            m_ptAsset = GetAssetPosition(data.AssetObjectId, data.Point);

            m_jigOpts = new JigPromptPointOptions();
            // NullResponseAccepted lets Enter end the prompt without a point, and
            // GovernedByOrthoMode constrains the cursor against the base point.
            m_jigOpts.UserInputControls = UserInputControls.NullResponseAccepted | UserInputControls.UseBasePointElevation | UserInputControls.GovernedByOrthoMode;

            m_dbText = Entity as DBText;
            m_dbText.TextString = data.CurrentText;
            m_dbText.HorizontalMode = TextHorizontalMode.TextLeft;
            m_dbText.VerticalMode = TextVerticalMode.TextBase;
            m_dbText.TextStyleId = HostApplicationServices.WorkingDatabase.Textstyle;

            Database database = HostApplicationServices.WorkingDatabase;
            Transaction trans = database.TransactionManager.StartTransaction();
            try
            {
                TextStyleTableRecord textStyleRecord = trans.GetObject(m_dbText.TextStyleId, OpenMode.ForRead)
                                                       as TextStyleTableRecord;
                if (textStyleRecord != null)
                {
                    // A style TextSize of 0 means a variable height, so DIMTXT is used instead;
                    // for example, TextSize 0 with Dimtxt 2.5 gives a height of 2.5.
                    m_dbText.Height = textStyleRecord.TextSize == 0 ? database.Dimtxt : textStyleRecord.TextSize;
                    m_dbText.Oblique = textStyleRecord.ObliquingAngle;
                    m_dbText.WidthFactor = textStyleRecord.XScale;
                    textStyleRecord.Dispose();
                }
                else
                {
                    m_dbText.Height = database.Dimtxt;
                }
                // Only reads were made; if anything throws, the exception is swallowed and the
                // text keeps the values set so far.
                trans.Commit();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                trans.Dispose();
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Maintains a visual representation based on user input.
        /// </summary>
        /// <param name="prompts">User input control for visual 
        /// representation. </param>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Set user input controls.
            m_jigOpts.Message = PnIDDataGrid.Properties.Resources.IDS_SelectAnnotationLocation_Text;
            // With a base point and RubberBand cursor, a line is drawn from the anchor to the
            // cursor.
            m_jigOpts.UseBasePoint = true;
            m_jigOpts.BasePoint = m_ptAsset;
            m_jigOpts.Cursor = CursorType.RubberBand;

            DragDropData data = DataManager.s_dragDropData;
            PromptPointResult ppr = prompts.AcquirePoint(m_jigOpts);
            // Every sample, cancelled ones included, overwrites the shared point, so after the jig
            // ends data.Point holds the last acquired value.
            data.Point = ppr.Value;

            if (ppr.Status == PromptStatus.Cancel)
            {
                return SamplerStatus.Cancel;
            }

            // Returning NoChange when the point has not moved skips Update and the redraw.
            if (m_ptCurrent == ppr.Value)
            {
                return SamplerStatus.NoChange;
            }

            m_ptCurrent = ppr.Value;

            return SamplerStatus.OK;
        }



        /// <summary>
        /// Returns the anchor for the annotation: an Asset's Position, the point on a LineSegment
        /// closest to basePt, or otherwise the centre of the extents; the entity is highlighted as
        /// well. If the object is not an Entity or anything throws, the result is the origin.
        /// </summary>
        private Point3d GetAssetPosition(ObjectId objectId, Point3d basePt)
        {
            Database database = HostApplicationServices.WorkingDatabase;

            Transaction trans = database.TransactionManager.StartTransaction();
            try
            {
                BlockTable blkTab = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead, false);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(blkTab[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
                Entity entity = (Entity)trans.GetObject(objectId, OpenMode.ForRead, false);
                if (entity == null)
                {
                    return new Point3d(0, 0, 0);
                }
                Extents3d extents = entity.GeometricExtents;
                // Extents centre as default; for example, extents (0,0,0) to (10,4,0) give
                // (5,2,0).
                Point3d localPt = new Point3d((extents.MinPoint.X + extents.MaxPoint.X) / 2, (extents.MinPoint.Y + extents.MaxPoint.Y) / 2, (extents.MinPoint.Z + extents.MaxPoint.Z) / 2);
                if (entity is Asset)
                {
                    Asset asset = entity as Asset;
                    localPt = asset.Position;
                    asset.Highlight();
                }
                else if (entity is LineSegment)
                {

                    LineSegment sline = entity as LineSegment;
                    // Passing false keeps the closest point on the segment itself rather than on
                    // its infinite extension.
                    localPt = sline.GetClosestPointTo(basePt, false);
                    sline.HighlightOnlySline();

                }
                else
                {
                    entity.Highlight();
                }
                entity.Dispose();
                trans.Commit();
                return localPt;

            }
            catch (System.Exception)
            {
            }
            finally
            {
                trans.Dispose();
            }

            // Reached only when the try block threw.
            return new Point3d(0, 0, 0);
        }

        /// <summary>
        /// Updates the line being dragged.
        /// </summary>
        protected override bool Update()
        {
            m_dbText.Position = m_ptCurrent;
            m_dbText.AlignmentPoint = m_ptCurrent;
            // Position and AlignmentPoint are both set to the cursor before AdjustAlignment
            // recomputes the text geometry; returning true tells the jig the entity changed.
            m_dbText.AdjustAlignment(HostApplicationServices.WorkingDatabase);
            return true;
        }
    }
    #endregion
}
