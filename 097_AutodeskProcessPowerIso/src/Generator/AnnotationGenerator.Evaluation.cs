/*
 * Styles the pre-generated annotation components of an isometric model and then sets their
 * orientation and placement. EvaluateAnnotations picks the insulation-symbol annotations and finds
 * the first component scheme that includes each one. It writes leader style, scheme name, scale
 * and block or text settings to every model-type view. Then, for the representation only, it finds
 * the LEADER parent, positions and orients the annotation with EvaluateDirection, and registers it
 * with _wsmanager and AddtoDict. ApplySchemeSettings does similar work for a scheme applied to a
 * set of components. The remaining methods compute direction vectors, recenter anchored
 * annotations, resolve group styles and measure MText line spacing once.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            /// <summary>
            /// Works through the annotation components in order and writes the scheme name, the
            /// config scale and the leader arrow flag to both representation and model. Block
            /// annotations also get a resize block; text annotations get a width limit and landing
            /// settings. When evaluate and m_addToModel are both set, each one is oriented against
            /// its LEADER parent and recorded through AddtoDict. Throws ArgumentException when
            /// either view is not an Annotation, when there is no LEADER parent, or when the parent
            /// is not a PipeRunComponent.
            /// </summary>
            private void ApplySchemeSettings(IsoAnnotationConfig annos, IEnumerable<IsoComponent> components, IsoAnnoScheme sch, AnnoStyle style, bool evaluate)
            {
                // Holds the previously processed annotation so each later one can be linked to it
                // by a GROUP relation. For components A, B and C this yields the relations (B, A)
                // and (C, B), and none for A.
                IsoComponent comp = null;
                // Group schemes resolve a resize block per component from its style marker
                // attribute inside the loop. Other schemes use one block for all components,
                // resolved from style.Name before the loop.
                bool bgrpScheme = sch is IsoGroupAnnoScheme;
                ResizeBlock rzblock = default(ResizeBlock);
                IsoAnnoLeaderStyle lstyle = null;
                // When the scheme names no leader style, or the config lookup returns null, a
                // default IsoAnnoLeaderStyle is used, so lstyle is never null below.
                if (!string.IsNullOrEmpty(sch.LeaderStyle))
                {
                        lstyle= annos.GetAnnotationLeaderStyle(sch.LeaderStyle);
                }
                if (lstyle == null)
                    lstyle = new IsoAnnoLeaderStyle();


                // Read once here because the arrow flag is the same for every component in the
                // scheme.
                bool bUseArrow = lstyle.UseArrow;
                if (!bgrpScheme)
                {
                    var annoStyle = annos.GetAnnotationStyle(style.Name);
                    // Only assigned for non-group schemes; for group schemes rzblock keeps its
                    // default until the first component sets it.
                    rzblock = annoStyle.ResizeBlock;
                }

                double scale = annos.ScaleFactor;
                // Components whose Model is not an Annotation are skipped silently, but for the
                // ones kept the Representation must also be an Annotation or the method throws.
                foreach (var isoc in components.Where(c => c.Model is Annotation))
                {
                    if (comp != null && m_addToModel)
                        _isoModel.AddRelation(new Relation<IsoComponent>(isoc,comp, RelationType.GROUP));
                    comp = isoc;

                    Annotation rep = isoc.Representation as Annotation;
                    Annotation model = isoc.Model as Annotation;
                    if (rep == null || model == null)
                        throw new System.ArgumentException();

                    rep.Attributes[DataService.Scheme] = sch.Name;
                    model.Attributes[DataService.Scheme] = sch.Name;
                    rep.Scale = scale;
                    model.Scale = scale;

                    if (bgrpScheme)
                    {
                        // The style name comes from the representation's STYLEMARKER attribute, so
                        // each member of a group can carry its own resize block.
                        string anostyle = rep.Attributes[STYLEMARKER];
                        var style1 = annos.GetAnnotationStyle(anostyle);
                        rzblock = style1.ResizeBlock;
                    }

                    // Any representation that is not an AnnotationBlock is treated as
                    // AnnotationText. The width limit and landing values are set only on the
                    // representation, not on the model.
                    if (rep is AnnotationBlock)
                    {
                        (rep as AnnotationBlock).ResizeBlock = rzblock;
                        (model as AnnotationBlock).ResizeBlock = rzblock;
                    }
                    else
                    {
                        (rep as AnnotationText).MaxWidth = annos.MTextWidthLimit;
                        rep.LandingEnabled = lstyle.LandingEnabled;
                        rep.LandingDistance = lstyle.LandingDistance;
                    }

                    rep.LeaderArrow = bUseArrow;
                    model.LeaderArrow = bUseArrow;

                    // Orientation and parent bookkeeping happen only when the caller asks for
                    // evaluation and components are being added to the model.
                    if (evaluate && m_addToModel)
                    {
                        var parentset = _isoModel.FindRelated(RelationType.LEADER, isoc);
                        if (parentset.Count() <= 0)
                            throw new System.ArgumentException();
                        // Only the first LEADER-related component is used as the parent; any
                        // others are ignored.
                        IsoComponent parent = parentset.ElementAt(0);

                        PipeRunComponent prc = parent.Representation as PipeRunComponent;
                        if (prc == null)
                            throw new System.ArgumentException();

                        EvaluateDirection(rep, parent, sch.Alignment);

                        AddtoDict(parent, isoc);
                    }

                }
            }
            /// <summary>
            /// Basically, you have a set of annotations pre generated, their directions will be evaluated, 
            /// their look overridden by the schemeformat, and finally the model will be evalauted for conflicts
            /// (if it finds a whitespace to put a text).
            /// </summary>
            private void EvaluateAnnotations()
            {
                // The trace object wraps the whole evaluation and is disposed when the method
                // leaves, including on exceptions.
                using (IsoTrace trace = new IsoTrace(Controller, System.Reflection.MethodBase.GetCurrentMethod()))
                {
                    // Only annotations whose model class name is INSULATION-SYMBOL are handled by
                    // this pass.
                    IEnumerable<IsoComponent> isoComps = _isoModel.Components.Where(c => (c.Model is Annotation && c.Model.ClassName == "INSULATION-SYMBOL"));

                    // Read once; when set, block attribute values and text content are converted
                    // to upper case.
                    bool bUpcase = base.Controller.Config.Settings.Output.ForceUpcase;

                    foreach (var isoc in isoComps)
                    {
                        // Components without a config are skipped. Each remaining component uses
                        // its own annotation config and scale factor.
                        if (isoc.Config == null)
                            continue;
                        IsoAnnotationConfig annoconfig = isoc.Config.Annotations;
                        // Only component schemes are considered. Because FirstOrDefault takes the
                        // first scheme whose IncludesComponent test passes, scheme order in the
                        // config decides priority.
                        IEnumerable<IsoCompAnnoScheme> isoScheme = annoconfig.AnnotationSchemes.OfType<IsoCompAnnoScheme>();
                        double scale = annoconfig.ScaleFactor;

                        /// For every annotation object, go throgh the schemes and find the matching component.

                        if (isoScheme.Count() > 0)
                        {
                            IsoCompAnnoScheme anoScheme = isoScheme.FirstOrDefault(s => _isoModel.IncludesComponent(s, isoc));
                            AnnoStyle annostyle;
                            // The annotation is left untouched unless a scheme matches,
                            // EvaluateScheme succeeds and the resulting style is valid.
                            if (anoScheme != null && EvaluateScheme(anoScheme, annoconfig, out annostyle) && annostyle.IsValid())
                            {
                                //ResizeBlock
                                ResizeBlock rzblock = annoconfig.GetAnnotationStyle(anoScheme).ResizeBlock;
                                Annotation ann = null;
                                // Every ModelType value is tried through the indexer, so both
                                // representation and model are styled. Views that are null or not
                                // annotations are skipped.
                                foreach (ModelType item in Enum.GetValues(typeof(ModelType)))
                                {
                                    /// Update both the representation and the model, generally these are the same entities.
                                    ann = isoc[item] as Annotation;
                                    if (ann != null)
                                    {
                                        ann.LeaderStyle = annostyle.Leader;
                                        ann.Attributes[DataService.Scheme] = anoScheme.Name;
                                        ann.Scale = scale;

                                        /// If it is a block annotation, evaluate its AttributeMap relations
                                        /// And evaluate if the block has any relation to the trim order, like fittings.
                                        if (ann is AnnotationBlock)
                                        {
                                            AnnotationBlock blockann = ann as AnnotationBlock;
                                            // A null or empty block name in the style becomes an
                                            // empty string.
                                            blockann.BlockName = string.IsNullOrEmpty(annostyle.Block) ? string.Empty : annostyle.Block;

                                            // Attributes derived from the scheme fill only keys
                                            // not already in the map, so values already present
                                            // are kept as they are.
                                            var dict = EvaluateAttributeMap(anoScheme, blockann);
                                            foreach (var wanted in dict)
                                            {
                                                if (!Enumerable.Contains(blockann.AttributeMap.AllKeys, wanted.Key))
                                                {
                                                    blockann.AttributeMap[wanted.Key] = wanted.Value;
                                                }
                                            }
                                            if (bUpcase)
                                            {
                                                // Walks the map by index and writes each non-empty
                                                // value back in upper case under its key at the same
                                                // index; empty values are left as they are.
                                                for (int j = 0; j < blockann.AttributeMap.Count; j++)
                                                {
                                                    string value = blockann.AttributeMap.Get(j);
                                                    if (!string.IsNullOrEmpty(value))
                                                    {
                                                        blockann.AttributeMap.Set(blockann.AttributeMap.AllKeys[j], value.ToUpper());
                                                    }
                                                }

                                            }
                                            blockann.ResizeBlock = rzblock;
                                        }
                                        else if (ann is AnnotationText)
                                        {
                                            AnnotationText atext = ann as AnnotationText;
                                            if (bUpcase)
                                            {
                                                if (!string.IsNullOrEmpty(atext.Content))
                                                    atext.Content = atext.Content.ToUpper();
                                            }
                                            // Text annotations take the style's text setting; the
                                            // resize block applies only to block annotations.
                                            atext.TextStyle = annostyle.Text;

                                        }
                                    }
                                }


                                // Direction and placement are evaluated only on the
                                // representation, after both views have been styled.
                                ann = isoc.Representation as Annotation;
                                /// Perform leader placement / direction evaluation only to the representation
                                /// Skip for the model.
                                if (ann != null)
                                {
                                    //The leaders are getting direction, placement and positions at this point.
                                    var parentset = _isoModel.FindRelated(RelationType.LEADER, isoc);
                                    // Annotations without a LEADER parent keep their styling but
                                    // get no position, direction or whitespace registration.
                                    if (parentset.Count() > 0)
                                    {
                                        IsoComponent parent = parentset.First();
                                        //Set the position, only compute it if the leader is valid
                                        bool bLeaderValid = EvaluatePosition(parent, isoc);
                                        if (bLeaderValid)
                                        {
                                            EvaluateDirection(ann, parent, anoScheme.Alignment);

                                            //evaluate placement ( if scheme set to inside, dont add to the wsgrid)
                                            if (Placement.Anchor != anoScheme.Placement)
                                            {
                                                if (_wsmanager != null)
                                                    AddtoDict(parent, isoc);
                                            }

                                            if (_wsmanager != null)
                                            {
                                                // Anchored annotations are first recentered on a
                                                // suitable pipe, and only then added to the grid as
                                                // whitespace.
                                                if (anoScheme.Placement == Placement.Anchor)
                                                {
                                                    EvaluateAnchoredPosition(ann, parent);
                                                }

                                                //For all annotation, add the wsgrid type as whitespace.
                                                _wsmanager.AddComponent(ann, WSGridComponentType.AnnotationWhitespace);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// set the clockwise angle and leader direction vector of the annotation
            /// </summary>
            private void EvaluateDirection(Annotation anno, IsoComponent comp, Alignment align)
            {
                //obtain view direction of the model
                Vector3d vDir = _isoModel.ViewDirection;

                //set direction vectors of the annotation
                anno.NormalVector = vDir;
                // Defaults are set first: the normal is the view direction and the direction is a
                // vector perpendicular to it. Every early return below keeps these defaults.
                anno.DirectionVector = vDir.GetPerpendicularVector();

                // Direction stays at the defaults when there is no component, the component is not
                // a pipe run component, or the alignment is Global.
                if (comp == null)
                    return;

                //in case of a pipe branch component
                if (!(comp.Representation is PipeRunComponent))
                    return;

                if (align == Alignment.Global)
                    return;

                PipeRunComponent prc = comp.Representation as PipeRunComponent;

                // find the branch
                var prcs = _isoModel.FindRelated(RelationType.CHILD, comp).Where(c => c.Representation is Branch);
                if (prcs.Count() <= 0)
                    return;

                // A three-port fitting is handled as terminal, which later lets the branch
                // containing its start point override the first branch.
                bool isTerminal = prc is ThreePortFitting;

                //set x vector based on the parent's x - axis
                IsoComponent crc = prcs.ElementAt(0);

                Branch branch = crc.Representation as Branch;
                Vector3d midx = branch.XAxis;
                Vector3d nrmx = branch.NormalVector;

                Alignment tempAlign = align;
                // A skewed branch with Parallel alignment is handled as Normal. tempAlign then
                // stays Normal, so the Parallel scale correction at the end is skipped for skewed
                // branches.
                if (!midx.IsZeroLength() && Util.IsSkewed(midx) && align == Alignment.Parallel)
                {
                    // Change the alignment as Normal for the skewed pipe while alignment is parrallel.
                    tempAlign = Alignment.Normal;
                }

                // For Normal alignment the annotation lies flat in the view, so the normal becomes
                // the view direction. If the first branch has a zero axis, the second branch is
                // used instead; with only one branch the defaults are kept.
                if (tempAlign == Alignment.Normal)
                {
                    nrmx = vDir;
                    if (midx.IsZeroLength())
                    {
                        if (prcs.Count() == 1)
                            return;
                        crc = prcs.ElementAt(1);
                        isTerminal = false;
                        branch = crc.Representation as Branch;
                        midx = branch.XAxis;
                        if (midx.IsZeroLength())
                            return;
                        if (align == Alignment.Parallel && !Util.IsSkewed(midx))
                        {
                            if (!branch.NormalVector.IsZeroLength())
                                nrmx = branch.NormalVector;
                        }
                    }
                    // Projects the branch axis onto the plane perpendicular to the view direction.
                    // If the axis is parallel to the view, the projection is zero and the defaults
                    // are kept.
                    midx = midx.OrthoProjectTo(vDir);
                    if (midx.IsZeroLength())
                        return;
                }
                else if (nrmx.IsZeroLength() || midx.IsZeroLength())
                {
                    // For the other alignments with a zero normal or axis, the second branch is
                    // tried. Its own normal is used only when its axis is non-zero and not skewed
                    // and the normal is non-zero; otherwise the view direction is used.
                    if (prcs.Count() == 1)
                        return;
                    crc = prcs.ElementAt(1);
                    isTerminal = false;
                    branch = crc.Representation as Branch;
                    midx = branch.XAxis;
                    if (!midx.IsZeroLength() && !Util.IsSkewed(midx) && !branch.NormalVector.IsZeroLength())
                        nrmx = branch.NormalVector;
                    else
                        nrmx = vDir;

                    if (nrmx.IsZeroLength() || midx.IsZeroLength())
                        return;
                }

                // For a terminal fitting, if the first branch does not contain the fitting's start
                // point, the remaining branches are searched for one that does, falling back to
                // the first branch. Its axis and normal replace midx and nrmx when they are usable
                // for the alignment.
                if (isTerminal && prcs.Count() > 1)
                {
                    if (!branch.IsOn(prc.Start.Point))
                    {
                        Branch bn = prcs.Skip(1).Select(c => c.Representation as Branch).FirstOrDefault(b => b.IsOn(prc.Start.Point)) ?? branch;
                        Vector3d bnx = bn.XAxis;
                        Vector3d bnrm = bn.NormalVector;
                        if (!bnx.IsZeroLength() && Util.IsSkewed(bnx) && align == Alignment.Parallel)
                        {
                            // Change the alignment as Normal for the skewed pipe while alignment is parrallel.
                            tempAlign = Alignment.Normal;
                        }
                        if (tempAlign == Alignment.Normal)
                        {
                            if (!bnx.IsZeroLength())
                            {
                                bnx = bnx.OrthoProjectTo(vDir);
                                if (!bnx.IsZeroLength())
                                {
                                    midx = bnx;
                                    nrmx = vDir;
                                }
                            }
                        }
                        else
                        {
                            if (!bnrm.IsZeroLength() && !bnx.IsZeroLength())
                            {
                                midx = bnx;
                                nrmx = bnrm;
                            }
                        }
                    }
                }
                // Flips the normal toward the viewer so annotations never face away from the view.
                // For example, a normal of (0, 0, -1) with a view of (0, 0, 1) becomes (0, 0, 1).
                if (nrmx.DotProduct(vDir) < 0)
                    nrmx = nrmx.Negate();
                anno.NormalVector = nrmx.GetNormal();
                // The axis is taken into view-plane 2D coordinates. If it has no in-plane
                // component, the normal is kept and the default direction remains.
                Vector2d vmdx2d = midx.Convert2d(_isoModel.ViewPlane);
                if (vmdx2d.IsZeroLength())
                    return;

                Vector3d vmdx3d = new Vector3d(vmdx2d.X, vmdx2d.Y, 0);
                Vector3d vhor = new Vector3d(0, 1, 0);

                // GetAngleTo gives 0 to pi, so this value lies between -pi/2 and pi/2 and is
                // positive when the axis points left. For example, (-1, 1) gives 3pi/4 - pi/2 =
                // pi/4 > 0, so it is negated to (1, -1). A straight-down axis (0, -1) gives 0 but
                // matches -Y, so it is negated to point up. Text therefore reads left to right or
                // bottom to top.
                double temp = vmdx2d.GetAngleTo(Vector2d.XAxis),
                       radClockwiseAngle = temp - (Math.PI / 2);

                if (Util.FuzzyZeroAngle(radClockwiseAngle) == false && radClockwiseAngle > 0 ||
                    Util.IsApproxCodirectionalTo(vmdx3d, -vhor))
                {
                    midx = midx.Negate();
                }

                anno.DirectionVector = midx.GetNormal();

                // For Parallel alignment the scale is divided by the cosine of the axis angle to
                // the view reference, with the angle folded into 0 to pi/2. For example, 60
                // degrees gives cos 0.5, so the scale doubles. An angle of about 90 degrees keeps
                // theta at pi/4, giving about 1.414 times the scale.
                if (tempAlign == Alignment.Parallel)
                {
                    double theta = Math.PI / 4;
                    Vector3d xvec2 = vDir.GetPerpendicularVector();
                    Vector3d x = midx.GetNormal();

                    //Reference vector is NULL while instantiating entityfactory.
                    // Mannual fix. Since we don't have other way to find pipe direction.
                    if (xvec2.IsPerpendicularTo(x,Controller.PlatformTolerance))
                        x = x.GetPerpendicularVector();
                    double angle = x.GetAngleTo(xvec2);
                    if (angle > Math.PI / 2)
                        angle = Math.PI - angle;
                    if (!Util.FuzzyZeroAngle(angle - (Math.PI / 2)))
                        theta = angle;
                    double d = Math.Cos(theta);
                    // Skips the division when the cosine is near zero, so the scale cannot blow
                    // up.
                    if (!Util.FuzzyZero(d))
                    {
                        anno.Scale = anno.Scale / d;
                    }
                }

            }
            /// <summary>
            /// Moves an anchored annotation to the middle of a pipe when it does not fit where it
            /// is. Returns true only when the position was changed.
            /// </summary>
            private bool EvaluateAnchoredPosition(Annotation annotation, IsoComponent target)
            {
                bool bResult = false;
                Annotation annocopy = (Annotation)annotation.Clone();
                EvaluateDirection(annocopy, target, Alignment.Global);

                // For a pipe target, the annotation's first size value is laid along the pipe axis
                // on both sides of the position. If either end falls off the pipe segment, the
                // annotation moves to Start plus half of XAxis. For example, with a size of 5 and
                // a position 3 along a 10-long pipe, the point at -2 is off the pipe, so the
                // annotation moves to 5.
                if (target.Representation is Pipe)
                {
                    if (_wsmanager == null)
                        return false;
                    Pipe pipe = target.Representation as Pipe;
                    LinearEntity3d seg = Util.GetComponentSegment(pipe, EndPointType.Start, EndPointType.End);
                    Pair<double> asize = _wsmanager.EvaluateSize(annotation);
                    Vector3d ext = (pipe.XAxis.GetNormal() * asize.First);
                    Point3d p1 = annotation.Position + ext;
                    Point3d p2 = annotation.Position - ext;
                    if (!Util.IsApproxOn(seg, p1) || !Util.IsApproxOn(seg, p2))
                    {
                        //set the position to the pipe center
                        annotation.Position.Point = pipe.Start + (pipe.XAxis / 2.0);
                        bResult = true;
                    }

                    // The segment from GetComponentSegment is disposed once the on-segment tests
                    // are done.
                    seg.Dispose();
                }
                else if (target.Representation is PipeRunComponent)
                {
                    // For other pipe run components, candidate branches are the CHILD-relation
                    // parents whose axis is parallel to the annotation's direction.
                    var parents = _isoModel.FindRelatedFrom(RelationType.CHILD, target)
                                                        .Select(comp => new { Comp = comp, Representation = comp.Representation as Branch })
                                                        .Where(a => a.Representation != null && Util.IsApproxParallelTo(a.Representation.XAxis, annotation.DirectionVector))
                                                        .Select(a => a.Representation);

                    foreach (Branch pipeRun in parents)
                    {
                        Pipe pipe = null;
                        bool bFound = false;
                        // Tracks the last pipe seen and stops at the first pipe once the target
                        // has been passed. Pipes at 1 and 5 with the target at 3 give pipe 1; a
                        // pipe only at 5 gives pipe 5. If the target is not in the branch, the
                        // last pipe in it is used.
                        for (int i = 0; i < pipeRun.Count; i++)
                        {
                            PipeRunComponent comp = pipeRun[i];
                            if (comp is Pipe)
                                pipe = comp as Pipe;
                            bFound |= (comp == target.Representation);
                            if (bFound && pipe != null)
                                break;
                        }
                        // The first branch that yields a pipe decides the position, and the search
                        // stops there.
                        if (pipe != null)
                        {
                            annotation.Position.Point = pipe.Start + (pipe.XAxis / 2.0);
                            bResult = true;
                            break;
                        }
                    }
                }
                return bResult;
            }

            /// <summary>
            /// Measures the extra gap between MText lines once and stores it as GroupLinesSpacing,
            /// which is line spacing minus text height. It returns early when the spacing flag is
            /// already set or there is no whitespace manager.
            /// </summary>
            private void EvaluateDistanceBetweenGroupLines(AnnotationText anno)
            {
                if (m_bGrouplinesspacingset == true || _wsmanager == null)
                    return;

                // Saved so the finally block restores the annotation's scale, even if entity
                // generation or measuring throws.
                double aScale = anno.Scale;

                try
                {
                    var factory = _wsmanager.Factory3d;
                    var drawingEntities = factory.AsEntities(anno);

                    // With no generated entities the spacing is left unchanged.
                    if (null == drawingEntities || drawingEntities.Count() == 0)
                    {
                        return;
                    }
                    var drawingEntity = drawingEntities.FirstOrDefault();

                    var mtext = drawingEntity.Entity as MText;

                    if (null != mtext)
                    {
                        var transform = anno.Transform;
                        // Applies the inverse of the annotation's transform so spacing and height
                        // are measured in the annotation's own space rather than the drawing's.
                        mtext.TransformBy(transform.Inverse());
                        GroupLinesSpacing = mtext.LineSpaceDistance - mtext.TextHeight;
                    }

                    // The generated entities are used only for measuring, so each one is disposed
                    // afterwards.
                    foreach (var ent in drawingEntities)
                    {
                        ent.Entity.Dispose();
                    }
                }
                // revert back the Anno scale to its intended proper scale
                finally
                {
                    anno.Scale = aScale;
                }
            }
            /// <summary>
            /// Resolves the mate style and the group styles for a group scheme and returns false as
            /// soon as any style fails to evaluate or is invalid. Throws ArgumentNullException when
            /// the config or the scheme is null.
            /// </summary>
            private bool EvaluateGroupStyles(IsoAnnotationConfig annos, IsoGroupAnnoScheme s, out List<AnnoStyle> styles, out AnnoStyle mstyle)
            {
                //evaluate mate style if matecomponent exists and not including it
                if (annos == null || s == null)
                    throw new System.ArgumentNullException();

                styles = null;
                mstyle = default(AnnoStyle);

                // A mate style is needed only when a mate component is named but not included in
                // the group; otherwise mstyle stays at its default.
                if (!string.IsNullOrEmpty(s.MateComponent) && s.IncludeMate == false)
                {
                    var matestyle = annos.GetAnnotationStyle(s.MateAnnoStyle);
                    if (EvaluateStyle(annos, matestyle, s.LeaderStyle, new List<string> { s.MateTag }, out mstyle))
                    {
                        if (mstyle.IsValid() == false)
                            return false;
                    }
                    else
                        return false;
                }

                //now evaluate the styles for the actual group
                styles = new List<AnnoStyle>();
                // With a single block, one style is built from the scheme's annotation style and
                // tag.
                if (s.MultipleBlocks == false)
                {
                    var style = annos.GetAnnotationStyle(s.AnnotationStyle);
                    AnnoStyle astyle = new AnnoStyle();
                    if (EvaluateStyle(annos, style, s.LeaderStyle, new List<string> { s.Tag }, out astyle))
                    {
                        if (astyle.IsValid() == false)
                            return false;
                        styles.Add(astyle);
                    }
                    else
                        return false;
                }
                else
                {
                    // With multiple blocks, one style is built per group format in ascending Count
                    // order, so list positions follow that order.
                    foreach (IsoGroupFormat format in s.GroupFormats.OrderBy(f => f.Count))
                    {
                        //get the various style
                        var style = annos.GetAnnotationStyle(format.AnnotationStyle);
                        AnnoStyle astyle = new AnnoStyle();
                        if (EvaluateStyle(annos, style, s.LeaderStyle, format.Tags.ToList(), out astyle) == false)
                            return false;
                        if (astyle.IsValid() == false)
                            return false;
                        styles.Add(astyle);
                    }
                    // The number of styles must match the components: exactly one extra when the
                    // mate is included, or the same number or one extra when it is not. For
                    // example, with 3 components and the mate included, exactly 4 styles are
                    // required.
                    if ((s.IncludeMate == true && styles.Count != s.Components.Count + 1) ||
                        (s.IncludeMate == false && (styles.Count != s.Components.Count && styles.Count != s.Components.Count + 1)))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
