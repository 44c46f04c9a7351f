/*
 * Builds linear dimension components for a piping isometric branch and attaches them to the model.
 * CreateDimension calls CreateDimensionIsoComponent, which clamps a pair of anchors to the
 * dimensioned components, measures along the branch axis, formats the length, and relates the new
 * dimension to the components it spans. Newly created dimensions are stored per dimension type and
 * pushed out by the base offset. AdjustDimensionExtensionLine re-offsets an existing dimension by
 * its stacking order and then calls AdjustExtLineOffset, which nudges the extension-line endpoints
 * while the working database is temporarily switched to _db.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Properties;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Dimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class DimensionGenerator : IsoModelFilter
    {
        /// <summary>
        /// Returns true only when a new dimension was built and related to the model. Returns false
        /// when an equal dimension already exists or any validation fails, and some later failures
        /// still leave both out parameters populated.
        /// </summary>
        private bool CreateDimensionIsoComponent(IsoComponent branch, HashSet<PipeRunComponent> Comps, IsoDimensionConfig dimConfig, AnchorPointData StartAnchor, AnchorPointData EndAnchor, string dimStyleName, IsoDimensionType dimType, out IsoComponent dimension, out List<IsoComponent> dimComps)
        {
            dimension = null;
            dimComps = null;
            if (null == _IsoModel || null == branch)
            {
                return false;
            }
            // Representation holds the drawn layout and Model holds the real geometry. Lengths are
            // measured on the geometry branch, while drawn points come from the representation.
            Branch branchRep = branch.Representation as Branch;
            Branch branchGeo = branch.Model as Branch;
            AnchorPointData firstAnchorPoint = StartAnchor;
            AnchorPointData secondAnchorPoint = EndAnchor;
            // Copies the caller's set so that adding referenced components for the anchors does
            // not change it.
            var comps = new HashSet<PipeRunComponent>(Comps);

            //Add referenced dim components for start & end anchor
            CheckRefDimComps(ref comps, firstAnchorPoint);
            CheckRefDimComps(ref comps, secondAnchorPoint);

            //Before adjustment; only swapped before adjustment. DO NOT move after adjustment
            if (StartAnchor.Index > EndAnchor.Index || (StartAnchor.Index == EndAnchor.Index &&
                StartAnchor.EndPointType == EndPointType.MidPoint))
            {
                // Ordering anchors by index lets the inward walks below move first forward and
                // second backward. The adjustment must see the swapped anchors.
                firstAnchorPoint = EndAnchor;
                secondAnchorPoint = StartAnchor;
            }
            //Move it a little bit after selecting the piperun comps. But need to check for EndConnection before this.
            firstAnchorPoint.AdjustStart(branchGeo);
            secondAnchorPoint.AdjustEnd(branchGeo);

            // Steps an anchor past any component that is excluded for this dimension type or not
            // in the dimensioned set, and past bolts even when they are in the set. Stops at the
            // first included non-bolt component, or when the index leaves the branch.
            Func<AnchorPointData, bool> ShouldMove = delegate(AnchorPointData anchor)
            {
                if (anchor.Index >= branchRep.Count || anchor.Index < 0)
                    return false;
                if (!IsExcluded(dimType, branchRep[anchor.Index]))
                {
                    if (comps.Contains(branchRep[anchor.Index]) ||
                        CheckTapWeldTheme(branchRep[anchor.Index], comps, ModelType.Representation))
                        return branchRep[anchor.Index] is Bolt;
                }
                return true;
            };

            // With continuation enabled, both anchors always walk inward. Otherwise an anchor
            // sitting on an EndConnection of a bypass or weld branch stays where it is.
            if (_IsoModel.Controller.Config.Settings.DefaultTheme.Dimensions.DimensionToContinuation)
            {
                while (ShouldMove(firstAnchorPoint))
                    ++firstAnchorPoint.Index;
                while (ShouldMove(secondAnchorPoint))
                    --secondAnchorPoint.Index;
            }
            else
            {
                var firstPipeRunComponent = firstAnchorPoint.Index >= 0 && firstAnchorPoint.Index < branchRep.Count ? branchRep[firstAnchorPoint.Index] : null;
                var lastPipeRunComponent = secondAnchorPoint.Index >= 0 && secondAnchorPoint.Index < branchRep.Count ? branchRep[secondAnchorPoint.Index] : null;
                var IsInByPassOrWeldBranch = false;
                // A component counts as a bypass or weld branch if its Type is Tee or Cross,
                // ignoring case. It also counts if its SymbolName ends with "Weld" and some model
                // component lists this component's End among its dynamic connection points.
                Func<PipeRunComponent, bool> BypassOrWeldBranch = c => string.Compare(c.Attributes["Type"], "Tee", true) == 0 || string.Compare(c.Attributes["Type"], "Cross", true) == 0
                    || !string.IsNullOrEmpty(c.Attributes["SymbolName"]) && c.Attributes["SymbolName"].EndsWith("Weld") && _IsoModel.Components.Where(p => p.Representation.DynamicConnectionPoints.Contains(c.End)).Count() > 0;
                if (firstPipeRunComponent != null && string.Compare(firstPipeRunComponent.ClassName, "EndConnection", true) == 0)
                {
                    if (BypassOrWeldBranch(firstPipeRunComponent))
                    {
                        IsInByPassOrWeldBranch = true;
                    }
                }
                var BypassOrWeldBranchInSecondPoint = false;
                if (lastPipeRunComponent != null && string.Compare(lastPipeRunComponent.ClassName, "EndConnection", true) == 0)
                {
                    if (BypassOrWeldBranch(lastPipeRunComponent))
                    {
                        BypassOrWeldBranchInSecondPoint = true;
                    }
                }
                if (!IsInByPassOrWeldBranch)
                {
                    while (ShouldMove(firstAnchorPoint))
                        ++firstAnchorPoint.Index;
                }
                if (!BypassOrWeldBranchInSecondPoint)
                {
                    while (ShouldMove(secondAnchorPoint))
                        --secondAnchorPoint.Index;
                }
            }
          
            // The anchors may have walked off the branch or crossed each other. Any such pair, or
            // one where first does not compare before second, yields no dimension.
            int index1 = firstAnchorPoint.Index;
            int index2 = secondAnchorPoint.Index;
            if (index1 < 0 || index1 >= branchGeo.Count || 
               index2 < 0 || index2 >= branchGeo.Count ||
               AnchorPointData.Compare(firstAnchorPoint, secondAnchorPoint) >= 0)
            {
                return false;
            }
            // Representation components between the anchors, inclusive, ignoring tap welds,
            // messages and end connections. For indices 2 and 5 this takes four components before
            // filtering.
            var testComps = branchRep.OrderedComponents.GetRange(index1, index2 - index1 + 1).Where(a => !Util.IsTapWeld(a, _IsoModel, ModelType.Representation) && !Util.IsMessage(a) && !(a is EndConnection)).ToList();
            // No dimension is made when the span is one olet and that olet is also the only
            // non-tap-weld component of the set on this branch.
            if (testComps.Count == 1 && Util.IsOlet((testComps.FirstOrDefault())))
            {
                PipeRunComponent firstComp = testComps.FirstOrDefault();
                var intersectComps = comps.Intersect(branchRep.OrderedComponents).Where(a => !Util.IsTapWeld(a, _IsoModel, ModelType.Representation));
                if (intersectComps.Count() == 1 && intersectComps.FirstOrDefault() == firstComp)
                {
                    return false;
                }
            }

            if (testComps.OfType<MultiPortValveSubComponent>().Any(mpvSubComp => mpvSubComp.IsSpindle))
                return false;

            // True when neither anchor component is a tap weld. Under a "string" dimension type, a
            // span made only of pulled pipe is then skipped.
            bool enableTwoTapWeld = !Util.IsTapWeld(branchRep[index2], _IsoModel, ModelType.Representation) && !Util.IsTapWeld(branchRep[index1], _IsoModel, ModelType.Representation);
            // for pup, always enable two tap weld
            if ((testComps.All(c => Util.IsPulledPipe(c)) && string.Compare(dimType.Name, "string", true) == 0) && enableTwoTapWeld)
                return false;

            // Measurement endpoints on the true geometry, used for length and equality checks.
            Point3d dimStartPtGeo = GetPointOnBranch(branchGeo, firstAnchorPoint);
            Point3d dimEndPtGeo = GetPointOnBranch(branchGeo, secondAnchorPoint);

            // skip dimension for flanged comps
            IEnumerable<IsoPoint3d> connPts = branchGeo[index1].ConnectionPoints
                .Where(a => !string.Equals(a.Name, StaticPoints.Start.ToString(), StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(a.Name, StaticPoints.End.ToString(), StringComparison.OrdinalIgnoreCase));
            // One flanged component whose dimension point matches one of its named connection
            // points, other than Start and End, is not dimensioned.
            if (index1 == index2 && Util.IsFlangedComponent(branchGeo[index1])
                && (connPts.Any(a => a.Point.Equals(dimStartPtGeo)) || connPts.Any(a => a.Point.Equals(dimEndPtGeo))))
            {
                return false;
            }

            Vector3d vec = dimStartPtGeo.GetVectorTo(dimEndPtGeo);
            Vector3d axis = branch.Model.XAxis;

            //modify vector for header and adjacent pipes to produce correct dimension after orthographic projection
            if (!vec.IsZeroLength() && !axis.IsZeroLength() && !vec.IsParallelTo(axis))
            {
                // (vec × axis) × axis lies in the plane of vec and axis, perpendicular to axis.
                // Projecting onto the plane with that normal leaves only the axial part. With axis
                // (1,0,0) and vec (3,4,0) the normal is (0,-4,0), vec becomes (3,0,0) and the
                // length is 3.
                Vector3d normal = vec.CrossProduct(axis).CrossProduct(axis);
                vec = vec.OrthoProjectTo(normal);
            }

            double length = vec.Length;
            if (Util.FuzzyZero(length))
                return false;

            // May lengthen the measured value for spool make-up before the text is formatted.
            AddSpoolMakeUpLength(_IsoModel, testComps, dimConfig, ref length);

            // The number can be non-zero while its formatted text reads as zero. Such dimensions
            // are dropped.
            string measurement = TryGetImperialDimensionInchCutoffText(length, _IsoModel.Units.Coordinates.IsMetric);
            if (Util.IsFormatedDimensionTextZero(measurement, _IsoModel.Units.Coordinates.IsMetric))
                return false;

            // Drawn endpoints on the representation branch. These can coincide even when the
            // geometry length is non-zero.
            Point3d dimStart = GetPointOnBranch(branchRep, firstAnchorPoint);
            Point3d dimEnd = GetPointOnBranch(branchRep, secondAnchorPoint);

            if (Util.FuzzyZero(dimStart.DistanceTo(dimEnd)))
            {
                if (!OptimizeGenerator)
                {
                    // Logs a warning for a named drawing and only a debug message when the drawing
                    // name is empty.
                    LogLevel logLevel = string.IsNullOrEmpty(_IsoModel.DrawingName) ? LogLevel.Debug : LogLevel.Warn;
                    _log.MessageFormat(logLevel, Resources.DimGenerateError, _IsoModel.DrawingName, branchGeo[index1].ClassName, length);
                }
                return false;
            }

            RibbonPlane dimPlane = branchRep.RibbonPlane;
            //if ribbonplane doesn't exist, need to add defaultribbon 
            if (null == dimPlane)
            {
                Vector3d viewDir = _IsoModel.ViewDirection;
                // A default ribbon is offset to clear every stacked type. With offset 10, three
                // types and stacking 5, the offset is 10 + 2·5 = 20.
                double offset = dimConfig.OffsetDistance + (dimConfig.TypesToApply.Count() - 1) * dimConfig.StackingDistance;
                RibbonPlane dp = CreateDefaultRibbon(branchRep, offset, viewDir);
                if (null == dp) return false;

                dimPlane = dp;
            }

            //create dimension component
            Dimension dimCompo = new Dimension(dimStart, dimEnd, dimPlane, length, measurement, dimStyleName);
            // Stores the dimension type name under the scheme attribute so the dimension can be
            // tied back to its type.
            dimCompo.Attributes[DataService.Scheme] = dimType.Name;
            dimCompo.StartPointInGeo = dimStartPtGeo;
            dimCompo.EndPointInGeo = dimEndPtGeo;

            //determine whether this is a referenced dimension by looking for a longer string within Branch.Text.
            dimCompo.IsReferenceDimension = Util.IsReferenceDimensionBranch(branchRep);

            dimension = new IsoComponent(dimCompo);

            dimComps = new List<IsoComponent>();
            // Collects the isometric components for each index in the span whose representation is
            // in the dimensioned set, keeping branch order.
            for (int pt = index1; pt <= index2; ++pt)
            {
                if (comps.Contains(branchRep[pt]))
                {
                    IsoComponent isoComp = Util.GetIsoComponent(_IsoModel, branchGeo[pt], branchRep[pt]);
                    if (null != isoComp)
                    {
                        dimComps.Add(isoComp);
                    }
                }
            }
            int count = dimComps.Count;
            if (count <= 0)
                return false;

            // Start and end references must be real components. Point-only components at either
            // end are passed over.
            IsoComponent firstDimComp = dimComps.FirstOrDefault(a => !Util.IsPointComponent(a.Representation));
            IsoComponent lastDimComp = dimComps.LastOrDefault(a => !Util.IsPointComponent(a.Representation));
            if (null == firstDimComp || null == lastDimComp)
            {
                return false;
            }

            // An equal dimension already referenced from the first component means this one is a
            // duplicate. It is not related, and false is returned.
            bool createFlag = false;
            // find all relative dims
            bool existsDimension = _IsoModel.FindRelated(RelationType.Reference, firstDimComp)
                .Select(c => c.Model)
                .OfType<Dimension>()
                .Any(d => d.IsEqualTo(dimCompo));
            if (!existsDimension)
            {
                createFlag = true;
                foreach (var c in dimComps)
                {
                    _IsoModel.Relate(RelationType.Reference, dimension, c);
                }
                // Beyond the per-component Reference links, the first and last non-point
                // components become the start and end references.
                _IsoModel.Relate(RelationType.StartDimRef, dimension, firstDimComp);
                _IsoModel.Relate(RelationType.EndDimRef, dimension, lastDimComp);

                //Create hach marks
                bool createHacheMark = _IsoModel.Controller.Config.Settings.DefaultTheme.Dimensions.ShowHacheMarks;
                // Hache marks need at least two components. Gaskets are placed only when they are
                // the first or last component with non-zero length on the geometry branch, and the
                // last is handled only if it differs from the first.
                if (createHacheMark && count > 1)
                {
                    IsoComponent firstDimCompWithDim = dimComps.Find(c => !branchGeo.GetPointOnBranch(c.Model as PipeRunComponent, EndPointType.Start)
                                                                      .IsEqualTo(branchGeo.GetPointOnBranch(c.Model as PipeRunComponent, EndPointType.End)));
                    IsoComponent lastDimCompWithDim = dimComps.FindLast(c => !branchGeo.GetPointOnBranch(c.Model as PipeRunComponent, EndPointType.Start)
                                                                      .IsEqualTo(branchGeo.GetPointOnBranch(c.Model as PipeRunComponent, EndPointType.End)));
                    if (firstDimCompWithDim != null && Util.IsGasket(firstDimCompWithDim.Model))
                    {
                        SetGasketHacheMarkPosition(firstDimCompWithDim, dimension);
                    }
                    if (lastDimCompWithDim != null && firstDimCompWithDim != lastDimCompWithDim && Util.IsGasket(lastDimCompWithDim.Model))
                    {
                        SetGasketHacheMarkPosition(lastDimCompWithDim, dimension);
                    }
                }
            }

            // False here means a duplicate, even though dimension and dimComps are set.
            return createFlag;
        }

        /// <summary>
        /// dimOrder is 1-based. Order 0 or below leaves the dimension unchanged.
        /// </summary>
        private void AdjustDimensionExtensionLine(IsoComponent isoDimension, IEnumerable<IsoComponent> dimComps, IsoDimensionConfig dimConfig, int dimOrder)
        {
            if (null == isoDimension || null == dimComps) return;

            //Add adjustment for different DimScales 
            if (dimOrder <= 0) return;

            Dimension dimension = isoDimension.Representation as Dimension;
            // Prefers the ribbon plane's stored offset for this order. Otherwise it stacks from
            // the configured base: order 2 with offset 10 and stacking 5 gives 10 + 1·5 = 15.
            double offset = 0;
            if (dimension.RibbonPlane.DimensionOffsets != null && dimension.RibbonPlane.DimensionOffsets.Count > 0
                && dimOrder <= dimension.RibbonPlane.DimensionOffsets.Count)
            {
                int i = dimOrder - 1;
                offset = dimension.RibbonPlane.DimensionOffsets[i];
            }
            else
            {
                offset = dimConfig.OffsetDistance + (dimOrder - 1) * dimConfig.StackingDistance;
            }
            // Converts the 2D offset into a 3D distance using the ribbon Y axis and the view
            // direction before the plane is moved.
            offset = Util.Get3dOffsetDistance(offset, dimension.RibbonPlane.YAxis, Controller.Config.Settings.View.Direction);

            // The plane moves first, so the extension-line adjustment works on the dimension's new
            // position.
            dimension.RibbonPlane.AdjustOffset(offset);

            //adjust extension lines
            AdjustExtLineOffset(isoDimension, dimComps);
        }

        /// <summary>
        /// Creates and registers a dimension in one step. Only newly created dimensions are added
        /// to the per-type list, offset and checked for extension-line suppression.
        /// </summary>
        private bool CreateDimension(IsoComponent branch, HashSet<PipeRunComponent> Comps, IsoDimensionConfig dimConfig, AnchorPointData StartAnchor, AnchorPointData EndAnchor, string dimStyleName, IsoDimensionType dimType)
        {
            if (null == _IsoModel || null == branch)
            {
                return false;
            }

            IsoComponent isoDimension;
            List<IsoComponent> dimComps;
            bool createFlag = CreateDimensionIsoComponent(branch, Comps, dimConfig, StartAnchor, EndAnchor, dimStyleName, dimType, out isoDimension, out dimComps);
            if (createFlag && null != isoDimension && null != dimComps)
            {
                DimensionData dimData = new DimensionData(isoDimension, dimComps);
                // Lists are keyed by dimension type name. The list for dimType.Name is expected to
                // exist already.
                List<DimensionData> dimDataList = _dimensionDictionary[dimType.Name];
                dimDataList.Add(dimData);
                Dimension dimension = isoDimension.Representation as Dimension;

                // New dimensions get only the base offset. Stacking by order is applied later
                // through AdjustDimensionExtensionLine.
                double offset = dimConfig.OffsetDistance;
                dimension.RibbonPlane.AdjustOffset(offset);

                CheckAndSupressExtensionLine(dimension, branch);
            }
            return createFlag;
        }

        /// <summary>
        /// adjust dim extension lines by comparing to components
        /// </summary>
        private void AdjustExtLineOffset(IsoComponent dimension, IEnumerable<IsoComponent> dimComps)
        {
            //prevent the method from being executed when 'optimize generator' is set
            if (OptimizeGenerator || null == _factory || null == _db) return;

            // The working database is switched to _db for the extension-line work and always
            // restored in the finally block.
            var oldWDb = HostApplicationServices.WorkingDatabase;
            try
            {
                HostApplicationServices.WorkingDatabase = _db;
                Dimension dim = dimension.Representation as Dimension;
                // Adjust start
                List<Component> startreffectiveComps = new List<Component>();
                // Zero-length parts other than supports and olets, and all pipes, have no body of
                // their own to measure against. Connected welds and anchor fittings that are not
                // pipes stand in for them.
                IsoComponent startComp = dimComps.FirstOrDefault();
                if ((Util.FuzzyZero(startComp.Representation.Length)
                    && !Util.IsSupport(startComp.Model)
                    && !Util.IsOlet(startComp.Model))
                    || startComp.Model is Pipe)
                {
                    //get tap-weld comp to calc dim offset for pipe
                    startreffectiveComps.AddRange(_IsoModel
                        .FindRelated(RelationType.Connected, startComp, (IsoComponent a) => Util.IsWeld(a.Model) || a.Model is AnchorFitting)
                        .Where(a => !(a.Representation is Pipe))
                        .Select(c => c.Representation));
                }
                else
                {
                    startreffectiveComps.Add(startComp.Representation);
                }

                // Adjust end
                List<Component> endreffectiveComps = new List<Component>();
                // The end uses the same rule as the start, applied to the last component in the
                // span.
                IsoComponent endComp = dimComps.LastOrDefault();

                if ((Util.FuzzyZero(endComp.Representation.Length)
                    && !Util.IsSupport(endComp.Model)
                    && !Util.IsOlet(endComp.Model))
                    || endComp.Model is Pipe)
                {
                    endreffectiveComps.AddRange(_IsoModel
                        .FindRelated(RelationType.Connected, endComp, (IsoComponent a) => Util.IsWeld(a.Model) || a.Model is AnchorFitting)
                        .Where(a => !(a.Representation is Pipe))
                        .Select(c => c.Representation));
                }
                else
                {
                    endreffectiveComps.Add(endComp.Representation);
                }

                // Pipes are removed again before measuring, so a pipe never feeds its own offset.
                double offsetStart = GetOffset(_factory, startreffectiveComps.Where(c => !(c is Pipe)), dim);
                double offsetEnd = GetOffset(_factory, endreffectiveComps.Where(c => !(c is Pipe)), dim);
                var linesg = dim.ExtensionLines;

                if (!Util.FuzzyZero(offsetStart))
                {
                    // The start point moves along the first extension line's normalized direction,
                    // by the computed distance. The end point uses the second line.
                    Vector3d offset = linesg[0].Direction.GetSafeNormal() * offsetStart;
                    dim.Start.Point = dim.Start.Point.Add(offset);
                }

                if (!Util.FuzzyZero(offsetEnd))
                {
                    Vector3d offset = linesg[1].Direction.GetSafeNormal() * offsetEnd;
                    dim.End.Point = dim.End.Point.Add(offset);
                }
                // The extension lines are disposed once their directions have been read.
                foreach (var ling in linesg)
                    ling.Dispose();
            }
            finally
            {
                HostApplicationServices.WorkingDatabase = oldWDb;
            }
        }
    }
}
