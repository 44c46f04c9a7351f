/*
 * Walks the component graph of an isometric model depth-first to find where a pipe-run attribute
 * changes value, and turns those places into annotation data. Each walker marks the current
 * component in a processed list shared across the whole walk. It compares the component against
 * the last relevant component on the path, or against the open start block. It then recurses into
 * every in- and out-neighbour except the one it came from. Property breaks are gathered as
 * component pairs, property changes as groups keyed by formatted text, and property limits as
 * start and end blocks added to the model, while group annotation scans each branch's ordered
 * components.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using System.Collections;
using QuickGraph;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.ModellingBase;
using ComponentType = Autodesk.ProcessPower.Iso.Data.ComponentType;

using Autodesk.ProcessPower.Iso.Data.Annotations;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            /// <summary>
            /// Records a pair (comp, last) wherever a qualifying component's id attribute differs,
            /// ignoring case, from that of the last qualifying component on the path. prev is the
            /// component just left. last passes down the recursion by value, so each branch of the
            /// graph keeps its own last.
            /// </summary>
            private void AnnotatePropBreak(IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph, IEnumerable<IsoComponent> components,
                string id, IsoComponent comp, IsoComponent last, IsoComponent prev, ref List<IsoComponent> processed, 
                ref List<Autodesk.ProcessPower.Iso.Data.Pair<IsoComponent>> pairs)
            {
                #region pre-condition evaluation
                // Null checks throw without a parameter name; components is not checked here and
                // must not be null.
                if (graph == null ||
                    comp == null ||
                    processed == null ||
                    pairs == null)
                {
                    throw new ArgumentNullException();
                }

                // The shared processed list stops cycles and handles each component once per walk,
                // so whichever path reaches a component first decides the last it is compared
                // with.
                if (processed.Contains(comp))
                {
                    return;
                }
                // Every visited vertex, connectors included, must wrap a PipeRunComponent,
                // otherwise the walk aborts with ArgumentException.
                var item = comp.Representation as PipeRunComponent;
                if (item == null)
                {
                    throw new ArgumentException();
                }
                #endregion

                //mark the current component as visited.
                processed.Add(comp);

                string value = string.Empty;
                string prevValue = string.Empty;
                //check and create annotation
                if (last == null)
                {
                    // With no last passed in, last is recovered from prev only when comp is
                    // directly Connects-related to prev. A connector or out-of-set prev is skipped
                    // by taking another component connected to prev, neither prev nor comp, that
                    // lies in components.
                    if (_isoModel.FindRelated(RelationType.Connects, comp).Any((component => component == prev)))
                    {
                        if (prev != null && (prev.Representation is Connector || !components.Contains(prev)))
                            last = _isoModel.FindRelated(RelationType.Connects, prev).Where(
                                c => c != prev && c != comp).FirstOrDefault(c => components.Contains(c));
                        else
                            last = prev;
                    }
                    // A recovered last lacking the id attribute is discarded, so comp is then
                    // treated as having nothing to compare with.
                    if (last != null)
                    {
                        var val = last.Representation as PipeRunComponent;
                        if (!val.Attributes.AllKeys.Contains(id))
                            last = null;
                    }
                }
                // Only in-set, non-connector components carrying the attribute take part; any
                // other component passes last through to its neighbours unchanged.
                if (components.Contains(comp) && !Util.IsConnector(item) && item.Attributes.AllKeys.Contains(id))
                {
                    value = item.Attributes[id];
                    // An empty value creates no pair but still becomes the new last at the end of
                    // this block.
                    if (!string.IsNullOrEmpty(value))
                    {

                        // Once set, last must also be a PipeRunComponent holding the attribute, or
                        // ArgumentException is thrown.
                        if (last != null)
                        {
                            var pitem = last.Representation as PipeRunComponent;
                            if (pitem == null)
                            {
                                throw new ArgumentException();
                            }
                            if (!pitem.Attributes.AllKeys.Contains(id))
                            {
                                throw new ArgumentException();
                            }
                            prevValue = pitem.Attributes[id];
                        }

                        // Case-insensitive compare: last "A" and comp "a" give no pair, "A" and
                        // "B" do. With no last, prevValue stays empty so the values differ, yet no
                        // pair is made.
                        if (string.Compare(value, prevValue, true) != 0)
                        {

                            if (last != null)
                            {                                
                                var pair = Autodesk.ProcessPower.Iso.Data.Pair.Create<IsoComponent>(comp, last);
                                // The duplicate check treats (a, b) and (b, a) as the same break,
                                // so pairs holds each unordered pair once.
                                if (!pairs.Any((Autodesk.ProcessPower.Iso.Data.Pair<IsoComponent> p) => (p.First == pair.First && p.Second == pair.Second) || (p.First == pair.Second && p.Second == pair.First)))
                                     pairs.Add(Autodesk.ProcessPower.Iso.Data.Pair.Create<IsoComponent>(comp, last));
                            }
                        }
                    }
                    last = comp;
                }

                // Out-edge targets and in-edge sources are combined so the walk ignores edge
                // direction; a vertex missing from graph simply has no neighbours.
                var neighbours = new List<IsoComponent>();
                IEnumerable<Relation<IsoComponent>> edges;
                if (graph.TryGetOutEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Target)));
                }
                if (graph.TryGetInEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Source)));
                }
                // Skipping prev avoids stepping straight back; reaching a component again by
                // another route is stopped by processed.
                foreach (var adjacentcomponent in neighbours.Where(c => c != prev))
                {
                    AnnotatePropBreak(graph, components, id, adjacentcomponent, last, comp, ref processed, ref pairs);
                }
            }

           
            /// <summary>
            /// Runs the same walk as AnnotatePropBreak, but files each component where s.Field
            /// changes value in samePropGroup under its formatted text. Components producing
            /// identical text end up in one list for the caller.
            /// </summary>
            private void AnnotatePropChange(IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph, IEnumerable<IsoComponent> components, 
                IsoPropChangeAnnoScheme s,
                AnnoStyle style, IsoComponent comp, IsoComponent last, 
                IsoComponent prev, Dictionary<string, List<IsoComponent>> samePropGroup, ref List<IsoComponent> processed )
            {
                #region pre-condition evaluation
                // style and samePropGroup are not null-checked here.
                if (graph == null ||
                    comp == null ||
                    processed == null ||
                    s == null)
                {
                    throw new ArgumentNullException();
                }
                // An invalid style ends the call before the component is marked visited.
                if (!style.IsValid())
                {
                    return;
                }
                if (processed.Contains(comp))
                {
                    return;
                }
                var item = comp.Representation as PipeRunComponent;
                if (item == null)
                {
                    throw new ArgumentException();
                }
                #endregion

                //mark the current component as visited.
                processed.Add(comp);

                // Qualifying components exclude connectors and end connections, and must be in
                // components and carry propName.
                string propName = s.Field;
                string propValue = string.Empty;
                string prevPropValue = string.Empty;
                //check and create annotation
                if (!(item is Connector) && 
                    !Util.IsEndConnection(item) && 
                    components.Contains(comp) && 
                    item.Attributes.AllKeys.Contains(propName))
                {
                    propValue = item.Attributes[propName];
                    if (!string.IsNullOrEmpty(propValue))
                    {

                        if (last != null)
                        {
                            var pitem = last.Representation as PipeRunComponent;
                            if (pitem == null)
                            {
                                throw new ArgumentException();
                            }
                            if (!pitem.Attributes.AllKeys.Contains(propName))
                            {
                                throw new ArgumentException();
                            }
                            prevPropValue = pitem.Attributes[propName];
                        }

                        // The first qualifying component always counts as a change because
                        // prevPropValue is still empty. A reducer is grouped for the SIZE field
                        // even when its value matches last.
                        if (string.Compare(propValue, prevPropValue, true) != 0 ||
                         (item is IReducer && string.Equals(SIZE, propName, StringComparison.OrdinalIgnoreCase)))
                        {
                            string text;
                            // The only argument passed to EvaluateText is the component's own
                            // value; an empty result leaves comp ungrouped.
                            EvaluateText(s.Format, new ArrayList() { propValue }.ToArray(), out text);

                            if (!string.IsNullOrEmpty(text))
                            {
                                // Components whose values format to the same text, even at
                                // separate places in the graph, share one list under that key.
                                if (samePropGroup.ContainsKey(text))
                                {
                                    samePropGroup[text].Add(comp);
                                }
                                else
                                {
                                    samePropGroup.Add(text, new List<IsoComponent> { comp });
                                }
                            }
                        }
                    }
                    // last advances even for an empty value, so the next comparison is made
                    // against this component.
                    last = comp;
                }

                var neighbours = new List<IsoComponent>();
                IEnumerable<Relation<IsoComponent>> edges;
                if (graph.TryGetOutEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Target)));
                }
                if (graph.TryGetInEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Source)));
                }
                // Each neighbour is visited with this component as prev and the possibly updated
                // last.
                foreach (var adjacentcomponent in neighbours.Where(c => c != prev))
                {
                    AnnotatePropChange(graph, components, s, style, adjacentcomponent, last, comp, samePropGroup, ref processed);
                }
            }

            /// <summary>
            /// Opens an annotation where s.Field first equals s.Value and closes it where the value
            /// stops matching or an end connection is reached. start holds the open start block, or
            /// null while none is open. It passes down by value, so each branch tracks its own open
            /// state.
            /// </summary>
            private void AnnotatePropLimit(IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph, IEnumerable<IsoComponent> components,
                IsoPropLimitScheme s, AnnoStyle style, IsoComponent comp, IsoComponent prev, AnnotationBlock start,
                ref List<IsoComponent> processed)
            {
                #region pre-condition evaluation
                if (graph == null ||
                    comp == null ||
                    processed == null ||
                    s == null)
                {
                    throw new ArgumentNullException();
                }
                // An invalid style ends the call before the component is marked visited.
                if (!style.IsValid())
                {
                    return;
                }
                if (processed.Contains(comp))
                {
                    return;
                }
                var item = comp.Representation as PipeRunComponent;
                if (item == null)
                {
                    throw new ArgumentException();
                }
                #endregion

                //mark the current component as visited.
                processed.Add(comp);

                string propName = s.Field;
                string propValue = string.Empty;
                // Neighbours are gathered before the component is handled, but the recursion below
                // uses start as updated by this component.
                var neighbours = new List<IsoComponent>();
                IEnumerable<Relation<IsoComponent>> edges;
                if (graph.TryGetOutEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Target)));
                }
                if (graph.TryGetInEdges(comp, out edges))
                {
                    neighbours.AddRange(edges.Select((e => e.Source)));
                }
                IEnumerable<IsoComponent> adjacentComponents = neighbours.Where(c => c != prev);

                // A component qualifies either as an in-set component with the field that is not a
                // connector, end connection or add-on fitting, or as an end connection while a
                // start is open, which lets the run's end close a limit.
                if ((!(item is Connector) && !Util.IsEndConnection(item) && 
                    ((!(item is Fitting) || !(item as Fitting).IsAddOn) && 
                    components.Contains(comp)) && 
                    item.Attributes.AllKeys.Contains(propName)) ||
                    (Util.IsEndConnection(item) && (start != null)))
                {
                    // End connections read as an empty value, which differs from any non-empty
                    // s.Value and so closes the open limit.
                    propValue = (item is EndConnection)
                                    ? String.Empty
                                    : item.Attributes[propName];
                    // With s.Value "X" and values X, X, Y along a path, the first X opens (start
                    // null). The second X matches with start open and does nothing. Y differs with
                    // start open and closes.
                    if ((string.Compare(propValue, s.Value, true) != 0 && start != null) ||
                        (string.Compare(propValue, s.Value, true) == 0 && start == null))
                    {
                        // Without a tag or block name nothing is created and start is left
                        // unchanged.
                        if (!string.IsNullOrEmpty(s.Tag) && !string.IsNullOrEmpty(style.Block))
                        {
                            string text = string.Empty;


                            // StartFormat is used when opening and EndFormat when closing; both
                            // format s.Value, not the component's value.
                            EvaluateText((start == null) ? s.StartFormat : s.EndFormat, new ArrayList() { s.Value }.ToArray(), out text);

                            if (!string.IsNullOrEmpty(text))
                            {
                                var dict = new Dictionary<string, string>();
                                dict.Add(s.Tag, text);
                                var anno = new AnnotationBlock(dict);
                                anno.BlockName = style.Block;
                                anno.Fixed = true;
                                anno.LeaderStyle = style.Leader;
                                anno.Placement = Placement.ToBranch;
                                anno.Scheme = s;

                                // Only when EvaluateLimitOrientation accepts the block is it
                                // wrapped as a model component.
                                if (EvaluateLimitOrientation(anno, comp, prev, start, processed))
                                {
                                    var anno_comp = new IsoComponent(anno);
                                    // With m_addToModel false nothing is stored and start is never
                                    // toggled.
                                    if (this.m_addToModel)
                                    {
                                        if (anno_comp != null)
                                        {
                                            if (_isoModel.Add(anno_comp))
                                            {
                                                // A failed Relate removes the annotation again, so
                                                // none stays in the model without its owning
                                                // component.
                                                if (
                                                    !_isoModel.Relate(RelationType.Annotation, comp, anno_comp))
                                                {
                                                    _isoModel.Remove(anno_comp);
                                                    anno_comp = null;
                                                }
                                                else
                                                {
                                                    // start flips only after a successful relation: an
                                                    // opening block becomes the open start, a closing
                                                    // block clears it.
                                                    if (start == null)
                                                    {
                                                        start = anno_comp.Representation as AnnotationBlock;
                                                    }
                                                    else
                                                    {
                                                        start = null;
                                                    }
                                                }
                                            }
                                        }
                                        if (anno_comp != null)
                                        {
                                            AddtoDict(anno_comp, anno_comp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Children receive comp as prev and this call's start, so a limit opened here
                // stays open for everything below it.
                foreach (var adjacentcomponent in adjacentComponents)
                {
                    AnnotatePropLimit(graph, components, s, style, adjacentcomponent, comp, start, ref processed);
                }

            }

            /// <summary>
            /// For every branch, repeatedly lets FindGroups pull the scheme's component group, plus
            /// an optional mate component, from the branch's ordered components and annotates each
            /// group found. _processedgroup is shared across calls, so a component joins at most
            /// one group annotation.
            /// </summary>
            private void AnnotateComponentGroups(IsoAnnotationConfig annos, IsoGroupAnnoScheme s, 
                IEnumerable<IsoComponent> themecomps )
            {
                // The trace scope wraps the whole body, so it is disposed on every exit, including
                // the early return and the throw.
                using (new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
                {
                    if (s == null || themecomps == null || annos == null)
                    {
                        throw new ArgumentNullException();
                    }

                    var compnames = new List<string>();
                    var result = new List<IsoComponent>();

                    List<AnnoStyle> group_styles;
                    AnnoStyle mate_comp_style;
                    // If the group or mate styles cannot be resolved, nothing is annotated.
                    if (!EvaluateGroupStyles(annos, s, out group_styles, out mate_comp_style))
                    {
                        return;
                    }
                    
                    var branches = _isoModel.GetGraph(RelationType.Branch).Vertices;
                    foreach (var iso in branches)
                    {
                        var branch = GetOrderedIsoComponentsOnBranch(iso).ToList();
                        // branch changes only inside FindGroups, so the loop ends only if
                        // FindGroups removes components from it each round.
                        while (branch.Count > 0)
                        {
                            result.Clear();
                            // compnames is refilled every round with the wanted class names, the
                            // mate last.
                            compnames.Clear();
                            compnames.AddRange(s.Components);
                            if (!string.IsNullOrEmpty(s.MateComponent))
                                compnames.Add(s.MateComponent);
                            FindGroups(branch, compnames, result, s.MateComponent, themecomps);
                            // Found components already used by an earlier group have their class
                            // names put back, so they count as still missing, and are then dropped
                            // from result.
                            compnames.AddRange(result.Intersect(_processedgroup).Select(a => a.Model.ClassName));
                            result = result.Except(_processedgroup).ToList();
                            if (result.Count > 0)
                                _processedgroup.AddRange(result);
                            // Without a mate, any new components form a group.
                            if (string.IsNullOrEmpty(s.MateComponent))
                            {
                                if (result.Count > 0)
                                    CreateGroupAnnotation(annos, s, result, group_styles);
                            }
                            else if (compnames.Count == 0)
                            {
                                // All names matched, mate included, so the mate style is passed as
                                // well.
                                CreateGroupAnnotation(annos, s, result, group_styles, mate_comp_style);
                            }
                            else if ((compnames.Count == 1
                                     && compnames.Contains(s.MateComponent, StringComparer.InvariantCultureIgnoreCase))
                                     || result.Count > 0)
                            {
                                // If only the mate is missing, or some new components were found,
                                // the group is annotated without the mate style; otherwise the
                                // round produces no annotation.
                                CreateGroupAnnotation(annos, s, result, group_styles);
                            }
                        }
                    }
                }
            }
        }
    }
}
