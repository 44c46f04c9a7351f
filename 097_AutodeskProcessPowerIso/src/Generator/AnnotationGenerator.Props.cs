/*
 * Places property annotations on iso model components and computes alignment data for annotations.
 * AnnotatePropBreaks, AnnotatePropChanges and AnnotatePropLimits share one pattern. Each first
 * intersects the incoming components with those matched by its scheme's filter. It then fetches
 * the topological graph and passes its first vertex to a helper that walks it. Breaks and changes
 * attach the resulting annotations through AppendAnnotation and record them with AddtoDict.
 * FindAlignments builds (point, (direction, normal)) tuples from dimension extension lines and
 * branches, and ApplyAlignment orients an annotation from a direction and normal of that kind.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;

using QuickGraph;
using QuickGraph.Algorithms;
using QuickGraph.Algorithms.Observers;

using Autodesk.AutoCAD.Geometry;

using System.Diagnostics.CodeAnalysis;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;

using xInt32s = System.Collections.Generic.IEnumerable<int>;
using xDims = System.Collections.Generic.IEnumerable<Autodesk.ProcessPower.Iso.Data.Dimension>;

using QGV = System.Collections.Generic.IEnumerable<Autodesk.ProcessPower.Iso.Data.IsoComponent>;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            /// <summary>
            /// Works in two stages. Components in sub_comps each get a label in the default style.
            /// Each pair in pair_tags gets one break annotation in `style` at their shared
            /// connection point, with the two words of s.Tag as context.
            /// </summary>
            private void AnnotatePropBreaks(IsoAnnotationConfig annos, IsoPropBreakerAnnoScheme s, AnnoStyle style, IEnumerable<IsoComponent> components, double scale)
            {
                using (var t = new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
                {
                    // Invalid arguments throw, whereas a missing default style, a null _wsmanager
                    // or an unresolved style below only returns with nothing annotated.
                    if (!style.IsValid() || string.IsNullOrEmpty(s.Tag) || string.IsNullOrEmpty(style.Block) || annos == null)
                        throw new ArgumentException();

                    if (string.IsNullOrEmpty(s.DefaultAnnotationStyle) || _wsmanager == null)

                        return;

                    var e = annos.GetAnnotationStyle(s.DefaultAnnotationStyle);

                    if (e == null)

                        return;

                    var prof = default(AnnoStyle);

                    // Holds the default style tag when one is set, and is used both to resolve
                    // prof and as context for every per-component label.
                    var defcontext_list = new List<string>();

                    if (!string.IsNullOrEmpty(s.DefaultStyleTag))

                        defcontext_list.Add(s.DefaultStyleTag);

                    // prof is only usable after EvaluateStyle succeeds and yields a valid style,
                    // so either failure ends the method.
                    if (!EvaluateStyle(annos, e, s.DefaultLeaderStyle, defcontext_list, out prof) || !prof.IsValid())

                        return;


                    var tag = s.Tag;

                    // Split(null) splits on whitespace and keeps empty entries, so "A B" gives two
                    // words, but "A" or "A  B" (two spaces) gives a different count and throws.
                    var tags = tag.Split(null);

                    if (tags.Count() != 2)

                        throw new ArgumentException();


                    var leader = default(IsoAnnoLeaderStyle);

                    if (!string.IsNullOrEmpty(style.Leader))

                        leader = annos.GetAnnotationLeaderStyle(s.LeaderStyle);

                    // A default-constructed leader style stands in when none was found, so the
                    // property reads on leader2 further down never see null.
                    if (leader == null)

                        leader = new IsoAnnoLeaderStyle();


                    var leader2 = default(IsoAnnoLeaderStyle);

                    if (!string.IsNullOrEmpty(prof.Leader))

                        leader2 = annos.GetAnnotationLeaderStyle(s.DefaultLeaderStyle);

                    if (leader2 == null)

                        leader2 = new IsoAnnoLeaderStyle();


                    // Intersect is lazy and distinct, so a component listed twice is handled once,
                    // and only components the scheme's filter also matches stay.
                    components = components.Intersect(_isoModel.FilterComponents(s));

                    var graph = _isoModel.GetGraph(RelationType.Topological);

                    var pairs_collectior = new List<IsoComponent>();

                    var pairs = new List<Pair<IsoComponent>>();

                    var field = s.Field;

                    // The walk starts at the first vertex with both neighbour arguments null. An
                    // empty graph leaves pairs empty, and the method returns at the next check.
                    if (graph.VertexCount > 0)

                        AnnotatePropBreak(graph, components, field, graph.Vertices.ElementAt(0), null, null, ref pairs_collectior, ref pairs);

                    if (pairs.Count <= 0)

                        return;

                    var pair_tags = default(List<Pair<IsoComponent>>);

                    var sub_comps = default(List<IsoComponent>);

                    // pair_tags feeds the break labels at shared points and sub_comps feeds the
                    // per-component labels below.
                    FilterSpecPairs(field, pairs, out pair_tags, out sub_comps);

                    foreach (IsoComponent comp in sub_comps)
                    {
                        var target = comp.Representation as PipeRunComponent;

                        // Placeholders are skipped before their field attribute is read.
                        if (Util.IsPlaceHolder(comp.Representation))

                            continue;

                        var value = target.Attributes[field];


                        // The component's value for the scheme field is the only text argument.
                        var anno = CreateAnnotation(prof, defcontext_list, new List<string>() { value }, s);

                        if (anno != null)
                        {
                            anno.LeaderStyle = prof.Leader;

                            anno.Attributes[DataService.Scheme] = s.Name;

                            anno.Scale = annos.ScaleFactor;

                            anno.Scheme.LeaderStyle = leader2.Name;

                            var atext = anno as AnnotationText;

                            var ablock = anno as AnnotationBlock;

                            // Blocks take the resize flag from the default annotation style, while
                            // text takes the MText width limit and the landing settings of
                            // leader2.
                            if (ablock != null)
                            {
                                ablock.ResizeBlock = e.ResizeBlock;
                            }
                            else
                            {
                                atext.MaxWidth = annos.MTextWidthLimit;

                                anno.LandingEnabled = leader2.LandingEnabled;

                                anno.LandingDistance = leader2.LandingDistance;
                            }

                            EvaluateDirection(anno, comp, s.Alignment);

                            // AppendAnnotation attaches the annotation to the component, and
                            // AddtoDict records the returned object under that component; the same
                            // two-step pattern recurs below.
                            var aob = AppendAnnotation(comp, anno);

                            AddtoDict(comp, aob);
                        }
                    }

                    var vplane = _isoModel.ViewPlane;


                    foreach (var pair in pair_tags)
                    {
                        var comp1 = pair.First;
                        var comp2 = pair.Second;

                        var value1 = string.Empty;
                        var value2 = string.Empty;

                        var target1 = comp1.Representation as PipeRunComponent;
                        value1 = target1.Attributes[field];

                        var target2 = comp2.Representation as PipeRunComponent;
                        value2 = target2.Attributes[field];

                        // Point3dComparer finds the connection points the two components share.
                        // Pairs that do not touch are skipped, and with several common points only
                        // the first is used.
                        var pts = target1.GetConnectionPoints().Intersect(target2.GetConnectionPoints(), new Point3dComparer());

                        if (pts.Count() <= 0)

                            continue;

                        var pt = pts.ElementAt(0);


                        // Vectors from the shared point to each centre point. A vector is zero
                        // when the centre coincides with the point.
                        var cmp1 = target1.CenterPoint - pt;
                        var cmp2 = target2.CenterPoint - pt;

                        // Requires roll flipping
                        var isroll = true;

                        // isroll stays true only when neither vector has a visible projection in
                        // the view plane. In that case no break annotation is made for the pair.
                        var flip = false;

                        // The first component decides flip when its vector projects to a non-zero
                        // 2D vector.
                        if (!cmp1.IsZeroLength())
                        {
                            var p1 = cmp1.Convert2d(vplane);

                            if (!p1.IsZeroLength())
                            {
                                isroll = false;

                                // GetAngleTo gives an unsigned angle in [0, π], so angle_d < 0
                                // means comp1 lies right of the point. For example, p1 = (1,0)
                                // gives angle 0 and angle_d = -π/2, so flip. p1 = (-1,0) gives
                                // angle_d = π/2, so no flip. p1 = (0,1) flips through the Y-axis
                                // test, and (0,-1) does not.
                                var angle = p1.GetAngleTo(Vector2d.XAxis);
                                var angle_d = angle - (Math.PI / 2);

                                if (p1.IsCodirectionalTo(Vector2d.YAxis) || Util.FuzzyZero(angle_d) == false && angle_d < 0)

                                    flip = true;
                            }
                        }

                        // Only tried when comp1 gave no direction, and mirrored: flip when comp2
                        // lies left (angle_d > 0) or points straight down. Either way flip means
                        // comp1 is on the right.
                        if (isroll == true && cmp2.IsZeroLength() == false)
                        {
                            var p2 = cmp2.Convert2d(vplane);

                            if (p2.IsZeroLength() == false)
                            {
                                isroll = false;

                                var angle = p2.GetAngleTo(Vector2d.XAxis);
                                var angle_d = angle - (Math.PI / 2);

                                if (Util.FuzzyZero(angle_d) == false && angle_d > 0
                                    || p2.IsCodirectionalTo(-Vector2d.YAxis))

                                    flip = true;
                            }
                        }

                        // Each value is formatted alone through s.Format and wrapped at
                        // WordWrapLimit. Both texts must be non-empty for the pair to be labelled.
                        if (isroll == false)
                        {
                            var text = string.Empty;

                            var argsvalues1 = new System.Collections.ArrayList() { value1 };

                            EvaluateText(s.Format, argsvalues1.ToArray(), out text);

                            text = FormatText(text, s.WordWrapLimit);


                            var text2 = string.Empty;

                            var argsvalues2 = new System.Collections.ArrayList() { value2 };

                            EvaluateText(s.Format, argsvalues2.ToArray(), out text2);

                            text2 = FormatText(text2, s.WordWrapLimit);


                            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text2))
                            {
                                var defdir = style;

                                // Reverse returns a new sequence, so tags stays in order for the
                                // next pair. Only the context words swap; the texts stay in comp1,
                                // comp2 order.
                                var pipe_spec = flip ? tags.Reverse() : tags;

                                var anno = CreateAnnotation(defdir, new List<string>(pipe_spec), new List<string>() { text, text2 }, s);

                                if (anno != null)
                                {
                                    // Break labels use the scale parameter, while per-component
                                    // labels above use annos.ScaleFactor.
                                    anno.Scale = scale;

                                    EvaluatePropBreakerDirection(anno, comp1, comp2);

                                    // The position is set after direction evaluation, to the
                                    // shared connection point.
                                    anno.Position.Point = pt;

                                    // The owner is comp2 when comp1 is a Pipe, and comp1
                                    // otherwise, whatever comp2 is.
                                    var coco = comp2;

                                    if (target1 is Pipe && target2 is Pipe)
                                        coco = comp2;

                                    else
                                        coco = target1 is Pipe ? comp2 : comp1;

                                    var aob = AppendAnnotation(coco, anno);

                                    anno.FlipX = false;

                                    AddtoDict(coco, aob);

                                    // Keyed by the appended object's id, this records the
                                    // connection point as the annotation's base point.
                                    _annoBasePtOverrides[aob.Id] = pt;
                                }
                            }
                        }
                    }

                    return;
                }
            }

            /// <summary>
            /// Unlike breaks, the text comes from the tag keys the graph walk collects into dict,
            /// not from formatting field values here.
            /// </summary>
            private void AnnotatePropChanges(IsoPropChangeAnnoScheme s, AnnoStyle style, IEnumerable<IsoComponent> components)
            {
                using (var t = new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
                {
                    if (!style.IsValid())

                        throw new ArgumentException();


                    components = components.Intersect(_isoModel.FilterComponents(s));

                    // Drops components that carry only a SUB-COMPONENT attribute. Those with
                    // MAIN-COMPONENT, or with neither attribute, stay.
                    components = components.Where(c =>
                    {
                        return (c.Model.Attributes["MAIN-COMPONENT"] != null)
                        || (c.Model.Attributes["MAIN-COMPONENT"] == null && c.Model.Attributes["SUB-COMPONENT"] == null);
                    });

                    var graph = _isoModel.GetGraph(RelationType.Topological);

                    var pairs = new List<IsoComponent>();

                    if (graph.VertexCount > 0)
                    {
                        var dict = new Dictionary<string, List<IsoComponent>>();

                        AnnotatePropChange(graph, components, s, style, graph.Vertices.ElementAt(0), null, null, dict, ref pairs);

                        // With two or more distinct tags, every component in every group is
                        // annotated with its own group's key.
                        if (dict.Count > 1)
                        {
                            foreach (var pair in dict)

                                pair.Value.ForEach(action: c => AddtoDict(c, AppendAnnotation(c, CreateAnnotation(s, style, pair.Key))));

                            return;
                        }

                        // With one group, it gets a single annotation on its first component whose
                        // class name is Pipe (any case), or else its first component. An empty
                        // dict yields a default pair whose null key skips this.
                        var d = dict.FirstOrDefault();

                        if (string.IsNullOrEmpty(d.Key) == false)
                        {
                            var tag = d.Key;

                            var main = d.Value.FirstOrDefault(c => { return string.Compare(c.Model.ClassName, "Pipe", true) == 0; }) ?? d.Value.FirstOrDefault();

                            var anno = CreateAnnotation(s, style, tag);

                            if (anno != null && main != null)
                            {
                                var aob = AppendAnnotation(main, anno);

                                AddtoDict(main, aob);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// An invalid style returns silently here, where the other two schemes throw. All
            /// placement is left to the graph walk.
            /// </summary>
            private void AnnotatePropLimits(IsoPropLimitScheme s, AnnoStyle style, IEnumerable<IsoComponent> components)
            {
                using (var t = new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
                {
                    if (!style.IsValid())

                        return;


                    components = components.Intersect(_isoModel.FilterComponents(s));

                    var graph = _isoModel.GetGraph(RelationType.Topological);

                    var pairs = new List<IsoComponent>();

                    if (graph.VertexCount > 0)

                        AnnotatePropLimit(graph, components, s, style, graph.Vertices.ElementAt(0), null, null, ref pairs);
                }
            }

            /// <summary>
            /// Returns false without touching the annotation when either vector is zero or the
            /// direction vanishes in the view plane. Otherwise it stores unit vectors and returns
            /// true.
            /// </summary>
            private bool ApplyAlignment(Annotation anno, Point3d point, Vector3d direction, Vector3d normal)
            {
                if (anno == null)

                    throw new ArgumentNullException();

                var view = _isoModel.ViewDirection;

                if (direction.IsZeroLength() || normal.IsZeroLength())

                    return false;

                // Turns the normal toward the view direction's side, so a normal with a negative
                // dot product is reversed.
                if (normal.DotProduct(view) < 0.0)

                    normal = normal.Negate();


                var imgtr = _isoModel.ViewPlane;

                var dir = direction.Convert2d(imgtr);

                if (dir.IsZeroLength())

                    return false;


                // The unsigned angle exceeds 90° when the projected direction points into the left
                // half. For example, (-1, 0.2) gives about 169°, which sets FlipY and reverses the
                // direction. An exactly vertical direction gives b = 0 and is left unchanged.
                var a = dir.GetAngleTo(Vector2d.XAxis);
                var b = a - (Math.PI / 2);

                if (Util.FuzzyZero(b) == false && b > 0)
                {
                    anno.FlipY = true;

                    direction = direction.Negate();
                }

                anno.NormalVector = normal.GetNormal();

                anno.DirectionVector = direction.GetNormal();

                return true;
            }

            /// <summary>
            /// Throws when target is null or is not represented by a PipeRunComponent. It returns
            /// an empty list when the target has no related branches.
            /// </summary>
            private void FindAlignments(IsoComponent target, out List<Tuple<Point3d, Pair<Vector3d>>> alignments)
            {
                if (target == null)

                    throw new ArgumentNullException();

                alignments = new List<Tuple<Point3d, Pair<Vector3d>>>();

                var tgt = target.Representation as PipeRunComponent;

                if (tgt == null)

                    throw new ArgumentNullException();


                var tgt_pt = tgt.CenterPoint;


                var tgt_brs = _isoModel.FindRelated(RelationType.Branching, target).Select(b => b.Representation).OfType<Branch>();

                if (tgt_brs.Count() <= 0)

                    return;


                var tgt_dims = _isoModel.FindRelated(RelationType.Dimensional, target).Select(d => d.Representation).OfType<Dimension>();


                var matched_tgt_brs = new List<Branch>();

                // The view's Y axis mapped back into model coordinates. Candidate directions
                // parallel to it are rejected in both loops.
                var launch_dir = Vector3d.YAxis.TransformBy(_isoModel.ViewTransform.Inverse());


                // Only dimensions that start or end at the target's centre point, with that side's
                // extension line not suppressed, contribute. Start is tested first, so a dimension
                // matching at both ends uses its start only.
                foreach (var dim in tgt_dims)
                {
                    var suppressed = dim.ExtensionLinesSupressStatus;

                    var explns = dim.ExtensionLines;

                    if (suppressed[0] == false && dim.Start.Point.IsEqualTo(tgt_pt) == true)
                    {
                        // Start

                        var expln = explns[0];

                        var expln_dir = expln.Direction;

                        if (expln_dir.IsZeroLength())

                            continue;


                        // OrthoProjectTo removes the part along the view direction, giving zero
                        // when the extension line runs straight into the view.
                        var expln_dir_row = expln_dir.OrthoProjectTo(_isoModel.ViewDirection);

                        if (expln_dir_row.IsZeroLength() || Util.IsApproxParallelTo(expln_dir_row, launch_dir))

                            continue;


                        // A branch parallel to this extension line is marked as matched, so the
                        // branch loop below does not add a second alignment for it.
                        var matched_tgt_br = tgt_brs.Where(b => Util.IsApproxParallelTo(b.XAxis, expln_dir)).FirstOrDefault();

                        if (matched_tgt_br != null)

                            matched_tgt_brs.Add(matched_tgt_br);

                        // Stores the extension line's end point, its unprojected direction and the
                        // dimension's normal.
                        alignments.Add(Tuple.Create(expln.EndPoint, Pair.Create(expln_dir, dim.NormalVector)));
                    }
                    else if (suppressed[1] == false && dim.End.Point.IsEqualTo(tgt_pt) == true)
                    {
                        // End

                        var expln = explns[1];

                        var expln_dir = expln.Direction;

                        if (expln_dir.IsZeroLength())

                            continue;


                        var expln_dir_row = expln_dir.OrthoProjectTo(_isoModel.ViewDirection);

                        if (expln_dir_row.IsZeroLength() || Util.IsApproxParallelTo(expln_dir_row, launch_dir))

                            continue;


                        var matched_tgt_br = tgt_brs.Where(b => Util.IsApproxParallelTo(b.XAxis, expln_dir)).FirstOrDefault();

                        if (matched_tgt_br != null)

                            matched_tgt_brs.Add(matched_tgt_br);

                        alignments.Add(Tuple.Create(expln.EndPoint, Pair.Create(expln_dir, dim.NormalVector)));
                    }
                }


                // Unmatched branches are filtered by their projected axis, but the stored
                // direction is tgt_pt minus the far endpoint. For example, centre (0,0,0) with a
                // branch from (0,0,0) to (5,0,0) gives (-5,0,0).
                foreach (var tgt_br in tgt_brs)
                {
                    var tgt_br_dir = tgt_br.XAxis;

                    if (matched_tgt_brs.Contains(tgt_br) || tgt_br_dir.IsZeroLength())

                        continue;


                    tgt_br_dir = tgt_br_dir.OrthoProjectTo(_isoModel.ViewDirection);

                    if (tgt_br_dir.IsZeroLength() || Util.IsApproxParallelTo(tgt_br_dir, launch_dir))

                        continue;


                    var diff = tgt_br.Start.Point.IsEqualTo(tgt_pt) ? tgt_br.End.Point : tgt_br.Start.Point;

                    alignments.Add(Tuple.Create(tgt_pt, Pair.Create(tgt_pt - diff, tgt_br.NormalVector)));
                }
            }
        }
    }
}
