/*
 * Holds helper steps for placing pipe dimensions along a branch. ProcessSection orders and adjusts
 * two anchors, splits the range around components that the dimension type's exclusion filters
 * match, and calls CreateDimension once for each piece. The other methods run alongside that path:
 * they format lengths under the imperial inch cutoff, hide extension lines that lie along nearby
 * parallel branches, test tap welds, build a ribbon plane, add referenced components to the
 * dimensioned set, and add spool makeup length. All of them read the shared _IsoModel, and several
 * read or grow the caller's set of dimensioned components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Iso.Dialogs;
using System.Windows;
using Autodesk.ProcessPower.Iso.NativeDb;
using DimensionType = Autodesk.ProcessPower.Iso.Data.DimensionType;
using LineEnd = Autodesk.ProcessPower.Iso.Data.LineEnd;
using System.ComponentModel;
using Autodesk.ProcessPower.P3DProject;
using Autodesk.ProcessPower.Iso.Core.Splitter;
using System.Text.RegularExpressions;
using Component = Autodesk.ProcessPower.Iso.Data.Component;
using Dimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Adds pipe dimensions to the model
    /// </summary>
    public partial class DimensionGenerator : IsoModelFilter
    {
        /// <summary>
        /// Records if a dimension component should be excluded by its dimension exclusion settings
        /// </summary>
        /// <param name="dimtype">dimension setting</param>
        /// <param name="comp">PnPIsoModel component with* its original line segment information</param>
        /// <returns> true if should be excluded, esle false </returns>
        /// 
        bool IsExcluded(IsoDimensionType dimtype, Component comp)
        {
            // With no model loaded, no component counts as excluded.
            if (_IsoModel == null)
                return false;

            // Exclusion entries with an empty filter are skipped, so only configured filters are
            // tested.
            IEnumerable<DimensionComponent> filters = dimtype.ExclusionsToApply
                .Where(e => !string.IsNullOrEmpty(e.Filter));

            foreach (var item in filters)
            {
                // The component is mapped to its iso component first, and the first filter that
                // includes it ends the search with true.
                if (_IsoModel.IncludesComponent((IFilterDefinition)item, Util.GetIsoComponent(this._IsoModel, comp)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a key dimension for a branch, based on model settings
        /// </summary>
        /// <param name="branch">branch to process</param>
        /// <param name="Comps">components already dimensioned</param>
        /// <param name="dimConfig">dimensionconfig to use</param>
        /// <param name="StartAnchor">anchor for the start of the dimension</param>
        /// <param name="EndAnchor">anchor for the end of the dimension</param>
        /// <param name="dimStyleName">dimension style to use</param>
        /// <param name="dimType">the IsoDimensionType being used</param>
        /// <returns></returns>
        bool ProcessSection(IsoComponent branch,
            HashSet<PipeRunComponent> Comps,
            IsoDimensionConfig dimConfig,
            AnchorPointData StartAnchor,
            AnchorPointData EndAnchor,
            string dimStyleName,
            IsoDimensionType dimType)
        {
            var start = StartAnchor;
            var end = EndAnchor;
            // The anchors are swapped so that start has the lower index. Equal indices keep their
            // given order.
            if (StartAnchor.Index > EndAnchor.Index)
            {
                start = EndAnchor;
                end = StartAnchor;
            }

            // Adjustment runs after the swap, so each anchor is adjusted for the role it ends up
            // in.
            start.AdjustStart(branch.Model as Branch);
            end.AdjustEnd(branch.Model as Branch);

            Branch b = branch.Representation as Branch;
            int startIndex = start.Index;
            int endIndex = end.Index;

            // Gives up without creating anything if either index falls outside 0 to Count-1 or
            // start does not compare strictly before end.
            if (startIndex < 0 || startIndex >= b.Count || endIndex < 0 || endIndex >= b.Count || AnchorPointData.Compare(start, end) >= 0)
                return false;

            // Holds the sub-ranges that remain once excluded components are cut out.
            var toDim = new List<Pair<AnchorPointData>>();

            AnchorPointData currStart = start;
            for (int i = startIndex; i <= endIndex; i++)
            {
                // Each excluded component splits the range. The piece before it ends at a
                // Measurement anchor at i-1, and the next piece starts at a PipeEdge anchor at
                // i+1. For example, with indices 2 to 6 and index 4 excluded, one piece closes at
                // index 3 and the next opens at index 5.
                if (IsExcluded(dimType, b[i]))
                {
                    toDim.Add(Pair.Create(
                        currStart, new AnchorPointData(EndPointType.Measurement, i - 1)));

                    currStart.EndPointType = EndPointType.PipeEdge;
                    currStart.Index = i + 1;
                }
            }

            // If the last component (endIndex) was excluded, currStart has moved past endIndex and
            // no trailing piece is added.
            if (currStart.Index <= endIndex)
                toDim.Add(Pair.Create(currStart, end));

            // Every piece is attempted, and the result is true if at least one dimension was
            // created.
            bool createdDim = false;
            foreach (var item in toDim)
            {
                if (CreateDimension(branch, Comps, dimConfig, item.First, item.Second, dimStyleName, dimType))
                    createdDim = true;
            }

            return createdDim;
        }

        /// <summary>
        /// checks the unit settings for the model and returns the appropriate text, with [decimal mm]
        /// </summary>
        /// <param name="length"></param>
        /// <param name="isMetric"></param>
        /// <returns></returns>
        string TryGetImperialDimensionInchCutoffText(double length, bool isMetric)
        {
            // The custom text applies only to non-metric models with a length strictly between
            // 12.0 and the configured cutoff. Everything else falls through to the plain format at
            // the end.
            if (!isMetric && length < _IsoModel.Dimensions.ImperialDimensionInchCutoff && length > 12.0)
            {
                // The transaction is used only to read the dimension style from the template
                // database. It is disposed by the using block.
                using (Transaction tr = _IsoModel.Controller.Symbol.Template.TransactionManager.StartTransaction())
                {
                    DimStyleTable dimStyleTable = (DimStyleTable)tr.GetObject(
                    _IsoModel.Controller.Symbol.Template.DimStyleTableId, OpenMode.ForRead);

                    // The style name comes from the unit settings for dimension measurements in
                    // the model's units. If the table lacks it, the plain format is returned.
                    string dimStyleName = _IsoModel.Controller.Config.Settings.Units[MeasurementType.Dimemsion, _IsoModel.Units];
                    if (dimStyleTable.Has(dimStyleName))
                    {
                        DimStyleTableRecord record = (DimStyleTableRecord)tr.GetObject(dimStyleTable[dimStyleName], OpenMode.ForWrite);
                        // In AutoCAD's DIMLUNIT setting, 3 is engineering units and 4 is
                        // architectural units. Other unit formats use the plain format.
                        if (record.Dimlunit == 4 ||
                           record.Dimlunit == 3)
                        {
                            var workString = Util.FormatMeasurement(length, MeasurementType.Dimemsion, _IsoModel.Controller.Config.Settings.Units, _IsoModel.Units, base.Controller.Symbol);
                            // Matches bracketed decimal millimetre text such as "[304.8mm]". The
                            // bracket from the full length is kept so it can be reattached later.
                            var regex1 = new System.Text.RegularExpressions.Regex(@"\[[0-9]*\.[0-9]*mm\]");
                            string mmReplacement = null;
                            var match = regex1.Match(workString);
                            if (match.Captures.Count == 1)
                            {
                                mmReplacement = match.Captures[0].Value;
                            }
                            // The length is split into its integer part and its absolute
                            // fractional part, and only the fractional part is formatted. For
                            // example, 14.25 gives 14 and 0.25.
                            int feet = (int)length;
                            double decimalLength = Math.Abs(length - feet);
                            workString = Util.FormatMeasurement(decimalLength, MeasurementType.Dimemsion, _IsoModel.Controller.Config.Settings.Units, _IsoModel.Units, base.Controller.Symbol);
                            string bRegEx = @"([0-1]+.[0-9]*)|([0-1]*.[0-9]+])|([0-1]+)|([1-9]+/[1-9]+)";
                            var regex = new System.Text.RegularExpressions.Regex(bRegEx);
                            // A Match that succeeds has exactly one capture, so this test is a
                            // plain success check on the fractional text.
                            match = regex.Match(workString);
                            if (match.Captures.Count == 1)
                            {
                                string dimensionText = workString;
                                if (record.Dimlunit == 3)
                                {
                                    // For engineering units, the leading "0." takes the integer
                                    // part, so "0.25" becomes "14.25". A leading "1" means the
                                    // fraction rounded up to a whole unit, so the integer part is
                                    // raised by one.
                                    if (workString.Contains("0."))
                                    {
                                        dimensionText = workString.Replace("0.", feet.ToString() + ".");
                                    }
                                    else if (workString.StartsWith("1"))
                                    {
                                        dimensionText = (feet + 1).ToString() + workString.TrimStart(new char[] { '1' });
                                    }
                                    else if (workString.StartsWith("0"))
                                    {
                                        dimensionText = feet.ToString() + workString.TrimStart(new char[] { '0' });
                                    }
                                }
                                else
                                {
                                    // For architectural units, a leading "1" with no "/" is
                                    // treated as a rounded-up whole unit. Text that starts with
                                    // neither "1" nor "0" is prefixed with the integer part and a
                                    // space, for example "14 1/4". It is left as is when the
                                    // integer part is 0.
                                    if (workString.StartsWith("1") && !workString.Contains("/"))
                                    {
                                        dimensionText = (feet + 1).ToString() + workString.TrimStart(new char[] { '1' });
                                    }
                                    else if (workString.StartsWith("0"))
                                    {
                                        dimensionText = feet.ToString() + workString.TrimStart(new char[] { '0' });
                                    }
                                    else
                                    {
                                        dimensionText = feet != 0 ? feet.ToString() + " " + workString : workString;
                                    }
                                }

                                // When both texts carry a millimetre bracket, everything from the
                                // first '[' is replaced. The millimetre value then reflects the
                                // whole length rather than the fractional part.
                                if (!string.IsNullOrEmpty(mmReplacement))
                                {
                                    match = regex1.Match(dimensionText);
                                    if(match.Captures.Count == 1)
                                    {
                                        string[] parts = dimensionText.Split(new char[] { '[' });
                                        dimensionText = parts[0] + mmReplacement;
                                    }
                                }
                                return dimensionText;
                            }
                        }
                    }
                }
            }
            // Plain format, used when any condition above fails.
            return Util.FormatMeasurement(length, MeasurementType.Dimemsion, _IsoModel.Controller.Config.Settings.Units, _IsoModel.Units, base.Controller.Symbol);
        }

        /// <summary>
        /// checks for parrallel lines crossing the dimension location
        /// </summary>
        /// <param name="comp"></param>
        /// <param name="branch"></param>
        void CheckAndSupressExtensionLine(Dimension comp, IsoComponent branch)
        {
            // Does nothing when there is no dimension or no model.
            if (comp == null || _IsoModel == null)
                return;
            IEnumerable<IsoComponent> branches = null;
            // With a branch, the candidates are the branches related to it as start or end
            // equipment next to a flange. Without one, all end-equipment-next-to-flange branches
            // in the model are used.
            if (branch != null)
                branches = _IsoModel.FindRelated(RelationType.EndEquipmentNextToFlange, branch)
                        .Union(_IsoModel.FindRelated(RelationType.StartEquipmentNextToFlange, branch));
            else
                branches = _IsoModel.Find(RelationType.EndEquipmentNextToFlange);

            if (branches == null || branches.Count() == 0)
                return;

            // Keeps only branches whose X axis is roughly parallel to the dimension's Y axis. The
            // query is lazy and is re-evaluated for every extension line.
            IEnumerable<Branch> branchComps = branches.Select((IsoComponent b) => (Branch)b.Representation)
                .Where((Branch b) => Util.IsApproxParallelTo(b.XAxis, comp.YAxis));

            LineSegment3d[] extensionLines = comp.ExtensionLines;
            for (int i = 0; i < extensionLines.Length; i++)
            {
                foreach (Branch b in branchComps)
                {
                    // Branches made only of elbows or non-flange fittings are ignored. The
                    // extension line must also start on the branch.
                    if (!b.Components.All(com => (com is Elbow || com is Fitting) && !(com is Flange))
                        && b.IsOn(extensionLines[i].StartPoint))
                    {
                        // The vectors are projected onto the plane normal to the view direction,
                        // so the test is made as the drawing is seen.
                        Vector3d dirProj = extensionLines[i].Direction.OrthoProjectTo(_IsoModel.ViewDirection);
                        Vector3d branchProj = b.XAxis.OrthoProjectTo(_IsoModel.ViewDirection);
                        Vector3d startProj = b.Start.Point.GetVectorTo(extensionLines[i].EndPoint).OrthoProjectTo(_IsoModel.ViewDirection);
                        Vector3d endProj = b.End.Point.GetVectorTo(extensionLines[i].EndPoint).OrthoProjectTo(_IsoModel.ViewDirection);

                        // The line is suppressed when, in view, it runs along the branch and its
                        // end point touches a branch end or lies between the ends. A negative dot
                        // product means the vectors from the two ends point in opposite
                        // directions.
                        if (Util.IsApproxParallelTo(branchProj, dirProj) && (startProj.IsZeroLength() || endProj.IsZeroLength() || startProj.DotProduct(endProj) < 0.0))
                        {
                            // The first matching branch is enough, so the loop moves to the next
                            // extension line.
                            comp.ExtensionLinesSupressStatus[i] = true;
                            break;
                        }
                    }
                }
            }

            // The segment objects are disposed once every check is done.
            foreach (var line in extensionLines)
                line.Dispose();
        }
        /// <summary>
        /// Returns true only when the weld maps to an iso component that is a tap weld, has a
        /// connection whose target point is dynamic, and the first such connection's target in the
        /// given model type is in ThemeComps.
        /// </summary>
        bool CheckTapWeldTheme(Component weld, HashSet<PipeRunComponent> ThemeComps, ModelType type = ModelType.Model3D)
        {
            IsoComponent isoComp = Util.GetIsoComponent(_IsoModel, weld, type);
            if (isoComp == null)
                return false;

            if (!Util.IsTapWeld(isoComp, _IsoModel))
                return false;

            var conn = _IsoModel.FindConnections(isoComp).FirstOrDefault((Connection<IsoComponent> a) => Util.IsDynamicPoint(a.TargetPointName));
            if (conn == null)
                return false;

            return ThemeComps.Contains(conn.Target[type]);
        }

        /// <summary>
        /// creates a pipe dimension ribbon.
        /// </summary>
        /// <param name="branch"></param>
        /// <param name="width"></param>
        /// <param name="viewDir"></param>
        /// <returns></returns>
        RibbonPlane CreateDefaultRibbon(Branch branch, double width, Vector3d viewDir)
        {
            // Each invalid input is logged and gives null, so callers must handle a missing
            // ribbon.
            if (branch == null)
            {
                _log.Message(LogLevel.Error, "try to create ribbonplane for NULL Branch!");
                return null;
            }
            if (branch.XAxis.IsZeroLength())
            {
                _log.Message(LogLevel.Error, "Tiny ribbonplane trying to be created!");
                return null;
            }

            // Negative widths and widths fuzzily equal to zero are both rejected.
            if (width < 0 || Util.FuzzyZero(width))
            {
                _log.Message(LogLevel.Error, "Tiny ribbonplane trying to be created!");
                return null;
            }

            double arrowWidth = width;

            // The offset is sized by the width along the direction perpendicular to both the
            // branch normal and its axis, worked out against the view direction. It can still come
            // out zero, which is checked next.
            Vector3d offset = Util.Get3dOffset(arrowWidth, branch.NormalVector.CrossProduct(branch.XAxis), viewDir);
            if (offset.IsZeroLength())
            {
                _log.Message(LogLevel.Error, "Tiny ribbonplane trying to be created!");
                return null;
            }

            // The ribbon spans the branch from start to end along its X axis, displaced by the
            // offset.
            return new RibbonPlane(branch.Start, branch.End, branch.XAxis, offset);
        }

        /// <summary>
        /// checks self-referential Dim Components.
        /// </summary>
        /// <param name="Comps"></param>
        /// <param name="anchorPt"></param>
        void CheckRefDimComps(ref HashSet<PipeRunComponent> Comps, AnchorPointData anchorPt)
        {
            // Only relative-measurement anchors refer to another dimension, so other anchor types
            // are skipped.
            if (anchorPt.EndPointType != EndPointType.RelativeMeasurement)
                return;
            // Finds the first model component that has a dynamic connection point named after the
            // anchor's reference dimension.
            var refDimisoComp = _IsoModel.Components.FirstOrDefault((o) => (o.Representation.DynamicConnectionPoints.Any((pt) => pt.Name == anchorPt.RefDimName)));


            if (refDimisoComp == null)
                return;
            // A component already in the set, or one that is not a pipe-run component, is left
            // out. Otherwise it is added so the referenced part counts as dimensioned.
            if (Comps.Contains(refDimisoComp.Representation))
                return;
            var pipeRunComp = refDimisoComp.Representation as PipeRunComponent;
            if (pipeRunComp == null)
                return;
            Comps.Add(pipeRunComp);
        }

        /// <summary>
        /// Adds makeup length for spools, it's configurable.
        /// </summary>
        /// <param name="isoModel"></param>
        /// <param name="dimComps"></param>
        /// <param name="dimConfig"></param>
        void AddSpoolMakeUpLength(IsoModel isoModel, List<PipeRunComponent> dimComps, IsoDimensionConfig dimConfig, ref double dLenth)
        {
            // Nothing is added unless the config enables spool makeup length, the model is a
            // spool, and there are components.
            if (dimConfig == null || !dimConfig.AddMakeupLengthForSpool || isoModel == null || !isoModel.Spool || dimComps == null || dimComps.Count <= 0)
                return;
            // Only pipes receive makeup length. Other component kinds are skipped.
            IEnumerable<PipeRunComponent> pipes = dimComps.Where((PipeRunComponent c) => (c is Pipe));
            if (pipes == null || pipes.Count() == 0)
                return;
            foreach (var pipe in pipes)
            {
                IsoComponent isoComp = Util.GetIsoComponent(isoModel, pipe);
                if (isoComp != null)
                {
                    // The start and end connectors are looked up by iso component id in shared
                    // dictionaries, and a missing dictionary or key adds nothing. For example, a
                    // pipe with a start connector adding 50 and an end connector adding 25 raises
                    // dLenth by 75. The value accumulates onto what the caller passed in.
                    if (Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorStartDic != null && Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorStartDic.ContainsKey(isoComp.Id))
                    {
                        Connector conn = Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorStartDic[isoComp.Id];
                        if (conn != null)
                        {
                            dLenth += conn.AdditionalLength;
                        }
                    }
                    if (Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorEndDic != null && Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorEndDic.ContainsKey(isoComp.Id))
                    {
                        Connector conn = Autodesk.ProcessPower.Iso.Data.SpoolSplitter.PipeConnectorEndDic[isoComp.Id];
                        if (conn != null)
                        {
                            dLenth += conn.AdditionalLength;
                        }
                    }
                }
            }
        }

    }
}
