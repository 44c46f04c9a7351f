/*
 * Places annotations for the isometric worker: elevation labels at branch ends, plus positions for
 * component annotations that were already collected. The elevation path runs AnnotateElevations,
 * then ProcessBranchForElevations for each branch, then AnnotateElevation, then PlaceElevation.
 * That last step asks the whitespace manager `_wsmanager` for a free spot and falls back to a
 * default direction when there is none. The `_processedElevations` map of z value to branches is
 * shared across branches, so the order in which branches are visited decides which branch labels a
 * given height. GetOrderedBranch separately splits a branch's component list into ascending and
 * descending runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.AutoCAD.Geometry;
using System.Drawing;
using System.Collections.Specialized;
using System.Reflection;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {


        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            #region Fields
            /// <summary>
            /// No explicit values are given, so the members take the underlying values 0 to 3 in
            /// the order listed.
            /// </summary>
            private enum AnnotationSchemeType
            {
                PropBreakerScheme,
                ElevationScheme,
                PulledPipeScheme,
                RegularScheme
            }
            #endregion


            #region Anno placement per branch
            /// <summary>
            /// Visits one run component and positions each annotation attached to it. `historyComp`
            /// is shared by the caller across a traversal, so each iso component is handled at most
            /// once. The optional predicate narrows which annotations are positioned.
            /// </summary>
            private void FindComponentAnnotationPositions(PipeRunComponent comp, Vector3d layoutDir, IsoModel model, HashSet<IsoComponent> historyComp, Func<IsoComponent, bool> annotations2HandleFunc)
            {
                var isoComp = Util.GetIsoComponent(model, comp, ModelType.Isometric);

                // Components with no iso counterpart are skipped, and so are components already
                // visited, which stops repeated work when a traversal reaches the same component
                // twice.
                if (isoComp == null || historyComp.Contains(isoComp))
                    return;
                // The component is marked as visited before the annotation lookup, so a component
                // with no annotations is also recorded and never looked up again.
                historyComp.Add(isoComp);

                if (!_annoDict.ContainsKey(isoComp))
                    return;

                var compAnnos = _annoDict[isoComp];
                // With a null predicate every annotation on the component is kept; otherwise a
                // filtered copy is made and the dictionary entry is left unchanged.
                if (annotations2HandleFunc != null)
                {
                    compAnnos = compAnnos.Where(a => annotations2HandleFunc(a)).ToList();
                }
                var annosConfig = isoComp.Config.Annotations;

                // work on group annos
                var groupAnnos = FindGroupAnnos(compAnnos);

                // Grouped annotations are positioned together here and then excluded from the
                // per-annotation loop below, so none is placed twice.
                UpdateGroupAnnosPosition(isoComp, groupAnnos, layoutDir);

                // process other annos

                foreach (var anno in compAnnos.Except(groupAnnos))
                {
                    var a = anno.Representation as Annotation;
                    if (a == null)
                        continue;
                    var point = comp.CenterPoint;
                    var style = GetAnnotationLeaderStyle(annosConfig, a.Scheme);
                    // The base point is chosen in this priority: a stored override keyed by
                    // annotation id, then the fitting's End point when the leader style is
                    // ConnectsToNoBend and the component is a Fitting, otherwise the component's
                    // centre point.
                    bool bOverrideBasePoint = _annoBasePtOverrides.ContainsKey(anno.Id);
                    if (bOverrideBasePoint)
                        point = _annoBasePtOverrides[anno.Id];
                    else if (style.LeaderConnectsTo == LeaderConnectsTo.ConnectsToNoBend && comp is Fitting)
                        point = comp.End;
                    // The whitespace manager searches for the annotation position from the chosen
                    // base point, using the leader style, the minimum leader length, the scheme's
                    // positioning and the layout direction.
                    var pos = _wsmanager.GetAnnotationPosition(a, point, isoComp, style, _leaderMin, false, a.Scheme.Positioning, bOverrideBasePoint, layoutDir, m_bUseSASearch);
                }
            }

            /// <summary>
            /// Returns, in their original order, the annotations whose scheme has Grouping set.
            /// Each item's Representation is read as an Annotation.
            /// </summary>
            private List<IsoComponent> FindGroupAnnos(List<IsoComponent> annos)
            {
                List<IsoComponent> result = new List<IsoComponent>();
                foreach (var anno in annos)
                {
                    var a = anno.Representation as Annotation;
                    var scheme = a.Scheme;
                    if (scheme.Grouping)
                        result.Add(anno);
                }
                return result;
            }

            /// <summary>
            /// Never returns null: when the config has no leader style for the scheme, a default
            /// IsoAnnoLeaderStyle is used.
            /// </summary>
            private IsoAnnoLeaderStyle GetAnnotationLeaderStyle(IsoAnnotationConfig annoConfig, IsoAnnoScheme scheme)
            {
                IsoAnnoLeaderStyle style = annoConfig.GetAnnotationLeaderStyle(scheme);
                if (style == null)
                    style = new IsoAnnoLeaderStyle();
                return style;
            }

            /// <summary>
            /// Looks up the leader style named by the config's GroupLeaderStyle; an empty name or a
            /// missing style both yield a default style.
            /// </summary>
            private IsoAnnoLeaderStyle GetAnnotationGroupLeaderStyle(IsoAnnotationConfig annoConfig)
            {
                IsoAnnoLeaderStyle style = null;
                if (!string.IsNullOrEmpty(annoConfig.GroupLeaderStyle))
                    style = annoConfig.GetAnnotationLeaderStyle(annoConfig.GroupLeaderStyle);
                if (style == null)
                    style = new IsoAnnoLeaderStyle();
                return style;
            }
            #endregion


            #region Elevations
            /// <summary>
            /// Adds an annotation to a branch based on the information
            /// provided through the IsoElevationAnnoScheme and the AnnoStyle struct.
            /// </summary>
            /// <param name="annos">Configuration containing Scaling, Annotation Styles, 
            /// Annotation Tags and Leader Styles</param>
            /// <param name="s">Scheme containing Leader Style, Annotation Style and Alignment of the annotation</param>
            /// <param name="style">Struct containing details like block/text name, leader style and 
            /// annotation style</param>
            /// <param name="anno">Annotation which would be added to the IsoModel based on the scheme and anno style. 
            /// This annotation will act as the precursor for all other annotations</param>
            /// <param name="target">Target component - the start component of the branch</param>
            /// <returns>The annotation which has been added to the model</returns>
            private Annotation PlaceElevation(IsoAnnotationConfig annos, IsoElevationAnnoScheme s, AnnoStyle style, Annotation anno, IsoComponent target, out bool IsPlacedProperly)
            {
                // IsPlacedProperly is true only when a skewed block finds a whitespace slot; every
                // other return leaves it false. Null arguments throw ArgumentNullException, and an
                // AnnoStyle that fails IsValid throws ArgumentException.
                if (s == null || anno == null || annos == null || target == null)
                    throw new ArgumentNullException();
                if (!style.IsValid())
                    throw new ArgumentException();
                IsPlacedProperly = false;

                // Without a whitespace manager the annotation is returned unconfigured and
                // unplaced.
                if (_wsmanager == null)
                    return anno;

                PipeRunComponent branchComp = target.Representation as PipeRunComponent; //target is branch start comp
                IsoAnnoStyle annoStyle = annos.GetAnnotationStyle(style.Name);
                if (annoStyle == null || branchComp == null)
                    throw new ArgumentException();

                ResizeBlock rb = annoStyle.ResizeBlock;
                IsoAnnoLeaderStyle leaderStyle = null;
                // A leader style is looked up only when the style carries a leader name, but the
                // lookup uses the scheme's LeaderStyle name; a failed or skipped lookup falls back
                // to a default.
                if (!string.IsNullOrEmpty(style.Leader))
                    leaderStyle = annos.GetAnnotationLeaderStyle(s.LeaderStyle);

                if (leaderStyle == null)
                    leaderStyle = new IsoAnnoLeaderStyle();

                AnnotationText aText = anno as AnnotationText;
                AnnotationBlock aBlock = anno as AnnotationBlock;
                if (anno == null || (aText == null && aBlock == null))
                    throw new ArgumentException();

                // Records the scheme name, scale and arrow flag on the annotation. Blocks then
                // take the resize block, while text takes the MText width limit and the landing
                // settings.
                anno.Attributes[DataService.Scheme] = s.Name;
                anno.Scale = annos.ScaleFactor;
                anno.LeaderArrow = leaderStyle.UseArrow;
                if (aBlock != null)
                {
                    aBlock.ResizeBlock = rb;
                }
                else
                {
                    aText.MaxWidth = annos.MTextWidthLimit;
                    aText.LandingEnabled = leaderStyle.LandingEnabled;
                    aText.LandingDistance = leaderStyle.LandingDistance;
                }


                // Skew alignment is tried only for block annotations with Skewed alignment; text
                // annotations and other alignments go straight to default direction evaluation.
                bool checkAlignment = (s.Alignment == Data.Alignment.Skewed) && (aBlock != null);
                if (checkAlignment)
                {
                    List<Tuple<Point3d, Pair<Vector3d>>> vectorsDictionary = null;
                    // FindAlignments yields candidate points, each paired with a direction and
                    // normal vector, for the target branch.
                    FindAlignments(target, out vectorsDictionary);
                    if (vectorsDictionary != null)
                    {
                        foreach (var v in vectorsDictionary)
                        {
                            Point3d elevationPosition = v.Item1;
                            Pair<Vector3d> dirNormal = v.Item2;
                            // Each candidate is tried on a clone, so failed ApplyAlignment
                            // attempts leave the real annotation's orientation untouched.
                            Annotation a = (Annotation)anno.Clone();
                            if (ApplyAlignment(a, elevationPosition, dirNormal.First, dirNormal.Second) &&
                                IsSpaceAvailable(a, elevationPosition))
                            {
                                // The first candidate that both aligns and fits wins: its point,
                                // vectors and FlipY are copied onto the original annotation, which
                                // is then registered in whitespace so later placements avoid it.
                                anno.Position.Point = elevationPosition;
                                anno.DirectionVector = a.DirectionVector;
                                anno.NormalVector = a.NormalVector;
                                anno.FlipY = a.FlipY;
                                _wsmanager.AddAnnotationToWhiteSpace(target.Representation, anno, elevationPosition);
                                IsPlacedProperly = true;
                                return anno;
                            }
                        }
                    }

                    // if the tags are placed improperly, use the skew align style
                    if (string.IsNullOrEmpty(s.SkewAlignDefaultStyle))
                        return null;

                    // No candidate fit, so a replacement annotation is built from the scheme's
                    // skew-align default style, tag and leader style; a missing default style
                    // makes the whole placement return null.
                    IsoAnnoStyle skewAlignAnnoStyle = annos.GetAnnotationStyle(s.SkewAlignDefaultStyle);
                    var tags = new List<string>();
                    if (!string.IsNullOrEmpty(s.SkewAlignDefaultTag))
                        tags.Add(s.SkewAlignDefaultTag);
                    AnnoStyle skewAlignStyle = new AnnoStyle();
                    // `skewAlignStyle` starts as a default struct with all names null, which
                    // IsValid rejects, so it must be filled by EvaluateStyle before it can pass.
                    if ((!EvaluateStyle(annos, skewAlignAnnoStyle, s.SkewAlignDefaultLeaderStyle, tags, out skewAlignStyle)) || (!skewAlignStyle.IsValid()))
                        return null;

                    // The replacement takes the attribute values stored under the first key of the
                    // original block's attribute map.
                    Annotation skewAnno = CreateAnnotation(skewAlignStyle, tags, ((NameValueCollection)aBlock.AttributeMap).GetValues(0).ToList(), s);
                    if (skewAnno == null)
                        return null;

                    IsoAnnoLeaderStyle skewAlignLeaderStyle = null;
                    if (!string.IsNullOrEmpty(skewAlignStyle.Leader))
                        skewAlignLeaderStyle = annos.GetAnnotationLeaderStyle(s.SkewAlignDefaultLeaderStyle);
                    if (skewAlignLeaderStyle == null)
                        skewAlignLeaderStyle = new IsoAnnoLeaderStyle();

                    aText = skewAnno as AnnotationText;
                    aBlock = skewAnno as AnnotationBlock;
                    if (aText == null && aBlock == null)
                        throw new ArgumentException();

                    skewAnno.Attributes[DataService.Scheme] = s.Name;
                    skewAnno.Scale = annos.ScaleFactor;
                    // The arrow flag still comes from the scheme's leader style, while landing
                    // settings and the recorded leader style name come from the skew-align leader
                    // style.
                    skewAnno.LeaderArrow = leaderStyle.UseArrow;
                    skewAnno.Scheme.LeaderStyle = skewAlignLeaderStyle.Name;
                    skewAnno.Scheme.AnnotationStyle = skewAlignStyle.Name;
                    if (aBlock != null)
                    {
                        aBlock.ResizeBlock = skewAlignAnnoStyle.ResizeBlock;
                    }
                    else
                    {
                        aText.MaxWidth = annos.MTextWidthLimit;
                        aText.LandingEnabled = skewAlignLeaderStyle.LandingEnabled;
                        aText.LandingDistance = skewAlignLeaderStyle.LandingDistance;
                    }

                    // The replacement gets default-direction placement and is returned with
                    // IsPlacedProperly left false.
                    EvaluateDirection(skewAnno, target, Data.Alignment.Default);
                    return skewAnno;
                }
                else
                {
                    EvaluateDirection(anno, target, Data.Alignment.Default);
                    return anno;
                }
            }

            /// <summary>
            /// Immutable set of style names resolved for an annotation: a style name, plus a text
            /// name or a block name, plus an optional leader.
            /// </summary>
            private struct AnnoStyle
            {
                readonly public string Text;
                readonly public string Leader;
                readonly public string Block;
                readonly public string Name;
                public AnnoStyle(string name, string text, string leader, string block)
                {
                    Text = text;
                    Leader = leader;
                    Block = block;
                    Name = name;
                }
                /// <summary>
                /// Valid only when Name is set and exactly one of Text and Block is set. For
                /// example, Text "T" with a null Block is valid, while both set or neither set is
                /// invalid; a default struct is therefore invalid.
                /// </summary>
                public bool IsValid()
                {
                    return !(string.IsNullOrEmpty(Name) || !(string.IsNullOrEmpty(Text) ^ string.IsNullOrEmpty(Block)));
                }
            }

            /// <summary>
            /// Entry point for elevation labels across all branches. `components` limits which
            /// branch-end components may receive a label.
            /// </summary>
            private void AnnotateElevations(IsoAnnotationConfig annos, IsoElevationAnnoScheme s, AnnoStyle style, IEnumerable<Data.Component> components)
            {
                using (IsoTrace trace = new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
                {
                    // When automatic spool splitting is enabled, no elevations are produced.
                    if (Controller.Config.Settings.Split.Auto.SpoolSplit)
                        return;

                    if (annos == null || s == null || components == null)
                        throw new ArgumentNullException();
                    // An invalid style makes this method return quietly, unlike PlaceElevation,
                    // which throws.
                    if (!style.IsValid())
                        return;

                    IEnumerable<IsoComponent> branches = _isoModel.Find(RelationType.StartsAt);
                    // A branch counts as skewed here when it has at least one outgoing Skews
                    // relation; every other branch falls into `modifiedBranches`.
                    IsoComponent[] skewedBranches = branches.Where(b => _isoModel.FromRelations(RelationType.Skews, b).Count() > 0).ToArray();
                    IsoComponent[] modifiedBranches = branches.Except(skewedBranches).ToArray();
                    // Non-skewed branches are processed first, so they claim each elevation in
                    // `_processedElevations` before any skewed branch at the same height.
                    foreach (Data.IsoComponent branch in modifiedBranches)
                    {
                        ProcessBranchForElevations(branch, annos, s, style, components);
                    }

                    // Skewed branches are processed only when Util.IsSkewed confirms it for their
                    // representation.
                    foreach (IsoComponent skewBranch in skewedBranches)
                    {
                        if (Util.IsSkewed(skewBranch.Representation))
                        {
                            ProcessBranchForElevations(skewBranch, annos, s, style, components);
                        }
                    }
                }
            }

            /// <summary>
            /// Builds, places and records one elevation label for a branch end at `zValue`. Returns
            /// true when the label was kept, and false when the text is empty, creation or
            /// placement fails, or the model rejects it.
            /// </summary>
            private bool AnnotateElevation(IsoAnnotationConfig annos, IsoElevationAnnoScheme s, AnnoStyle style, PipeRunComponent branchComp, double zValue)
            {
                string text = String.Empty;
                IsoComponent isoBranch = Util.GetIsoComponent(_isoModel, branchComp);
                // The scheme format is filled with the Z field formatted from `zValue`; a format
                // that evaluates to empty text yields no label.
                EvaluateText(s.Format, new ArrayList { FormatField(Z, zValue) }.ToArray(), out text);
                if (string.IsNullOrEmpty(text))
                    return false;

                Annotation anno = CreateAnnotation(s, style, text);
                if (anno == null)
                    return false;

                bool IsPlacedProperly = false;
                anno = PlaceElevation(annos, s, style, anno, isoBranch, out IsPlacedProperly);
                if (anno == null)
                    return false;
                // The placed annotation is wrapped in an IsoComponent that shares the branch's
                // config.
                IsoComponent annoComp = new IsoComponent(anno) { Config = isoBranch.Config };
                if (m_addToModel)
                {
                    if (annoComp != null && _isoModel.Add(annoComp))
                    {
                        // If the AnnotatedBy relation cannot be made, the annotation is removed
                        // again, so no unrelated annotation stays in the model.
                        if (!_isoModel.Relate(RelationType.AnnotatedBy, isoBranch, annoComp))
                        {
                            _isoModel.Remove(annoComp);
                            return false;
                        }
                        else
                        {
                            // Only labels that did not get a whitespace slot are passed to
                            // AddtoDict together with their branch.
                            if (!IsPlacedProperly)
                            {
                                AddtoDict(isoBranch, annoComp);
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    // When model insertion is off, the label is still handled and counts as
                    // success without being added or related.
                    if (!IsPlacedProperly)
                    {
                        AddtoDict(isoBranch, annoComp);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Checks the branch's two ends, first the first component at the Start z and then the
            /// last component at the End z, and labels each end's height unless a connected branch
            /// already shows it.
            /// </summary>
            private void ProcessBranchForElevations(IsoComponent isoBranch, IsoAnnotationConfig annos, IsoElevationAnnoScheme s, AnnoStyle style, IEnumerable<Data.Component> components)
            {
                Branch branch = (Branch)isoBranch.Model;
                //Check only the start and end of the branch
                PipeRunComponent branchComp = branch.Components.FirstOrDefault();
                Data.IsoPoint3d branchEnd = branch.Start;
                double zValue = branchEnd.Point.Z;
                const int k_Max = 2;
                // The counter advances at the bottom; after each pass the component and z are
                // switched to the branch end, so pass 0 handles the start and pass 1 handles the
                // end.
                for (int checkEnd = 0; checkEnd < k_Max; )
                {
                    // An end is labelled only when its component is in the requested scope.
                    if (components.Contains(branchComp)) //Check if prsented component scope requests elevation.
                    {
                        // The key check uses DoubleComparer, so heights that compare equal under
                        // it count as already processed.
                        if (!(_processedElevations.Keys.Contains(zValue, Data.DoubleComparer.Default))) // Not processed yet.
                        {
                            //Never been processed yet in this iteration of the process.
                            if (AnnotateElevation(annos, s, style, branchComp, zValue))
                                _processedElevations.Add(zValue, new List<IsoComponent> { isoBranch });
                        }
                        else //Base of branch/ end of branch is close to previously processed branch and the elevation 
                        {    //is the same. Check if the branch has the same z value.
                            // The existing key is reused so that all branches at one height
                            // collect under a single entry. For example, a key of 100.0 absorbs a
                            // fuzzily equal 100.0000001.
                            zValue = _processedElevations.Keys.FirstOrDefault(k => Util.FuzzyEqual(k, zValue));
                            if (!(_processedElevations[zValue].Contains(isoBranch)))
                            {
                                bool AnnotateElevationForWholeBranch = true;
                                foreach (IsoComponent isoProcessedBranch in _processedElevations[zValue])
                                {
                                    // A branch directly related in either direction to one already
                                    // labelled at this height gets no second label.
                                    if (_isoModel.FindRelations(isoBranch, isoProcessedBranch).Count() > 0 ||
                                        _isoModel.FindRelations(isoProcessedBranch, isoBranch).Count() > 0)
                                    {
                                        AnnotateElevationForWholeBranch = false;
                                        break;
                                    }

                                    // GetBranchesInBetween collects the branches between this
                                    // branch and the labelled one. If every connection point on
                                    // all of them sits at this height, the label is suppressed. An
                                    // empty list also suppresses it, because All is true for no
                                    // elements.
                                    List<IsoComponent> processedBranches = Util.GetBranchesInBetween(isoBranch, isoProcessedBranch, _isoModel);
                                    if (processedBranches.All(b => b.Model.ConnectionPoints.Select(p => p.Point.Z).All(d => Util.FuzzyEqual(d, zValue))))
                                    {
                                        AnnotateElevationForWholeBranch = false;
                                        break;
                                    }
                                }
                                //Annotate the entire Branch.
                                if (AnnotateElevationForWholeBranch)
                                {
                                    // Reached only when no labelled branch at this height is
                                    // related or linked by a level path; the branch is recorded
                                    // only if its label succeeds.
                                    if (AnnotateElevation(annos, s, style, branchComp, zValue))
                                        _processedElevations[zValue].Add(isoBranch);

                                }
                            }
                        }
                    }
                    ++checkEnd;
                    branchComp = branch.Components.LastOrDefault();
                    branchEnd = branch.End;
                    zValue = branchEnd.Point.Z;
                }
            }
            #endregion




            #region Helper methods
            /// <summary>
            /// Evaluates if the point is actually a valid point in the white space and that 
            /// there is sufficient free whitespace for the annotation to be added
            /// </summary>
            /// <param name="anno">The annotation undergoing evaluation</param>
            /// <param name="point">The point undergoing whitespace evaluation</param>
            /// <returns></returns>
            private bool IsSpaceAvailable(Annotation anno, Point3d point)
            {
                // Reports no space when there is no whitespace manager; otherwise the manager
                // decides whether the annotation fits at the point.
                if (_wsmanager == null)
                    return false;
                return _wsmanager.IsSpaceAvailable(anno, point);
            }
            #endregion

            #region Segments
            /// <summary>
            /// Gets the components, that make up a branch, in order and classified to end connection or not
            /// </summary>
            /// <param name="BranchComps">All the range of PipeRunComponts for that belong to that branch</param>
            /// <returns>Returns a Dictionary with key 1 or -1 indicating increasing of decreasing order of the components making up the branch</returns>
            private Dictionary<int, List<PipeRunComponent>> GetOrderedBranch(List<PipeRunComponent> BranchComps)
            {
                // Keys are 1 for a list in increasing sequence order and -1 for a list reversed
                // into it. Null or empty input returns an empty dictionary.
                Dictionary<int, List<PipeRunComponent>> OrderedDictionary = new Dictionary<int, List<PipeRunComponent>>();
                if (BranchComps == null || BranchComps.Count == 0)
                    return OrderedDictionary;

                //Case 1: If the first PipeRunComp is an end connection and the list has more than 1 element, 
                //a. If last comp is not an end connection then the Branch components list is in 
                //increasing order of Sequence ranges and wont need to be reversed
                //b. If last comp is an end connection then the Branch components list is in 
                //decreasing order of Sequence ranges and the  Branch component list will be reversed so that 
                //the sequence range numbers will be in increasing order 
                if (Util.IsEndConnection(BranchComps.FirstOrDefault()) && !Util.IsEndConnection(BranchComps.LastOrDefault()))
                {
                    // The key 1 list is a copy, so callers can change it without touching the
                    // input.
                    OrderedDictionary.Add(1, new List<PipeRunComponent>(BranchComps));
                    return OrderedDictionary;
                }
                else if (!Util.IsEndConnection(BranchComps.FirstOrDefault()) && Util.IsEndConnection(BranchComps.LastOrDefault()))
                {
                    // The reversed list is a copy; the input order is left unchanged.
                    List<PipeRunComponent> ReorderedBranchComps = new List<PipeRunComponent>(BranchComps);
                    ReorderedBranchComps.Reverse();
                    OrderedDictionary.Add(-1, ReorderedBranchComps);
                    return OrderedDictionary;
                }
                else
                {
                    //Doesnot start or end in an endconnection so we need to find out the longest pipe 
                    //and split the order up by it
                    Pipe LongestPipe = null;
                    // Used when both ends, or neither end, are end connections. The longest Pipe
                    // is found with a strict comparison, so the first of equally long pipes wins.
                    double MaximumLength = double.MinValue;
                    foreach (PipeRunComponent comp in BranchComps)
                    {
                        if (comp is Pipe)
                        {
                            if (comp.Length > MaximumLength)
                            {
                                MaximumLength = comp.Length;
                                LongestPipe = (Pipe)comp;
                            }
                        }
                    }
                    if (LongestPipe != null)
                    {
                        // Splits at the longest pipe. For input A, B, P, C, D with P longest at
                        // index 2, key 1 gets A, B and key -1 gets D, C, P. If the longest pipe is
                        // first, the key 1 list is empty.
                        int LongestPipeIndex = BranchComps.IndexOf(LongestPipe);
                        if (LongestPipeIndex >= 0 && LongestPipeIndex < BranchComps.Count)
                        {
                            List<PipeRunComponent> IncreasingRangeList = new List<PipeRunComponent>();
                            List<PipeRunComponent> DecresingRangeList = new List<PipeRunComponent>();
                            for (int index = 0; index < BranchComps.Count; index++)
                            {
                                // The longest pipe itself goes to the descending list, and
                                // Insert(0) reverses that part as it is built.
                                if (index < LongestPipeIndex)
                                    IncreasingRangeList.Add(BranchComps[index]);
                                else
                                    DecresingRangeList.Insert(0, BranchComps[index]);
                            }
                            OrderedDictionary.Add(1, IncreasingRangeList);
                            OrderedDictionary.Add(-1, DecresingRangeList);
                        }
                        else
                        {
                            OrderedDictionary.Add(1, new List<PipeRunComponent>(BranchComps));
                        }
                    }
                    else
                    {
                        // With no pipes, the whole branch is kept in its given order under key 1.
                        OrderedDictionary.Add(1, new List<PipeRunComponent>(BranchComps));
                    }
                }
                return OrderedDictionary;
            }

            #endregion
        }
    }
}
