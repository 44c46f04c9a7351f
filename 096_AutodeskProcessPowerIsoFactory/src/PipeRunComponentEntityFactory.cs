/*
 * Turns pipe-run components into drawing entities. Pipes become one or more polylines split at
 * their gaps. Fittings become symbol block references, scaled to the fitting size, with an
 * optional actuator overlay block. Reference-dimension fittings are replaced by a resized block.
 * Init registers the two creators and five settings delegates in collections inherited from
 * DynamicEntityFactory. CreateFitting relies on Get3dBlkRefs, which uses GetScaleForBlock and
 * Get3dBlkRefForOverlay. The elbow-family settings delegates all end in ApplyElbowSettings, which
 * writes dynamic-block angles, distances and corner style inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using ACadDbx = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Controls;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    ///  This class provides methods to create (all) pipe-run component representations.
    /// </summary>
    public class PipeRunComponentEntityFactory : DynamicEntityFactory
    {
        // The following constant defines the threshold angle at which an operator
        // should be created in the representation of a square elbow even if no
        // operator is specified.
        private const double OperatorRepresentationThresholdAngle = 0.17453292519943295;

        // The following constant defines an angle attribute name for dimension blocks.
        private const string DIRECTION = "DIRECTION";

        /// <summary>
        /// Constructor
        /// </summary>
        public PipeRunComponentEntityFactory(Autodesk.ProcessPower.Iso.Core.Controller controller)
            : base(controller)
        {

        }


        #region IsoEntityFactory Members

        /// <summary>
        /// Registers this factory's builders after the base registrations, adding to the lists that
        /// base.Init leaves in place.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // CreatePipe returns null for anything that is not a Pipe. CreateFitting returns an
            // empty list when Get3dBlkRefs finds no symbol. So each creator yields nothing for
            // components it does not handle.
            EntityCreators.Add(new CreateEntitiesDelegate(CreatePipe));
            EntityCreators.Add(new CreateEntitiesDelegate(CreateFitting));

            // The three-port, four-port and bend delegates each forward to ApplyElbowSettings.
            // That method calls ApplyComponentSettings again for Elbow items inside its own
            // transaction.
            EntitySettings.Add(new ApplyEntitySettingsDelegate(ApplyFourPortFittingSettings));
            EntitySettings.Add(new ApplyEntitySettingsDelegate(ApplyThreePortFittingSettings));
            EntitySettings.Add(new ApplyEntitySettingsDelegate(ApplyElbowSettings));
            EntitySettings.Add(new ApplyEntitySettingsDelegate(ApplyBendComponentSettings));
            EntitySettings.Add(new ApplyEntitySettingsDelegate(ApplyComponentSettings));
        }

        /// <summary>
        /// Passes a null view normal, so the pipe's own normal vector defines the polyline plane,
        /// normal and elevation. ToList copies the result into a fresh list for the caller.
        /// </summary>
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.Pipe))]
        protected virtual IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> CreatePipe(Autodesk.ProcessPower.Iso.Data.Component component)
        {
            // Null here means the component is not a Pipe, or its X axis has zero length.
            var entities = CreatePipe(component, null);
            if (null == entities)
                return null;

            return entities.ToList();
        }

        // Create a representation for the pipe-run component. If a zero-length pipe component is
        // detected, it will be ignored.
        // The user can specify the view normal.
        protected IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> CreatePipe(Autodesk.ProcessPower.Iso.Data.Component component, Vector3d? viewNormal)
        {
            var pipe = component as Autodesk.ProcessPower.Iso.Data.Pipe;

            if (null == pipe)
                return null;

            // A zero-length pipe is logged at debug level and yields null rather than an empty
            // list.
            if (pipe.XAxis.IsZeroLength())
            {
                _log.MessageFormat(Autodesk.ProcessPower.Iso.Data.LogLevel.Debug, "Zero-length pipe detected in model: Position = '{0:F4}', {1} ", pipe.Start.Point, pipe);
                return null;
            }

            List<Autodesk.ProcessPower.Iso.Data.DrawingEntity> list = null;

            // Every point is projected into a plane through the world origin with normal
            // lineNormal. When the pipe's own normal is used, the elevation set below lifts the 2D
            // polyline back onto the pipe's 3D plane.
            var start = (Point3d)pipe.Start;
            var end = (Point3d)pipe.End;
            var length = pipe.Length;
            var lineDir = pipe.XAxis.GetNormal();
            var lineNormal = viewNormal ?? pipe.NormalVector.GetNormal();
            var plane = new Plane(Point3d.Origin, lineNormal);

            // Vertices are appended in list order, so the split points only move forward along the
            // pipe when the gaps are ordered by StartOffset.
            var gaps = pipe.Gaps; // :Note: List of gaps in pipe sorted by StartOffset


            list = new List<Autodesk.ProcessPower.Iso.Data.DrawingEntity>();

            // When a view normal is supplied, the polyline keeps its default normal and elevation,
            // and only the 2D projection onto the view plane is drawn.
            Polyline polyline = new Polyline();
            if (!viewNormal.HasValue)
            {
                polyline.Normal = lineNormal;
            }

            // Example: a pipe from 0 to 10 along X with one gap at offset 4 and length 2. The
            // first polyline runs from 0 to 4, and the second from the gap end (about 6) to 10.
            var pt2d = start.Convert2d(plane);

            // Add start point
            polyline.AddVertexAt(polyline.NumberOfVertices, pt2d, 0.0, 0.0, 0.0);

            foreach (var gap in gaps)
            {
                // A gap that runs past the pipe end is skipped entirely. For example, length 10
                // with a gap starting at 9 of length 2 adds no split.
                if (gap.StartOffset + gap.Length > length)
                {
                    continue;
                }
                // Add point at start of gap
                var pt3d_1 = start + (lineDir * gap.StartOffset);

                // Closes the current segment at the gap start and emits it. The elevation is the
                // signed distance of the point from the origin along the normal, which places the
                // 2D polyline at the correct height.
                pt2d = pt3d_1.Convert2d(plane);
                polyline.AddVertexAt(polyline.NumberOfVertices, pt2d, 0.0, 0.0, 0.0);
                if (!viewNormal.HasValue)
                {
                    polyline.Elevation = lineNormal.DotProduct(pt3d_1.GetAsVector());
                }

                list.Add(new Autodesk.ProcessPower.Iso.Data.ModelEntity(component, polyline));

                // Starts a new polyline for the part of the pipe after the gap. It receives the
                // same normal as the first one.
                polyline = new Polyline();
                if (!viewNormal.HasValue)
                {
                    polyline.Normal = lineNormal;
                }
                

                // Add point at end of gap
                var offset = Util.Get3dOffsetDistance(gap.Length, lineDir, Controller.Config.Settings.View.Direction);
                // The distance skipped comes from Util.Get3dOffsetDistance, which takes the
                // configured view direction. The gap end is therefore set by that helper rather
                // than by gap.Length alone.
                var pt3d_2 = pt3d_1 + (lineDir * offset);                
                
                pt2d = pt3d_2.Convert2d(plane);
                polyline.AddVertexAt(polyline.NumberOfVertices, pt2d, 0.0, 0.0, 0.0);

            }

            // Add end point
            pt2d = end.Convert2d(plane);
            // The trailing polyline always ends at the pipe end. Its start is either the pipe
            // start, when there is no usable gap, or the end of the last gap.
            polyline.AddVertexAt(polyline.NumberOfVertices, pt2d, 0.0, 0.0, 0.0);
            if (!viewNormal.HasValue)
            {
                polyline.Elevation = lineNormal.DotProduct(end.GetAsVector());
            }

            // A trailing segment of zero length is dropped. For example, when a gap ends exactly
            // at the pipe end, both vertices coincide.
            if (polyline.Length > 0.0)
            {
                list.Add(new Autodesk.ProcessPower.Iso.Data.ModelEntity(component, polyline));
            }

            // Only the temporary plane is disposed here. The polylines are handed to the
            // ModelEntity objects in the returned list.
            plane.Dispose();



            return list;
        }

        // Get a collection of representation symbol block references for the
        // supplied component. It is assumed that symbol blocks are not
        // defined in paper space.
        protected IEnumerable<BlockReference> Get3dBlkRefs(Autodesk.ProcessPower.Iso.Data.Component component)
        {
            // Uses the factory database when one is set. Otherwise it only looks up the symbol
            // without cloning it.
            var db = this.Database;
            SymbolService symbols = this.Controller.Symbol;
            var list = new List<BlockReference>();

            var fitting = component as Autodesk.ProcessPower.Iso.Data.Fitting;

            // Returns an empty list, not null, for non-fittings and for fittings without a symbol
            // name.
            if (null == fitting || string.IsNullOrEmpty(fitting.SymbolName))
            {
                return list;
            }

            // Connectors and end connections pass false for clonePurgeable, and every other
            // fitting passes true.
            var clonePurgeable = !(fitting is Autodesk.ProcessPower.Iso.Data.Connector) && !(fitting is Autodesk.ProcessPower.Iso.Data.EndConnection);

            var idBtr = (db != null) ? symbols.CloneBlock(fitting.SymbolName, db, clonePurgeable) : symbols.FindBlock(fitting.SymbolName, clonePurgeable);

            // An unresolved symbol block produces an empty list.
            if (idBtr.IsNull)
            {
                return list;
            }

            // The up vector is world Y carried into the view plane through PlaneToWorld of the
            // configured view direction. It is used to build the fitting's coordinate system.
            var upVector = Vector3d.YAxis.TransformBy(Matrix3d.PlaneToWorld(Controller.Config.Settings.View.Direction));
            var coordSys = Util.GetCoordinateSystem(fitting, upVector, _log);

            // The block's position is only used temporarily to compute the
            // dimensions of the block when it is scaled or stretched non-uniformly.
            // (see below).
            var blkRef = new BlockReference(coordSys.Origin, idBtr);

            // Compute the un-transformed extents of symbol
            var extents = symbols.GetBlockExtents(blkRef, fitting);

            // Maps the world axes onto the fitting's origin and axes. A matrix that is not
            // scaled-orthogonal is rejected below.
            var alignMatrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, coordSys.Origin, coordSys.Xaxis, coordSys.Yaxis, coordSys.Zaxis);

            // Set block transform for the symbol reference
            if (!alignMatrix.IsScaledOrtho())
            {
                // The rejected reference is disposed because it is never returned.
                _log.MessageFormat(Autodesk.ProcessPower.Iso.Data.LogLevel.Debug, "Invalid block transform: {0}", alignMatrix);
                blkRef.Dispose();
                return list;
            }

            blkRef.BlockTransform = alignMatrix;

            //
            // Get X-scale factor for BLOCK (always uniform)
            // Scale symbol to make size match the length of the fitting. 
            //

            double geometricScale = GetScaleForBlock(fitting, extents);

            // The same factor is used on all three axes, so the symbol keeps its proportions.
            blkRef.ScaleFactors = new Scale3d(geometricScale, geometricScale, geometricScale);

            list.Add(blkRef);

            #region Create actuator representation as overlay
            // The overlay block is added only when an actuator type is present and its block
            // resolves. It uses the main symbol's scale but its own transform.
            var hasActuatorType = !string.IsNullOrEmpty(Util.ActuatorType(fitting));
            if (hasActuatorType)
            {
                BlockReference newBlockReferenceForOverlay = Get3dBlkRefForOverlay(fitting, coordSys);
                if (null != newBlockReferenceForOverlay)
                {
                    newBlockReferenceForOverlay.ScaleFactors = new Scale3d(geometricScale, geometricScale, geometricScale);
                    list.Add(newBlockReferenceForOverlay);
                }

                
            }
            #endregion


            return list;
        }

        /// <summary>
        /// A nonzero fitting.Scale is returned unchanged. Otherwise the scale is derived from the
        /// fitting's size divided by the block's unscaled extents.
        /// </summary>
        private double GetScaleForBlock(Autodesk.ProcessPower.Iso.Data.Fitting fitting, Extents3d blockExtention)
        {
            // Scale the block y-scale or non-uniform-scale factors to make the
            // height (in any iso model orientation) equal a shared fitting length.
            // (Blocks may be ortho scaled).

            var fittingHeight = blockExtention.MaxPoint.Y - blockExtention.MinPoint.Y;
            var fittingWidth = blockExtention.MaxPoint.X - blockExtention.MinPoint.X;
            double geometricScale = fitting.Scale;

            if (geometricScale == 0.0)
            {
                // Example: fitting length 4 over a block width of 2 gives an hScale of 2. Fitting
                // height 3 over a block height of 1 gives a vScale of 3. A zero on either side of
                // a ratio makes that ratio 0.
                double hScale = Util.FuzzyZero(fitting.Length) || Util.FuzzyZero(fittingWidth) ? 0.0 : (fitting.Length / fittingWidth);
                double vScale = Util.FuzzyZero(fitting.Height) || Util.FuzzyZero(fittingHeight) ? 0.0 : (fitting.Height / fittingHeight);

                // A missing ratio is copied from the other. When both are zero they stay 0, and
                // the method returns 0.
                if (Util.FuzzyZero(hScale) && Util.FuzzyZero(vScale))
                    hScale = vScale = geometricScale;
                else if (Util.FuzzyZero(hScale))
                    hScale = vScale;
                else if (Util.FuzzyZero(vScale))
                    vScale = hScale;

                // Small-angle elbows use the larger scale factor
                if (fitting is Autodesk.ProcessPower.Iso.Data.Elbow && fitting.Attributes.AllKeys.Contains("ANGLE"))
                {
                    var val= 0.0;
                    // ANGLE is parsed with the current culture. For an elbow under 5 the larger
                    // ratio wins, so the example above gives 3 instead of 2.
                    if(double.TryParse(fitting.Attributes["ANGLE"], out val) && val <5)
                    {
                        geometricScale = Math.Max(hScale, vScale);
                    }
                }


                // In every other case the horizontal ratio is used, so the example above returns
                // 2.
                if (geometricScale == 0.0)
                    geometricScale = hScale;
            }

            return geometricScale;
        }

        /// <summary>
        /// Builds the actuator block reference at the fitting origin. It returns null when there is
        /// no actuator type or its block cannot be resolved.
        /// </summary>
        private BlockReference Get3dBlkRefForOverlay(Autodesk.ProcessPower.Iso.Data.Fitting fitting, CoordinateSystem3d coordSys)
        {
            var acuatorSymbolName = Util.ActuatorType(fitting);
            var hasSymbolName = !string.IsNullOrEmpty(acuatorSymbolName);

            if (!hasSymbolName)
            {
                return null;
            }

            var db = this.Database;
            SymbolService symbols = this.Controller.Symbol;
            BlockReference blkRef = null;
            // Calls CloneBlock and FindBlock without the purgeable flag, unlike the main symbol
            // lookup.
            var idBtr = (db != null) ?
                
                symbols.CloneBlock(acuatorSymbolName, db)
                : symbols.FindBlock(acuatorSymbolName);

            // With a resolved block but no spindle direction, the reference stays at
            // coordSys.Origin with its default orientation.
            if (!idBtr.IsNull)
            {
                // Create new block reference
                blkRef = new BlockReference(coordSys.Origin, idBtr);


                // next calculate orientation for side by side representation (if applicable)
                if (null != fitting.SpindleDirection)
                {
                    // The spindle direction may be replaced below, depending on the valve-operator
                    // dimension settings.
                    var spindleDirection = new Vector3d(fitting.SpindleDirection);

                    var primarySpindleDirection = FactoryUtils.GetPrimaryDirectionFromOrientation(spindleDirection);
                    var orientationTables = Controller.Config.Settings.DefaultTheme.Dimensions.ValveOperatorDimension;

                    // parse all dimension config settings to find out if we are using actual or fixed position.
                    if (orientationTables.DimensionType == Autodesk.ProcessPower.Iso.Data.ValveOperatorDimension.ObjectAware && orientationTables.Basic.Enabled)
                    {
                        // With the object-aware type enabled, Fixed snaps to the primary
                        // direction, and any other value keeps the model spindle direction. Other
                        // configurations compute a representation direction from the fitting and
                        // the database.
                        var direction = orientationTables.Basic.ValveOperatorDirection;
                        if (direction == Autodesk.ProcessPower.Iso.Data.ValveOperatorDirection.Fixed)
                        {
                            // if "Fixed", value the operator is fixed at upPointing
                            spindleDirection = primarySpindleDirection;
                        }
                    }
                    else
                    {
                        // if "ACtual", we need get the all spindle direction by "CalculateSpindleRepDirection"
                        // the actual case
                        spindleDirection = FactoryUtils.CalculateSpindleRepDirection(fitting, spindleDirection, primarySpindleDirection, Controller.Config, this.Database);                                                 
                    }

                    // next perform final matrix calculations to be applied to block reference
                    var tmpXAxis = Vector3d.XAxis;
                    Vector3d yAxis;

                    // A spindle parallel to the fitting X axis would make the cross product zero,
                    // so an arbitrary perpendicular is used instead.
                    if (Util.IsApproxParallelTo(spindleDirection, coordSys.Xaxis))
                    {
                        tmpXAxis = spindleDirection.GetPerpendicularVector();
                    }
                    else
                    {
                        var crossProduct = coordSys.Xaxis;
                        crossProduct = crossProduct.CrossProduct(spindleDirection);

                        tmpXAxis = crossProduct.GetNormal();
                    }

                    // The resulting mapping sends block X to the spindle cross tmpXAxis, block Y
                    // along the spindle, and block Z to tmpXAxis. The actuator therefore points
                    // along the spindle.
                    yAxis = spindleDirection.CrossProduct(tmpXAxis);
                    var xAxis = yAxis;
                    var align = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                    Vector3d.XAxis,
                    Vector3d.YAxis,
                    Vector3d.ZAxis,
                    coordSys.Origin,
                    xAxis,
                    spindleDirection,
                    tmpXAxis);

                    // Multi-port valve subcomponents can override the alignment with an attribute
                    // holding four '|'-separated points: origin, X, Y and Z. Any other count keeps
                    // the alignment computed above.
                    if (fitting is Autodesk.ProcessPower.Iso.Data.MultiPortValveSubComponent)
                    {
                        if (!string.IsNullOrEmpty(fitting.Attributes["MPVACTUATORCOORD"]))
                        {
                            var MPVACTUATORCOORD = fitting.Attributes["MPVACTUATORCOORD"];
                            var pts = MPVACTUATORCOORD.Split('|');
                            if (pts.Count() == 4)
                            {
                                var originPt = ParsePoint(pts[0]);
                                var x_xis = ParsePoint(pts[1]).GetAsVector();
                                var y_xis = ParsePoint(pts[2]).GetAsVector();
                                var z_xis = ParsePoint(pts[3]).GetAsVector();
                                align = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                                Vector3d.XAxis,
                                Vector3d.YAxis,
                                Vector3d.ZAxis,
                                originPt,
                                x_xis,
                                y_xis,
                                z_xis);
                            }
                        }
                        else
                        {
                            // Without the attribute, the same axes are used but the origin moves
                            // to the fitting start point.
                            align = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                                Vector3d.XAxis,
                                Vector3d.YAxis,
                                Vector3d.ZAxis,
                                fitting.Start.Point,
                                xAxis,
                                spindleDirection,
                                tmpXAxis);
                        }
                    }else if(fitting is Autodesk.ProcessPower.Iso.Data.AngleValveBody)
                    {
                        // Angle valve bodies are also anchored at the fitting start point instead
                        // of the coordinate-system origin.
                        align = Matrix3d.AlignCoordinateSystem(Point3d.Origin,
                               Vector3d.XAxis,
                               Vector3d.YAxis,
                               Vector3d.ZAxis,
                               fitting.Start.Point,
                               xAxis,
                               spindleDirection,
                               tmpXAxis);
                    }


                    // This replaces the transform that was set from coordSys.Origin at
                    // construction.
                    blkRef.BlockTransform = align;
                }

            }

            return blkRef;
        }

        /// <summary>
        /// Expects a "(x,y,z)" form. The first character of the first token and the last character
        /// of the third are removed, so "(1,2,3)" gives the point 1,2,3.
        /// </summary>
        private Point3d ParsePoint(string strPt)
        {
            // Empty input, or any count of comma tokens other than three, yields the origin point.
            if (string.IsNullOrEmpty(strPt))
            {
                return new Point3d();
            }
            var tokens = strPt.Split(',');
            if (tokens.Count() == 3)
            {
                var x = Convert.ToDouble(tokens[0].Substring(1));
                var y = Convert.ToDouble(tokens[1]);
                var z = Convert.ToDouble(tokens[2].Substring(0, tokens[2].Length - 1));

                return new Point3d(x, y, z);
            }

            return new Point3d();
        }

        // Create a representation for the fitting-type pipe-run component
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.Fitting))]
        protected virtual IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> CreateFitting(Autodesk.ProcessPower.Iso.Data.Component component)
        {

            var entities = new List<Autodesk.ProcessPower.Iso.Data.DrawingEntity>();

            // Get3dBlkRefs holds the fitting checks. Non-fittings and unresolved symbols reach
            // here as an empty list and produce no entities.
            var drawings = Get3dBlkRefs(component);

            if (null == drawings)
            {
                return entities;
            }
            ReferenceDimensionInfo refDimInfo = new ReferenceDimensionInfo();
            refDimInfo.bNeedFlatten = false; //attempt to set the block resize and required transform (AlignCoordinateSystem in the Get3dBlkRefs) after flattening. Set true if there is an intended transform (may be 2d) in the block reference to flatten the block and set dimension properties when resizing.
            refDimInfo.Factory = this;

            // For reference-dimension components, each block is emitted only as its replacement. A
            // block is dropped when SetReferenceDimensionInfo fails or no valid replacement block
            // id results.
            if (component is Autodesk.ProcessPower.Iso.Data.ReferenceDimensionComponent)
            {
                foreach (var blkRef in drawings)
                {
                    if (FactoryUtils.SetReferenceDimensionInfo(component, refDimInfo))
                    {
                        FlattenUtil fModelUtil = new FlattenUtil(_log);
                        fModelUtil.Config = Controller.Config.Settings;
                        var tmpDb = this.Database;
                        // The working database is borrowed only for the GetAlignedInfo call and
                        // restored right after, so the factory's own Database setting is unchanged
                        // afterwards.
                        if (null == this.Database) this.Database = ACadDbx.HostApplicationServices.WorkingDatabase;
                        fModelUtil.GetAlignedInfo(blkRef, fModelUtil.ViewDirection, refDimInfo.AttributeMap, this.Database, refDimInfo);

                        this.Database = tmpDb;
                        


                        if (null != refDimInfo && null != refDimInfo.SymInfo)
                        {
                            var replacementBlkId = refDimInfo.SymInfo.BlockId;
                            if (!replacementBlkId.IsNull && replacementBlkId.IsValid)
                            {
                                // The replacement keeps only the original position and scale,
                                // multiplied by the scale-up factor. Its rotation comes from
                                // refDimInfo instead of the original alignment matrix.
                                var newBlkRef = new BlockReference(blkRef.Position, replacementBlkId);

                                //apply rotation if any
                                newBlkRef.Rotation = refDimInfo.GetRotatedAngleForResize(fModelUtil.ViewDirection);

                                //scaleup, if any
                                double sclFactor = refDimInfo.GetScaleUpFactor(fModelUtil.ViewDirection);
                                newBlkRef.ScaleFactors = blkRef.ScaleFactors.MultiplyBy(sclFactor);

                                entities.Add(new Autodesk.ProcessPower.Iso.Data.ModelEntity(component, newBlkRef));
                            }
                        }
                        // The helper is terminated after each processed block, so a new one is
                        // created for every block.
                        fModelUtil.Terminate();
                    }
                }
            }
            else
            {
                // Ordinary fittings pass each block reference through unchanged.
                foreach (var blkRef in drawings)
                {
                    entities.Add(new Autodesk.ProcessPower.Iso.Data.ModelEntity(component, blkRef));
                }
            }
            
            return entities;
        }


        #region Entity Settings

        // Apply fitting/pipe specific settings to 3-port fittings
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.ThreePortFitting))]
        private void ApplyThreePortFittingSettings(Autodesk.ProcessPower.Iso.Data.Component component, IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> entities)
        {
            // This and the two delegates below only have an effect for components that are also
            // Elbow instances, because ApplyElbowSettings returns early otherwise.
            ApplyElbowSettings(component, entities);
        }

        // Apply fitting/pipe specific settings to 4-port fittings
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.FourPortFitting))]
        private void ApplyFourPortFittingSettings(Autodesk.ProcessPower.Iso.Data.Component component, IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> entities)
        {
            ApplyElbowSettings(component, entities);
        }

        // Apply fitting/pipe specific settings to bend components
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.BendComponent))]
        private void ApplyBendComponentSettings(Autodesk.ProcessPower.Iso.Data.Component component, IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> entities)
        {
            ApplyElbowSettings(component, entities);
        }

        // Apply fitting/pipe specific settings to elbow components
        [Autodesk.ProcessPower.Iso.Core.ComponentType(typeof(Autodesk.ProcessPower.Iso.Data.Elbow))]
        private void ApplyElbowSettings(Autodesk.ProcessPower.Iso.Data.Component component, IEnumerable<Autodesk.ProcessPower.Iso.Data.DrawingEntity> entities)
        {
            // The output database is verified before the arguments are checked.
            VerifyOutputDatabase();

            if (null == component || null == entities)
                throw new ArgumentNullException();

            var item = component as Autodesk.ProcessPower.Iso.Data.Elbow;

            // Non-elbow components return without opening a transaction.
            if (null == item)
                return;

            var db = this.Database;
            // The component settings and all dynamic-property writes share this transaction. The
            // commit at the end keeps them together.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                ApplyComponentSettings(item, entities);

                // Each entity is opened by ObjectId. Anything that is not a dynamic block
                // reference is skipped.
                foreach (var entId in entities.Select(e => e.ObjectId))
                {
                    var blkRef = tr.GetObject(entId, ACadDbx.OpenMode.ForRead) as BlockReference;
                    if (null == blkRef || !blkRef.IsDynamicBlock)
                        continue;

                    // Write access is needed before the property values can be assigned.
                    blkRef.UpgradeOpen();

                    //
                    // Sets necessary angles of a elbow, given the appropriate input
                    // values in to the dynamic block definition and the information
                    // in the supplied elbow.
                    //
                    var properties = new Dictionary<DynamicBlockReferenceProperty, double>();
                    // Angle values are gathered into the dictionary and assigned after the loop.
                    // Distances and the corner status are written as they are found.
                    using (var propCol = blkRef.DynamicBlockReferencePropertyCollection)
                    {
                        foreach (var prop in propCol)
                        {
                            if (prop.ReadOnly)
                                continue;

                            // The two angles are derived from the elbow axes as AutoCAD returns
                            // them. Example: with Y perpendicular to X, the angle from Y to −X is
                            // π/2, so Angle1 is π − π/2 = π/2.
                            if (ACadDbx.DynamicBlockReferencePropertyUnitsType.Angular == prop.UnitsType)
                            {
                                // Apparently it is the convention of dynamic insert block arcs
                                // to be counterclockwise-positive, while ISO elbows are
                                // clockwise-positive, so reverse angle.
                                if (String.Compare(prop.PropertyName, "Angle1", true) == 0)
                                    properties.Add(prop, Math.PI - item.YAxis.GetAngleTo(-item.XAxis));

                                // Angle2 is a full turn minus the angle from X to the
                                // centre-to-end vector. A quarter-turn end therefore gives 3π/2.
                                if (String.Compare(prop.PropertyName, "Angle2", true) == 0)
                                    properties.Add(prop, 2.0 * Math.PI - item.XAxis.GetAngleTo(item.CenterPoint.GetVectorTo(item.End)));

                                continue;
                            }

                            if (ACadDbx.DynamicBlockReferencePropertyUnitsType.Distance == prop.UnitsType)
                            {
                                // Three-port elbows get each centreline length measured from the
                                // centre point. Distance names that do not match are left
                                // unchanged.
                                if (item is Autodesk.ProcessPower.Iso.Data.ThreePortFitting)
                                {
                                    // Distances must be set for ThreePortElbows, which have three centerlines
                                    if (String.Compare(prop.PropertyName, "Distance1", true) == 0)
                                        prop.Value = item.Start.Point.DistanceTo(item.CenterPoint);
                                    else if (String.Compare(prop.PropertyName, "Distance2", true) == 0)
                                        prop.Value = item.CenterPoint.DistanceTo(item.End);
                                    else if (String.Compare(prop.PropertyName, "Distance3", true) == 0)
                                    {
                                        var fitting = item as Autodesk.ProcessPower.Iso.Data.ThreePortFitting;
                                        prop.Value = fitting.Branch1.Point.DistanceTo(item.CenterPoint);
                                    }
                                }
                                else
                                {
                                    // Square-cornered elbows get a distance slightly shorter than
                                    // the Y axis length. Round ones keep the block value.
                                    if (Autodesk.ProcessPower.Iso.Data.BendElbowRepresentation.Square == item.CornerType)
                                    {
                                        prop.Value = item.YAxis.Length - 0.0001;
                                    }
                                       
                                }
                                continue;
                            }

                            if (String.Compare(prop.PropertyName, "RoundSquareStatus", true) == 0)
                            {
                                // Only square corners change the display. Round elbows keep the
                                // block's existing status.
                                if (Autodesk.ProcessPower.Iso.Data.BendElbowRepresentation.Square == item.CornerType)
                                {
                                    // change the block display of bend from round to square
                                    prop.Value = "Square";
                                }
                                continue;
                            }
                        }

                        // Applies the collected angle values once property enumeration has
                        // finished.
                        foreach (var prop in properties)
                            prop.Key.Value = prop.Value;
                    }
                }
                // Without the commit, the settings and property changes made in this transaction
                // are discarded.
                tr.Commit();
            }
        }
        #endregion

        #endregion
    }
}
