/*
 * Turns Dimension and AngDimension components into flat AutoCAD entities in the view plane.
 * AsEntities resolves the dimension style and projects the points through FlattenUtil.GetXY3D. It
 * then builds a RotatedDimension whose oblique angle and cloned text style follow the projected
 * extension lines, and projects each gasket hatch mark block. CreateAngDimension reshapes the
 * angular dimensions built by the base class, and SetTextPosition projects any overridden text
 * position. Both entry methods reset _flatten.Config from the controller settings before
 * projecting, so projections follow the current view.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;
using Asc = Autodesk.ProcessPower.Iso.Core.Service.SymbolService;
using Data = Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// this is a dimension factory converts a dim to
    /// a flat 2d AutoCAD entities for a view direction
    /// </summary>
    public class DimensionEntity2dFactory : DimensionEntityFactory
    {
        #region Private member fields

        /// <summary>
        /// Projection helper kept for the factory's lifetime. It supplies GetXY3D, ViewTransform,
        /// text style cloning and projected block creation.
        /// </summary>
        FlattenUtil _flatten;
        #endregion

        /// <summary>
        /// Creates the factory for the given controller
        /// </summary>
        public DimensionEntity2dFactory(Controller controller)
            : base(controller)
        {
            _flatten = new FlattenUtil(_log);
        }

        [ComponentType(typeof(Data.Dimension))]
        public override IEnumerable<DrawingEntity> AsEntities(Data.Component component)
        {
            var dimension = component as Data.Dimension;
            // A component that is not a Data.Dimension yields null rather than an empty list.
            if (dimension == null)
                return null;

            _flatten.Config = Controller.Config.Settings;
            Asc symrefSvc = Controller.Symbol;
            Database db = Database;
            List<DrawingEntity> dim_entities = new List<DrawingEntity>();
            // When an output database is set, the style is cloned into it; otherwise it is only
            // looked up. The id can be null if the style is not found.
            ObjectId dimStyleId = null != db ?
                symrefSvc.CloneDimStyle(dimension.StyleName, db) :
                symrefSvc.FindDimStyle(dimension.StyleName);

            // If the style is missing and its name is not the standard name, this branch
            // overwrites the component's StyleName with the standard name and retries. The id can
            // still be null after the retry.
            if (dimStyleId.IsNull && 
                !SymbolUtilityServices.IsTextStyleStandardName(dimension.StyleName))
            {
                dimension.StyleName = SymbolUtilityServices.TextStyleStandardName;
                dimStyleId = null != db ?
                    symrefSvc.CloneDimStyle(dimension.StyleName, db) :
                    symrefSvc.FindDimStyle(dimension.StyleName);
            }

            Point3d ptDimOnDim = dimension.PointOnDimension;
            Vector3d viewDir = Controller.Config.Settings.View.Direction;
            double obliqueAngle = 0.0;
            Point3d ptStart = _flatten.GetXY3D(dimension.Start.Point);
            Point3d ptEnd = _flatten.GetXY3D(dimension.End.Point);
            LineSegment3d[] els = dimension.ExtensionLines;
            LineSegment3d dimLine = dimension.DimensionLine;
            // The first extension line, once projected, gives the extension direction. If that
            // line projects to a single point, the zero vector triggers the use of the second
            // extension line.
            Point3d startExtLine = _flatten.GetXY3D(els[0].StartPoint);
            Point3d endExtLine = _flatten.GetXY3D(els[0].EndPoint);
            Vector3d dimDir = (endExtLine - startExtLine).GetNormal();
            if (dimDir == new Vector3d(0.0, 0.0, 0.0)) // degenerated?
            {
                startExtLine = _flatten.GetXY3D(els[1].StartPoint);
                endExtLine = _flatten.GetXY3D(els[1].EndPoint);
                dimDir = (endExtLine - startExtLine).GetNormal();
            }

            Vector3d lineDir =
                _flatten.GetXY3D(dimLine.EndPoint) - _flatten.GetXY3D(dimLine.StartPoint);
            // An oblique angle is set only when the projected dimension line is neither parallel
            // nor perpendicular to the extension lines. The angle is measured about Z from the
            // dimension line to the extension lines.
            if (!lineDir.IsParallelTo(dimDir) &&
                !lineDir.IsPerpendicularTo(dimDir))
            {
                obliqueAngle = lineDir.GetAngleTo(dimDir,
                    Vector3d.ZAxis);
            }

            // The segments are disposed here, once their projected directions have been taken.
            foreach (var el in els)
                el.Dispose();
            dimLine.Dispose();

            double ob = obliqueAngle;
            // Converts the oblique angle into the text slant. For example, an oblique of π/3 gives
            // π/2 − π/3 = π/6. An oblique of 4π/3 gives 3π/2 − 4π/3 = π/6.
            if (obliqueAngle < Math.PI)
            {
                ob = Math.PI / 2.0 - obliqueAngle;
            }
            else
            {
                ob = (Math.PI / 2.0) * 3.0 - obliqueAngle;
            }
            // Clones a text style slanted by ob, so the dimension text leans along the projected
            // extension lines.
            ObjectId txtStyleId = _flatten.CloneTextStyleByOblique(dimStyleId, ob);
            // Rotation is the angle about Z from the X axis to the projected dimension line. For
            // example, a lineDir of (0,1,0) gives π/2.
            double dimRotation = Vector3d.XAxis.GetAngleTo(
                lineDir,
                Vector3d.ZAxis);
            RotatedDimension rDim = new RotatedDimension(
                dimRotation, ptStart,
                ptEnd, _flatten.GetXY3D(ptDimOnDim),
                null, dimStyleId);
            rDim.Oblique = obliqueAngle;
            rDim.TextStyleId = txtStyleId;

            // extension lines
            rDim.Dimse1 = dimension.ExtensionLinesSupressStatus[0];
            rDim.Dimse2 = dimension.ExtensionLinesSupressStatus[1];
            // Extension-line extend and offset values are overridden only for reference dimensions
            // that carry the override flag.
            if (dimension.OverrideReferenceDimensionExtStyle &&
                dimension.IsReferenceDimension)
            {
                rDim.Dimexe = dimension.ReferenceDimensionExe;
                rDim.Dimexo = dimension.ReferenceDimensionExo;
            }

            // dimension line
            rDim.Dimsd1 = dimension.SupressDimensionLine;
            rDim.Dimsd2 = dimension.SupressDimensionLine;

            dim_entities.Add(
                new ModelEntity(component, rDim));

            // Gasket Hach Marks
            foreach (var p in dimension.GasketHacheMarkPositions)
            {
                Point3d ptGasketHach = p;
                // Builds the mark's block reference through the base class. A null result skips
                // this position.
                BlockReference brGasetHachMark = InsertGasketHacheMark(ptGasketHach, dimension);
                if (brGasetHachMark == null)
                    continue;

                // Project gasket hach marks to view direction
                CoordinateSystem3d cs = brGasetHachMark.BlockTransform.CoordinateSystem3d;
                Point3d oldPos = brGasetHachMark.Position;
                // only flat if the hach mark is aligned with client's view direction
                // by using Util.IsApproxParallelTo, we wanted it to be more forgiving to normalized work coordinates.
                if (Util.IsApproxParallelTo(cs.Zaxis, viewDir))
                {
                    // First try: transform the mark into the view plane and put its position at
                    // the projected point.
                    brGasetHachMark.TransformBy(_flatten.ViewTransform);
                    brGasetHachMark.Position = _flatten.GetXY3D(oldPos);
                    // The flattened mark is accepted only when its extents lie at Z = 0 within
                    // tolerance.
                    if (Util.FuzzyZero(brGasetHachMark.GeometricExtents.MaxPoint.Z) &&
                        Util.FuzzyZero(brGasetHachMark.GeometricExtents.MinPoint.Z))
                    {
                        dim_entities.Add(
                            new ModelEntity(component, brGasetHachMark));
                        continue;
                    }
                    else
                    {
                        //if projection failed, set postion and flag to its original values.
                        // Undo the view transform and restore the position so the fallback below
                        // starts from the unflattened mark.
                        brGasetHachMark.TransformBy(_flatten.ViewTransform.Inverse());
                        brGasetHachMark.Position = oldPos;
                    }
                }

                // Fallback path for marks that were not flattened. GetAlignedInfo either supplies
                // an existing block with a rotation, or a projected block definition is created in
                // db. Any exception is logged and the mark is dropped.
                ObjectId secGasketId = ObjectId.Null;
                bool isAligned = false;
                SymbolInfo secInfo = null;
                try
                {
                    secInfo = _flatten.GetAlignedInfo(brGasetHachMark, viewDir, Database);
                    if (secInfo.IsAligned)
                    {
                        isAligned = true;
                        secGasketId = secInfo.BlockId;
                    }
                    else
                    {
                        secGasketId = _flatten.CreateProjectedBlockDef(brGasetHachMark, false, string.Empty, db);
                    }
                }
                catch (Exception ex)
                {
                    _log.Message(LogLevel.Warn, ex.Message);
                    _log.Message(LogLevel.Error,
                        string.Format(Resources.FailedToFlattenEntitiesForComponent,
                        component, component.Start, component.End));
                    secGasketId = ObjectId.Null;
                }

                // With no block id, the original reference is disposed and nothing is added for
                // this position.
                if (secGasketId.IsNull)
                {
                    brGasetHachMark.Dispose();
                    continue;
                }
                else
                {
                    // The replacement reference sits at the projected insertion point. Scale is
                    // copied only in the aligned case, before the original reference is disposed.
                    BlockReference brProjectedGasketHachMark = new BlockReference(
                    _flatten.GetXY3D(ptGasketHach), secGasketId);
                    if (isAligned)
                    {
                        brProjectedGasketHachMark.ScaleFactors =
                            brGasetHachMark.ScaleFactors;
                    }

                    // Rotation comes from the aligned symbol info. Projected block definitions
                    // keep rotation 0.
                    if (null != secInfo && secInfo.IsAligned)
                    {
                        brProjectedGasketHachMark.Rotation = secInfo.RotateAngle;
                    }
                    
                    brGasetHachMark.Dispose();
                    dim_entities.Add(
                        new ModelEntity(component, brProjectedGasketHachMark));
                }
            }

            return dim_entities;
        }

        [ComponentType(typeof(Data.AngDimension))]
        public override IEnumerable<DrawingEntity> CreateAngDimension(Data.Component component)
        {
            // A null component yields null. Other component types go to the base class unchanged.
            if (component == null)
                return null;

            _flatten.Config = Controller.Config.Settings;
            // The base class builds the angular dimension entities. Only Point3AngularDimension
            // entries are reshaped, and any other entries are passed through as they are.
            var anggDimEntities = base.CreateAngDimension(component);
            var ents = new List<DrawingEntity>();
            foreach (DrawingEntity anggDimEnt in anggDimEntities)
            {
                if (anggDimEnt.Entity is Point3AngularDimension dbDim)
                {
                    dbDim.CenterPoint = _flatten.GetXY3D(dbDim.CenterPoint);
                    dbDim.ArcPoint = _flatten.GetXY3D(dbDim.ArcPoint);
                    Point3d pt1 = _flatten.GetXY3D(dbDim.XLine1Point);
                    Point3d pt2 = _flatten.GetXY3D(dbDim.XLine2Point);
                    Vector3d vec1 = dbDim.CenterPoint.GetVectorTo(pt1);
                    Vector3d vec2 = dbDim.CenterPoint.GetVectorTo(pt2);
                    // Both legs are set to their mean length while keeping their directions. For
                    // example, legs of 3 and 5 both become 4.
                    double meanLegLength = (vec1.Length + vec2.Length) / 2.0;
                    vec1 = vec1.GetNormal().MultiplyBy(meanLegLength);
                    vec2 = vec2.GetNormal().MultiplyBy(meanLegLength);
                    dbDim.XLine1Point = dbDim.CenterPoint.Add(vec1);
                    dbDim.XLine2Point = dbDim.CenterPoint.Add(vec2);
                    dbDim.Elevation = 0.0;
                    // The extension-line extend value is set to the arc point's distance from the
                    // center.
                    dbDim.Dimexe = dbDim.ArcPoint.DistanceTo(dbDim.CenterPoint);
                    // The normal is forced to +Z, then flipped to −Z when the view direction
                    // points against +Z (negative dot product).
                    dbDim.Normal = Vector3d.ZAxis;
                    if (dbDim.Normal.DotProduct(
                            Controller.Config.Settings.View.Direction) < 0.0)
                        dbDim.Normal = dbDim.Normal.Negate();
                }
                ents.Add(anggDimEnt);
            }

            return ents;
        }
        
        /// <summary>
        /// Adjust text position of dimension and angledimension
        /// </summary>
        /// <param name="comp">Engineering dimension component</param>
        /// <param name="dbDim">AutoCAD dimension entity</param>
        public override void SetTextPosition(Data.Component comp, Autodesk.AutoCAD.DatabaseServices.Dimension dbDim)
        {
            // Throws ArgumentNullException when either argument is null.
            if (comp == null || dbDim == null)
                throw new ArgumentNullException();

            if (comp is Data.Dimension)
            {
                var dim = (Data.Dimension)comp; 
                // The text position changes only when the component overrides it; otherwise the
                // dimension keeps the position AutoCAD computed.
                if (dim.TextPositionOverride)
                {
                    dbDim.TextPosition = _flatten.GetXY3D(dim.TextPosition);
                }
            }
            else if (comp is Data.AngDimension)
            {
                var angDim = (Data.AngDimension)comp;
                if (angDim.TextPositionOverride)
                {
                    dbDim.TextPosition = _flatten.GetXY3D(angDim.TextPosition);
                }
            }
        }
    }
}
