/*
 * Lays out annotations on an isometric model. It wraps annotations as model components linked to
 * their targets, collects the components that break property runs, wraps long label text and
 * builds slope-indicator blocks for sloped branches. Placement of single and grouped annotations
 * is handed to the white space manager _wsmanager. GenerateAnnotationLayout drives placement: for
 * each filter it walks the given branches, non-pipe components before pipes, then handles the
 * remaining connected components. After every component it checks the combined severity and aborts
 * with LayoutTooBadException once the target is reached. The methods share _isoModel, _annoDict,
 * _wsmanager, m_addToModel and _leaderMin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {

        ///<summary>
        ///Provides work horse functionality for the AnnotationGenerator class.
        ///</summary>
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            /// <summary>
            /// Wraps anno in a new IsoComponent that takes the target's config. With m_addToModel
            /// set, it adds the wrapper to _isoModel and relates it to component as an Annotation,
            /// returning null if either step fails; otherwise it returns the wrapper without
            /// touching the model.
            /// </summary>
            private IsoComponent AppendAnnotation(IsoComponent component, Annotation anno)
            {
                // Both arguments are required; the exception carries no parameter name, so callers
                // cannot tell which one was null.
                if (component == null || anno == null)
                {
                    throw new ArgumentNullException();
                }
                IsoComponent iso_anno = null;

                iso_anno = new IsoComponent(anno);

                // Sharing the target's config lets the annotation use the same theme settings,
                // such as scale and leader styles, as the component it labels.
                iso_anno.Config = component.Config;
                if (m_addToModel)
                {
                    if ((iso_anno != null) && (_isoModel.Add(iso_anno)))
                    {
                        // If the relation cannot be created, the wrapper is taken back out of the
                        // model so no annotation without a target is left behind; the caller then
                        // gets null.
                        if (!_isoModel.AddRelation(new Relation<IsoComponent>(iso_anno, component, RelationType.Annotation)))
                        {
                            _isoModel.Remove(iso_anno);
                            iso_anno = null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

                return iso_anno;
            }

            /// <summary>
            /// Records anno under target in _annoDict, creating the list on first use. A repeated
            /// pair is ignored, so each list holds each annotation once, in insertion order.
            /// </summary>
            private void AddtoDict(IsoComponent target, IsoComponent anno)
            {
                if (!_annoDict.ContainsKey(target))
                {
                    _annoDict.Add(target, new List<IsoComponent>());
                }

                if (_annoDict[target].Contains(anno))
                {
                    return;
                }

                _annoDict[target].Add(anno);
            }

            /// <summary>
            /// Starts from the theme group's pipe run components that have no SUB-COMPONENT
            /// attribute. It then scans every model component that is an end connection and checks
            /// whether it touches one of those components that is not itself an end connection,
            /// either directly or one connector away. Those that touch one and are EndConnections
            /// with SplitMark set are appended. Example: a split-marked end connection joined
            /// through a connector to a pipe in the group is added; one joined only to another end
            /// connection is not.
            /// </summary>
            private IEnumerable<IsoComponent> GetPropBreakerComponents(IGrouping<IsoConfig, IsoComponent> themeGroup)
            {
                List<IsoComponent> breaker_comps = new List<IsoComponent>(themeGroup.Where(c => (c.Model is PipeRunComponent) && c.Model.Attributes["SUB-COMPONENT"] == null));
                foreach (IsoComponent comp in _isoModel.Components)
                {
                    PipeRunComponent endconn = comp.Model as PipeRunComponent;
                    if (endconn != null && Util.IsEndConnection(comp.Model))
                    {
                        // These are the direct connectivity neighbours, used for the first, direct
                        // test.
                        IEnumerable<IsoComponent> connected = _isoModel.FindRelated(RelationType.Connectivity, comp);
                        bool isIntersected = true;
                        // No direct neighbour qualifies, so the search widens by one hop through
                        // the Connector neighbours.
                        if (!connected.Intersect(breaker_comps).Any(c => !Util.IsEndConnection(c.Model)))
                        {
                            isIntersected = false;
                            IEnumerable<IsoComponent> rCount = connected.Where(c => c.Model is Connector);
                            
                            List<IsoComponent> nextStage = new List<IsoComponent>();
                            foreach (IsoComponent connector in rCount)
                            {
                                // The end connection itself is excluded so the hop does not walk
                                // back to where it started.
                                nextStage.AddRange(_isoModel.FindRelated(RelationType.Connectivity, connector).Where(c => c != comp));
                            }

                            connected = nextStage;
                        }
                        // This second test only runs after the widened search; a direct hit skips
                        // it and goes straight to the SplitMark check.
                        if(!isIntersected)
                        {
                            if (!connected.Intersect(breaker_comps).Any(c => !Util.IsEndConnection(c.Model)))
                            {
                                continue;
                            }
                        }
                       
                        if (comp.Model is EndConnection)
                        {
                            EndConnection sample = (EndConnection)comp.Model;
                            // The Contains check keeps a component that is already in the starting
                            // group from being listed twice.
                            if (sample.SplitMark && !breaker_comps.Contains(comp))
                            {
                                breaker_comps.Add(comp);
                            }
                        }
                    }
                }
                
                return breaker_comps;
            }

            /// <summary>
            /// Maps a branch's ordered pipe run components to their IsoModel components, keeping
            /// branch order. Anchor fittings, connectors and end connections are skipped, and
            /// components with no IsoModel counterpart are dropped. A representation that is not a
            /// Branch gives an empty list.
            /// </summary>
            private IEnumerable<IsoComponent> GetOrderedIsoComponentsOnBranch(IsoComponent branch)
            {
                if (branch == null)
                {
                    throw new ArgumentNullException();
                }

                List<IsoComponent> iso_comps = new List<IsoComponent>();

                Branch branch_model = branch.Representation as Branch;

                if (branch_model != null)
                {
                    List<PipeRunComponent> ordered = branch_model.OrderedComponents;
                    for (int i = 0; i < ordered.Count(); i++)
                    {
                        PipeRunComponent comp = ordered[i];
                        if ((comp is AnchorFitting) || (comp is Connector) || Util.IsEndConnection(comp))
                        {
                            // Skip these component, we don't need get anchor fitting/connector's IsoComponent
                            continue;
                        }

                        IsoComponent iso_comp = Util.GetIsoComponent(_isoModel, comp, ModelType.IsoModel);

                        if (iso_comp != null)
                        {
                            iso_comps.Add(iso_comp);
                        }
                    }
                }

                return iso_comps;
            }

            /// <summary>
            /// Word-wraps text so each line stays under wordLimit characters, joining words with
            /// single spaces and starting a new line with Environment.NewLine. Example: "ABCD EFGH"
            /// with limit 8 is 9 characters long, so it is wrapped; 4 + 4 reaches 8, so the result
            /// is "ABCD", a newline, then "EFGH".
            /// </summary>
            private string FormatText(string text, int wordLimit)
            {
                // A non-positive limit, null or empty text, or text shorter than the limit is
                // returned unchanged; text exactly as long as the limit still goes through
                // wrapping.
                if (wordLimit <= 0 || string.IsNullOrEmpty(text) || text.Length < wordLimit)
                {
                    return text;
                }

                String format_text = String.Empty;
                String comp_text = String.Empty;
                // Split() with no arguments splits on whitespace characters, so runs of spaces
                // give empty entries, which are appended as empty words.
                String[] text_carr = text.Split();
                for (int i = 0; i < text_carr.Length; ++i)
                {
                    String separator = text_carr[i];
                    if (i == 0)
                    {
                        format_text += separator;
                        comp_text = separator;
                    }
                    else
                    {
                        int sepLength = separator.Length;
                        int formatLength = comp_text.Length;
                        // A break happens when the tracked line length is already at the limit or
                        // adding the word would reach it. A word longer than the limit is never
                        // cut; it is placed on its own line.
                        if ((formatLength >= wordLimit) || ((formatLength + sepLength) >= wordLimit))
                        {
                            // break line
                            format_text += System.Environment.NewLine;
                            format_text += separator;
                            comp_text = separator;
                        }
                        else
                        {
                            format_text += " ";
                            format_text += separator;
                            comp_text += separator + 1;
                        }
                    }
                }

                return format_text;
            }

            /// <summary>
            /// For each component related by SlopeSymbol whose branch passes Util.IsSlope, builds
            /// an AnnotationBlock from the configured slope symbol. The block's "N" (and, for
            /// Fraction_in_model, "D") attributes follow the symbol type. It is placed at the
            /// centre of the longest pipe on the branch, or at the branch centre, and offset along
            /// Z. It is oriented to read left to right in the view, related to the branch as an
            /// Annotation, and then positioned by the white space manager.
            /// </summary>
            private void AddSlopeIndicators(IsoModel model)
            {
                IsoSkewConfig skewConfig = this.Controller.Config.Settings.Skew;
                double skewMaxAngle = skewConfig.MaxSlopeAngle;
                double minSlopeRatio = skewConfig.MinSlopeRatio;
                string symbolStyleName = skewConfig.SlopeSymbol;

                // Slope symbols are off unless the max angle lies strictly between 0 and 90
                // degrees and a symbol style name is set.
                if (skewMaxAngle <= 0 || skewMaxAngle >= 90 || string.IsNullOrEmpty(symbolStyleName))
                {
                    return;
                }
                SlopeSymbolType symboleType = skewConfig.SlopeSymbolType;

                double themeScale = this.Controller.Config.Settings.DefaultTheme.Annotations.ScaleFactor;

                // The related components are copied to a list first because the loop adds
                // annotation components to the model while iterating.
                foreach (IsoComponent ic in new List<IsoComponent>(_isoModel.Find(RelationType.SlopeSymbol)))
                {
                    if (Util.IsReferenceDimensionBranch(ic.Model))
                    {
                        continue;
                    }

                    // The casts assume every SlopeSymbol-related component has Branch model and
                    // representation objects; anything else throws InvalidCastException.
                    Branch iso_branch = (Branch)ic.Representation;
                    Branch model_branch = (Branch)ic.Model;
                    double slopeRatio = 0;
                    double slopeRadian = 0;
                    if (Util.IsSlope(model_branch, skewMaxAngle, minSlopeRatio, ref slopeRadian, ref slopeRatio))
                    {
                        // We are to allow horizontal and skewed to co exist
                        // but if skewconfig.slope is not none then don't show the horz and skewed 
                        // slope symbols
                        if (Util.IsHorizontalSkew(model_branch) && skewConfig.Slope != Slope.None)
                        {
                            continue;
                        }
                        Dictionary<string, string> attributes = new Dictionary<string, string>();
                        // Build up the annotation block

                        if (SlopeSymbolType.Slope == symboleType)
                        {
                            // Percent: a ratio of 0.0234 gives 2.34, rounded to two decimals, so
                            // "2.34".
                            attributes.Add("N", System.Math.Round(slopeRatio * 100, 2).ToString());
                        }
                        else if (SlopeSymbolType.Fraction == symboleType)
                        {
                            // The plain ratio rounded to two decimals: 0.0234 gives "0.02".
                            attributes.Add("N", System.Math.Round(slopeRatio, 2).ToString());
                        }
                        else if (SlopeSymbolType.Degree == symboleType)
                        {
                            // Radians are converted to degrees: 0.0175 rad is about 1.0027
                            // degrees, rounded to "1".
                            attributes.Add("N", System.Math.Round(slopeRadian * 180 / Math.PI, 2).ToString());
                        }
                        else if(symboleType == SlopeSymbolType.Fraction_in_model)
                        {
                            int numerator = 1;
                            int denominator = 1;
                            // D is written from the out parameter of Util.GetFraction.
                            Util.GetFraction(slopeRatio, numerator, out denominator);
                            attributes.Add("N", numerator.ToString());
                            attributes.Add("D", denominator.ToString());                            
                        }
                        else if ((SlopeSymbolType.Fraction_in == symboleType) || (SlopeSymbolType.Fraction_mm == symboleType))
                        {
                            // The rise is expressed over a run of 1000 units for Fraction_mm or 12
                            // units for Fraction_in; a ratio of 0.02 gives 20 or 0.24
                            // respectively.
                            bool currentIsMetric = SlopeSymbolType.Fraction_mm == symboleType;
                            string fractionStyle = Controller.Config.Settings.Units[MeasurementType.Linear, model.Units, currentIsMetric];
                            IsoUnitsStyle fractionUnitStyle = Controller.Config.Settings.Units.FindStyle(fractionStyle, currentIsMetric);
                            IsoUnitsStyle styleBackup = null;
                            double frac = 0;
                            if (currentIsMetric) // fraction_mm
                            {
                                frac = (1000 * slopeRatio);
                                if (fractionUnitStyle != null)
                                {
                                    // FindStyle returns a style that is changed in place, so it is
                                    // cloned first and restored after formatting. Without the
                                    // restore, later measurements using this style would keep the
                                    // zero-precision decimal format with no prefix or suffix.
                                    styleBackup = fractionUnitStyle.Clone();
                                    fractionUnitStyle.UnitFormat = UnitFormat.Decimal;
                                    fractionUnitStyle.Precision = Precision.Zero;
                                    fractionUnitStyle.Prefix = string.Empty;
                                    fractionUnitStyle.Suffix = string.Empty;
                                    fractionUnitStyle.Scale = 1;
                                }
                            }
                            else // fraction_in
                            {
                                frac = (12 * slopeRatio);
                                if (fractionUnitStyle != null)
                                {
                                    styleBackup = fractionUnitStyle.Clone();
                                    // Architectural format at sixteenths precision makes a value
                                    // like 0.24 print as an inch fraction rather than a decimal.
                                    fractionUnitStyle.UnitFormat = UnitFormat.ArchitecturalMod;
                                    fractionUnitStyle.Precision = Precision.Sixteenths;
                                    fractionUnitStyle.Prefix = string.Empty;
                                    fractionUnitStyle.Suffix = string.Empty;
                                    fractionUnitStyle.Scale = 1;
                                }
                            }

                            SymbolService symbol = model.Controller.Symbol;
                            attributes.Add("N", Util.FormatMeasurement(Controller.Config.Settings.Units,
                                                                       frac, fractionStyle, currentIsMetric,
                                                                       false, symbol, false));

                            if (styleBackup != null)
                            {
                                fractionUnitStyle.RestoreStyle(styleBackup);
                            }
                        }
                        else
                        {
                            continue;
                        }
                        AnnotationBlock anno = new AnnotationBlock(attributes);
                        anno.BlockName = symbolStyleName;
                        anno.Scale = themeScale;
                        Point3d endpoint1 = model_branch.Start;
                        Point3d endpoint2 = model_branch.End;
                        Point3d att_point = iso_branch.CenterPoint;
                        IsoComponent pipe_iso = null;
                        // Ascending order by length followed by LastOrDefault picks the longest
                        // pipe; when the branch has no pipe, the branch centre stays the anchor.
                        Pipe pipe = iso_branch.Components.Where(a => a is Pipe).OrderBy(a => a.Length).LastOrDefault() as Pipe;
                        if (pipe != null)
                        {
                            att_point = pipe.CenterPoint;
                            pipe_iso = Util.GetIsoComponent(model, pipe, ModelType.IsoModel);
                        }
                        double c_offset = Util.Get3dOffsetDistance(skewConfig.SlopeSymbolOffset, Vector3d.ZAxis, Controller.Config.Settings.View.Direction);
                        // The same offset distance is applied downwards when the symbol is
                        // configured below the pipe, and upwards otherwise.
                        c_offset = (skewConfig.SlopeSymbolBelowPipe ? -1 : 1) * c_offset;
                        anno.Position.Point = att_point + Vector3d.ZAxis.MultiplyBy(c_offset);
                        anno.DirectionVector = iso_branch.XAxis;
                        Vector3d temp_perp = anno.DirectionVector.TransformBy(_isoModel.ViewTransform);
                        // If the branch axis points leftwards once transformed into view space,
                        // the direction is reversed so the symbol reads left to right. The
                        // endpoints are swapped so they follow the reading direction.
                        if (temp_perp.DotProduct(Vector3d.XAxis) < 0)
                        {
                            anno.DirectionVector = anno.DirectionVector.Negate();
                            endpoint1 = model_branch.End;
                            endpoint2 = model_branch.Start;
                        }
                        // Set the normal vector here as the cross product of the branch x-axis(DirectionVector) and ViewDirection.
                        if (Util.IsSkewed(anno.DirectionVector))
                        {
                            // For skewed directions the normal is taken perpendicular to both the
                            // direction and the configured view direction.
                            anno.NormalVector = Util.GetPerpendicularVector(anno.DirectionVector, Controller.Config.Settings.View.Direction);

                        }
                        else
                        {
                            // For non-skewed directions the normal is direction × Z, flipped when
                            // needed so it does not face away from the model's view direction.
                            anno.NormalVector = anno.DirectionVector.CrossProduct(Vector3d.ZAxis);
                            if (anno.NormalVector.DotProduct(_isoModel.ViewDirection) < 0)
                            {
                                anno.NormalVector = anno.NormalVector.Negate();
                            }
                        }


                       // When the far end in reading direction is lower than the near end, the
                       // pipe descends as read, so the block is flipped vertically.
                       if (endpoint2.Z < endpoint1.Z)
                        {
                            // Mirror pipe needs careful for arrangement
                            anno.FlipY = true;
                        }

                        IsoComponent iso_anno = new IsoComponent (anno);

                        // If the annotation cannot be related to the branch, its component is
                        // removed and no placement is requested.
                        if (_isoModel.Relate(RelationType.Annotation, iso_anno, ic) == false)
                        {
                            _isoModel.Remove(iso_anno);
                        }
                        else
                        {
                            if (_wsmanager != null)    // this should essentially ignore when we are doing generate all views, as no white space manager.
                            {
                                AnnotationBlock ab = (AnnotationBlock)iso_anno.Representation;

                                // The leader is drawn only when placement needs one, attached to
                                // the longest pipe's component when found, otherwise to the branch
                                // component.
                                IsoAnnoLeaderStyle tStyle = new IsoAnnoLeaderStyle();
                                tStyle.LeaderUsage = LeaderUsage.When_Necessary;
                                _wsmanager.GetAnnotationPosition(ab, ab.Position, (pipe_iso != null)?(pipe_iso):(ic), tStyle, _leaderMin, true, skewConfig.SlopeSymbolBelowPipe ? Positioning.Below : Positioning.Above, false, new Vector3d(0, 0, 0), false);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Buckets the group's annotations by every Alignment enum value, with each
            /// annotation's leader style from its scheme. Each non-empty bucket is handed to
            /// EvaluateGroupAnnotations with the theme's group leader style, minimum leader length
            /// and group alignment.
            /// </summary>
            private void UpdateGroupAnnosPosition(IsoComponent isocomp, List<IsoComponent> groupAnnos, Vector3d layoutDir)
            {
                IsoAnnotationConfig theme = isocomp.Config.Annotations;

                foreach (Alignment align in Enum.GetValues(typeof(Alignment)))
                {
                    Dictionary<IsoComponent, IsoAnnoLeaderStyle> dict = new Dictionary<IsoComponent, IsoAnnoLeaderStyle>();
                    // Entries are added in descending GroupingOrder. The cast here requires every
                    // representation to be an Annotation, and a component repeated in groupAnnos
                    // would make dict.Add throw.
                    foreach (IsoComponent a in groupAnnos.OrderByDescending(a => ((Annotation)a.Representation).Scheme.GroupingOrder))
                    {
                        Annotation anno = a.Representation as Annotation;
                        IsoAnnoScheme scheme = anno.Scheme;
                        if (scheme.Alignment == align)
                        {
                            IsoAnnoLeaderStyle temp = GetAnnotationLeaderStyle(theme, scheme);
                            dict.Add(a, temp);
                        }
                    }

                    if (dict.Count() != 0)
                    {
                        IsoAnnoLeaderStyle groupLeaderStyle = GetAnnotationGroupLeaderStyle(theme);

                        // evaluate dictionnary
                        EvaluateGroupAnnotations(dict, isocomp, groupLeaderStyle, align, theme.MinLeaderLength, theme.GroupAlignment, layoutDir);
                    }
                }
            }

            /// <summary>
            /// Resets the direction of every annotation in the group relative to the parent and
            /// alignment, then asks the white space manager to place the whole group around the
            /// parent's centre point.
            /// </summary>
            private void EvaluateGroupAnnotations(Dictionary<IsoComponent, IsoAnnoLeaderStyle> components,
                                                                                      IsoComponent parent,
                                                                                      IsoAnnoLeaderStyle leaderStyle,
                                                                                      Alignment align,
                                                                                      double minLeaderLength,
                                                                                      GroupAlignment alignment,
                                                                                      Vector3d layoutDir)
            {
                // A null dictionary, leader style or parent throws; an empty dictionary just
                // returns.
                if (components == null || leaderStyle == null || parent == null)
                {
                    throw new ArgumentNullException();
                }

                if (components.Count <= 0)
                {
                    return;
                }

                // The parent must be represented by a pipe run component, since its centre point
                // is the group's anchor; anything else throws ArgumentException.
                PipeRunComponent pipe_comp = parent.Representation as PipeRunComponent;
                if (pipe_comp == null)
                {
                    throw new ArgumentException();
                }
                Point3d pos = pipe_comp.CenterPoint;

                foreach (KeyValuePair<IsoComponent, IsoAnnoLeaderStyle> tc in components)
                {
                    // reset anno direction
                    #region reset the direction of annotation block

                    Annotation anno = tc.Key.Representation as Annotation;
                    // Every key must carry an Annotation representation; one that does not aborts
                    // the whole group before any placement.
                    if (anno == null)
                    {
                        throw new ArgumentException();
                    }

                    // pop up upper area left-to-right
                    // below lower area right-to-left 
                    EvaluateDirection(anno, parent, align);

                    #endregion reset the direction of annotation block end
                }

                if (_wsmanager != null) // this should essentially ignore when we are doing generate all views, as no white space manager.
                {
                    _wsmanager.GetGroupAnnotationPosition(components, pos, parent, leaderStyle, minLeaderLength, alignment, layoutDir, m_bUseSASearch);
                }
            }
    
            /// <summary>
            /// Places the annotations of the components on the given branches, one filter after another,
            /// then the annotations of all remaining components.
            /// </summary>
            public void GenerateAnnotationLayout(IsoModel model, List<IsoComponent> branches, List<Func<IsoComponent, bool>> filters, int targetSeverity)
            {
                // Without a model or a white space manager there is nothing to place, so the call
                // returns without logging or throwing.
                if (model == null || _wsmanager == null)
                {
                    return;
                }

                _wsmanager.LogAnnotationPlacementHeader();
                // historyComp is passed down so each component is handled once per filter pass. It
                // is cleared before every filter, so after the loop it holds only the last
                // filter's entries, and those decide what the remainder pass below skips. With no
                // filters it stays empty, and every connected component is handled there.
                HashSet<IsoComponent> historyComp = new HashSet<IsoComponent>();
                foreach (Func<IsoComponent, bool> filter in filters)
                {
                    historyComp.Clear();
                    foreach (IsoComponent ic in branches)
                    {
                        Branch iso_branch = (Branch)ic.Representation;
                        List<PipeRunComponent> comps_ordered = new List<PipeRunComponent>(iso_branch.OrderedComponents);
                        // The grouping's int keys act as signs on the branch X axis, giving each
                        // group its layout direction.
                        Dictionary<int, List<PipeRunComponent>> comps_grouped = GetOrderedBranch(comps_ordered);

                        // Pipe lays "above" labels.
                        foreach (KeyValuePair<int, List<PipeRunComponent>> kvp in comps_grouped)
                        {
                            // Key 1 keeps the branch X axis and key -1 reverses it.
                            Vector3d dir = iso_branch.XAxis * kvp.Key;

                            // Non-pipe components are placed in a first pass over all groups, so
                            // their labels claim space before any pipe labels are placed.
                            foreach (var comp in kvp.Value.Where(a => !(a is Pipe)))
                            {
                                FindComponentAnnotationPositionsWithCheck(comp, dir, model, historyComp, filter, targetSeverity);
                            }
                        }

                        // Gauge labels and Elevation Labels connect to Pipe for both.
                        // Other would render as attached to the component they are from.
                        foreach (KeyValuePair<int, List<PipeRunComponent>> kvp in comps_grouped)
                        {
                            Vector3d dir = iso_branch.XAxis * kvp.Key;

                            foreach (var comp in kvp.Value.Where(a => a is Pipe))
                            {
                                FindComponentAnnotationPositionsWithCheck(comp, dir, model, historyComp, filter, targetSeverity);
                            }
                        }
                    }
                }

                // Components related by Connectivity that the last filter pass did not handle get
                // a final pass along the X axis with no filter. The cast assumes their
                // representation is a PipeRunComponent.
                foreach (var iso_comp in model.Find(RelationType.Connectivity))
                {
                    if (!historyComp.Contains(iso_comp))
                    {
                        FindComponentAnnotationPositionsWithCheck((PipeRunComponent)iso_comp.Representation, Vector3d.XAxis, model, historyComp, null, targetSeverity);
                    }
                }

                historyComp.Clear();
                historyComp = null;
            }

            /// <summary>
            /// Places one component's annotations, then compares the manager's combined severity
            /// with targetSeverity. Reaching it, for example severity 5 against a target of 5,
            /// throws LayoutTooBadException with that severity and ends the layout run mid-way.
            /// </summary>
            private void FindComponentAnnotationPositionsWithCheck(PipeRunComponent comp, Vector3d layoutDir, IsoModel model, HashSet<IsoComponent> historyComp, Func<IsoComponent, bool> annotations2HandleFunc, int targetSeverity)
            {
                FindComponentAnnotationPositions(comp, layoutDir, model, historyComp, annotations2HandleFunc);
                if (_wsmanager.CombinedSeverity >= targetSeverity)
                {
                    throw new LayoutTooBadException(_wsmanager.CombinedSeverity);
                }
            }
        }
    }
}
