/*
 * Drops models that have no components, then recentres each remaining model whose drawing-space
 * centre falls outside the drawing area. Each model is wrapped in a FrustumConstraintManager built
 * from its view direction, and the extents, the canvas check and the move all go through that
 * wrapper. A model that needs moving is translated so its centre lands on the centre of the
 * drawing area. The wrapper's Model is returned for every model, with no transform applied here
 * when its centre is already inside.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Move a model to the center of the drawing area if it lies outside of it
    /// </summary>
    public class ModelLocationSolver: IsoModelPullFilter
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="controller"></param>
        public ModelLocationSolver(Controller controller)
            : base(controller)
        {
            
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Builds a new list in input order with one entry per non-empty model.
        /// </summary>
        public override IEnumerable<IsoModel> ProcessIsoModel(IEnumerable<IsoModel> isomodels)
        {
            if (isomodels == null)
            {
                throw new ArgumentNullException();
            }

            // The filter is lazy, so each model's components are counted as the loop reaches it.
            isomodels = isomodels.Where(o => o.Components.Count() != 0);
            var retvalue = new List<IsoModel>();
            foreach (var model in isomodels)
            {
                IsoModel MovedModel = MoveModelToCenterIfNeeded(model);
                retvalue.Add(MovedModel);
            }
            return retvalue;
        }
        #endregion

        #region Private methods

        private IsoModel MoveModelToCenterIfNeeded(IsoModel isomodel)
        {
            Vector3d viewPlaneNormal = isomodel.View.Direction;
            //Create FrustumConstraintManager to wrap isomodel for convenient view frustum constraint management
            FrustumConstraintManager fsm = new FrustumConstraintManager(isomodel, ModelType.Drawing, viewPlaneNormal, _log);

            Extents3d modelExtents = fsm.Model.GetExtents(ModelType.Drawing);

            // Only X and Y are used, so the centre is flat with Z 0. For example, extents from
            // (10,20) to (50,60) give width 40, height 40 and centre (30,40,0).
            double width = modelExtents.MaxPoint.X - modelExtents.MinPoint.X;
            double height = modelExtents.MaxPoint.Y - modelExtents.MinPoint.Y;

            Point3d modelCenter = new Point3d(modelExtents.MinPoint.X + width / 2, modelExtents.MinPoint.Y + height / 2, 0.0);
            // Both margins come from the same rule, set only by whether the coordinates are
            // metric, and are handed to the drawing-area helper.
            double xRightOffset = fsm.Model.Units.Coordinates.IsMetric ? 12.0 : 0.5;
            double xLeftOffset = fsm.Model.Units.Coordinates.IsMetric ? 12.0 : 0.5;

            Extents3d canvasExt = Util.GetDrawingAreaExtentsWithoutRestriction(fsm.Model.View, xRightOffset, xLeftOffset);
            // Only the centre is tested, so a model that overhangs the canvas but is centred
            // inside it stays where it is.
            if (!IsInsideCanvas(modelCenter, canvasExt))
            {
                double xWidth = Math.Abs(canvasExt.MaxPoint.X - canvasExt.MinPoint.X);
                double yHeight = Math.Abs(canvasExt.MaxPoint.Y - canvasExt.MinPoint.Y);
                Point3d lBCorner = canvasExt.MinPoint;
                // A canvas from (0,0) to (400,300) gives a centre of (200,150,0) in view-plane
                // coordinates.
                Point3d canvasCenterInViewCoord = new Point3d(xWidth / 2.0 + lBCorner.X, yHeight / 2.0 + lBCorner.Y, 0.0);
                // Both centres go through the same plane-to-world matrix before they are
                // subtracted, so the displacement is a world-space vector built from two points in
                // one frame.
                canvasCenterInViewCoord = canvasCenterInViewCoord.TransformBy(Matrix3d.PlaneToWorld(fsm.Model.ViewPlane));
                modelCenter = modelCenter.TransformBy(Matrix3d.PlaneToWorld(fsm.Model.ViewPlane));
                Matrix3d displacementMatissix = Matrix3d.Displacement(canvasCenterInViewCoord - modelCenter);

                fsm.TransformModel(displacementMatissix, false);
                _log.Message(LogLevel.Info, "One Model Reloaction happened for DCM resizing failure case!");
            }

            return fsm.Model;
        }

        #region Experimental Models Move-To-Center Calculation Functions
        /// <summary>
        /// The bounds are inclusive, so a point exactly on an edge counts as inside, and Z is
        /// ignored.
        /// </summary>
        private bool IsInsideCanvas(Point3d point, Extents3d canvasExt)
        {
            if (point.Y > canvasExt.MaxPoint.Y ||
                        point.X > canvasExt.MaxPoint.X ||
                        point.X < canvasExt.MinPoint.X ||
                        point.Y < canvasExt.MinPoint.Y)
            {
                return false;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
