using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            #region Private Methods

            /// <summary>
            /// Annotates the components with given scheme.
            /// </summary>
            /// <param name="s">The scheme.</param>
            /// <param name="style">The style.</param>
            /// <param name="components">The components to annotate.</param>
            void AnnotateComponents(IsoCompAnnoScheme s, AnnoStyle style, IEnumerable<IsoComponent> components)
            {
                // The scheme may reference non main / sub components, filter these out.
                var iscomponents = _isoModel.FilterComponents(s).Intersect(components);
                // Sub components are dropped. Main components and components marked as neither
                // main nor sub are kept.
                iscomponents = iscomponents.Where(c => c.Model.Attributes["MAIN-COMPONENT"] != null
                                                || (c.Model.Attributes["MAIN-COMPONENT"] == null && c.Model.Attributes["SUB-COMPONENT"] == null));

                // End-connection coordinates are grouped by height only for end-connection schemes
                // that show the CO-ORDS field. Other schemes skip the elevation bookkeeping
                // entirely.
                var isendcoords = s is IsoAnnoEndConnectionScheme && s.Fields.Contains("CO-ORDS");

                // Process the components.
                foreach (var comp in iscomponents.ToArray())
                {
                    if (isendcoords)
                    {
                        // Get the related weld or flange. 
                        var rel = _isoModel.FindRelated(RelationType.WeldOrFlange, comp).FirstOrDefault();
                        if (rel != null)
                        {
                            // Find its elevation taking the tolerance into account if there is one.
                            var elevation = comp.Model.CenterPoint.Z;
                            // Elevations are matched with a tolerance, so a near-equal height
                            // joins the existing group instead of starting a new key. The
                            // dictionary itself only compares keys exactly, so the fuzzy lookup
                            // below swaps in the stored key before indexing.
                            if (!_processedElevations.Keys.Contains(elevation, DoubleComparer.Default))
                            {
                                // Elev not found so just add and flag processed.
                                _processedElevations.Add(elevation, new List<IsoComponent> { rel });
                            }
                            else
                            {
                                // Add it   
                                elevation = _processedElevations.Keys.FirstOrDefault(k => Util.FuzzyEqual(k, elevation));
                                // The same weld or flange can be reached from more than one
                                // component at one height. This check keeps each one listed only
                                // once per elevation.
                                if (!_processedElevations[elevation].Contains(rel))
                                {
                                    _processedElevations[elevation].Add(rel);
                                }
                            }
                        }
                    }

                    var att = EvaluateAttributeMap(s, comp.Model);
                    

                    // A weld with a duplicate number carries several numbers in one description.
                    // Any other component gets a single annotation.
                    if (!Util.IsWeld(comp.Model) ||
                        String.IsNullOrEmpty(comp.Model.Attributes[Connector.DuplicateNumber]))
                    {
                        AnnotateComponent(s, att, style, comp);
                    }
                    else
                    {
                        string description = att.Values.FirstOrDefault();
                        string style1 = att.Keys.FirstOrDefault();
                        if (description != null && style1 != null)
                        {
                            // Each '|'-separated part becomes its own annotation under the same
                            // first style key. For example, "A|B" gives two annotations, "A" and
                            // "B". Only the first attribute entry is used in this path.
                            string[] descrArray = description.Split(new char[] { '|' });

                            foreach (string d in descrArray)
                            {
                                Dictionary<string, string> values = new Dictionary<string, string>() { { style1, d } };
                                AnnotateComponent(s, values, style, comp);
                            }
                        }
                    }                    
                }
            }

            /// <summary>
            /// Create and append single annotation for the given component.
            /// </summary>
            /// <param name="s">The scheme.</param>
            /// <param name="att">The att.</param>
            /// <param name="style">The style.</param>
            /// <param name="isoc">The isoc.</param>
            void AnnotateComponent(IsoCompAnnoScheme s, Dictionary<string, string> att, AnnoStyle style, IsoComponent isoc)
            {
                // An end-connection scheme whose first field is empty has no value to show. Its
                // format is filled with an empty string instead.
                bool plainend = s is IsoAnnoEndConnectionScheme && string.IsNullOrEmpty(s.Fields.FirstOrDefault());
                Annotation a = null;
                if (s is IsoMapAnnoScheme)
                {
                    // A map scheme with no evaluated attributes produces no annotation, so the
                    // return below is taken.
                    if (att.Count > 0)
                    {
                        a = new AnnotationBlock(att);
                        (a as AnnotationBlock).BlockName = string.IsNullOrEmpty(style.Block) ? string.Empty : style.Block;
                        a.LeaderStyle = style.Leader;
                        a.Scheme = (IsoAnnoScheme)s;
                    }
                }
                else if(plainend)
                {
                    a = CreateAnnotation(s, style, string.Format(s.Format, string.Empty));
                }
                else
                {
                    a = CreateAnnotation(s, style, att.FirstOrDefault().Value);                    
                }

                if (a == null)
                {
                    return;
                }

                // Placement comes from the scheme, not the style, and is set before the annotation
                // is appended.
                a.Placement = s.Placement;

                //when appending annotation to a weld or flange
                //the new annotation actrually is appended to the related header of weld or flange
                IsoComponent aComp = AppendAnnotation(isoc, a);
                //add a from isoc to processed since we add the annotation to the header and the header is already processed.
                AddtoDict(isoc, aComp);
            }

            /// <summary>
            /// Annotates the reference objects. These have no components but require to be annoated
            /// as they may have tags.
            /// </summary>
            /// <param name="s">The scheme.</param>
            /// <param name="style">The style.</param>
            /// <param name="components">The components.</param>
            void AnnotateReferenceObjects(IsoRefDimensionAnnoScheme s, AnnoStyle style, IEnumerable<IsoComponent> components)
            {
                // Reference objects only have one component for their model, so filtering
                // can be ignored.
                var iscomponents = _isoModel.Components.Where(c => c.Model is ReferenceDimensionComponent);

                // Process all reference dimensions.
                foreach (var comp in iscomponents.ToArray())
                {
                    var att = EvaluateAttributeMap(s, comp.Model);
                    var a = CreateAnnotation(s, style, att.FirstOrDefault().Value);

                    if (a != null)
                    {
                        a.Placement = s.Placement;
                        IsoComponent aComp = AppendAnnotation(comp, a);
                        AddtoDict(comp, aComp);
                    }
                }
            }

            /// <summary>
            /// Attempts to find groups of related objects.
            /// </summary>
            /// <param name="components">The components.</param>
            /// <param name="list">The list.</param>
            /// <param name="group">The group.</param>
            /// <param name="mate">The mate.</param>
            /// <param name="themecomps">The themecomps.</param>
            void FindGroups(List<IsoComponent> components, List<string> list, List<IsoComponent> group, string mate, IEnumerable<IsoComponent> themecomps)
            {
                if (components == null || list == null || group == null)
                {
                    throw new ArgumentNullException();
                }

                if (components.Count == 0 || list.Count == 0)
                {
                    return;
                }

                // Only components in themecomps can join the group. Others are skipped without
                // ending the search.
                if (themecomps.Contains(components[0]))
                {
                    var comp = components[0];
                    var item = comp.Representation.ClassName;
                    // If the only class still wanted is the mate, the group is left as it is and
                    // the search stops.
                    if (!string.IsNullOrEmpty(mate) && list.Count == 1 && list.Contains(mate, StringComparer.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    // A class joins the group at most once. Because matched names are removed from
                    // list, a repeated class fails this test and ends the search once the group is
                    // non-empty.
                    if (list.Contains(item, StringComparer.OrdinalIgnoreCase) &&
                        !group.Any(c => c.Representation.ClassName == item))
                    {
                        group.Add(comp);
                        // We have found a match, so remove the item we just added, from the list.
                        // This means if the same component exists again, it will not be added, instead
                        // it will terminate.
                        list.Remove(list.Find(s => string.Compare(s, item, StringComparison.OrdinalIgnoreCase) == 0));
                    }
                    else if (group.Count > 0)
                    {
                        return;
                    }
                }

                // This consumes the caller's components list from the front. The recursion depth
                // equals the number of components left, and the search stops when either list is
                // empty.
                components.RemoveAt(0);
                FindGroups(components, list, group, mate, themecomps);
            }

            List<IsoComponent> GetAdjacentComponents(IsoComponent comp)
            {
                return GetAdjacentComponents(comp, new Type[] { typeof(Connector), typeof(AnchorFitting) }, null);
            }

            /// <summary>
            /// Gets the adjacent components.
            /// </summary>
            /// <param name="component">The comp.</param>
            /// <param name="intermediateTypes">Any intermediate concrete types that should be traversed.</param>
            /// <param name="visited">The visited.</param>
            /// <returns></returns>
            List<IsoComponent> GetAdjacentComponents(IsoComponent component, IEnumerable<Type> intermediateTypes, HashSet<IsoComponent> visited)
            {
                if (component == null)
                {
                    throw new ArgumentNullException();
                }

                // A single visited set is shared through the recursion. This keeps cycles in the
                // connection graph from looping, and stops a component reached by two paths from
                // being returned twice.
                if (visited == null)
                {
                    visited = new HashSet<IsoComponent>();
                }

                if (!visited.Contains(component))
                {
                    visited.Add(component);
                }

                var l = new List<IsoComponent>();
                var rels = _isoModel.FindRelated(RelationType.SequentialConnection, component).Except(visited);
                foreach (var rel in rels)
                {
                    visited.Add(rel);
                    var prc = rel.Representation as PipeRunComponent;
                    // Non-pipe-run components and end connections are marked visited but never
                    // returned. They also stop traversal past them.
                    if (prc == null || Util.IsEndConnection(prc))
                    {
                        continue; // Ignore these: Engineer does not want these to cause a split of a group.
                    }

                    // If the component is a fitting, then we need to traverse through to the if it is connected to an element (or tank or
                    // dish end) / fitting and add this to the list of results to remove duplication.
                    if (intermediateTypes != null && intermediateTypes.Contains(prc.GetType()))
                    {
                        l.AddRange(GetAdjacentComponents(rel, intermediateTypes, visited));
                    }
                    else
                    {
                        l.Add(rel);
                    }
                }

                return l;
            }

            bool IsMultipleProps(string id, IsoComponent comp, IEnumerable<Pair<IsoComponent>> pairs)
            {
                // With zero or one pair there is nothing to compare, and the result is treated as
                // multiple.
                if (pairs.Count() <= 1)
                {
                    return true;
                }

                Pair<IsoComponent> f = pairs.First();
                // The attribute is read from the partner of comp in each pair. comp's own value is
                // not compared.
                string outer = f.First == comp ? f.Second.Representation.Attributes[id] : f.First.Representation.Attributes[id];
                bool multiple = false;
                for (int i = 1; i < pairs.Count(); i++)
                {
                    Pair<IsoComponent> p = pairs.ElementAt(i);
                    var inner = p.First == comp ? p.Second.Representation.Attributes[id] : p.First.Representation.Attributes[id];
                    // The comparison ignores case and uses invariant culture. One differing
                    // partner is enough.
                    if (string.Compare(outer, inner, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        multiple = true;
                        break;
                    }
                }

                return multiple;
            }

            void FilterSpecPairs(string id, List<Pair<IsoComponent>> pairs, out List<Pair<IsoComponent>> specpairs, out List<IsoComponent> simple)
            {
                if (pairs == null || string.IsNullOrEmpty(id))
                {
                    throw new ArgumentNullException();
                }

                specpairs = new List<Pair<IsoComponent>>();
                simple = new List<IsoComponent>();
                List<Pair<IsoComponent>> procpairs = new List<Pair<IsoComponent>>();

                foreach (var p in pairs)
                {
                    if (!procpairs.Contains(p))
                    {
                        // m1 and m2 hold the unprocessed pairs touching each end of p. p itself is
                        // in both, so each count is at least 1.
                        var m1 = pairs.Where(v => !procpairs.Contains(v) && (v.First == p.First || v.Second == p.First));
                        var m2 = pairs.Where(v => !procpairs.Contains(v) && (v.First == p.Second || v.Second == p.Second));
                        int c1 = m1.Count();
                        int c2 = m2.Count();
                        // If both ends belong only to p, it is an isolated pair and is kept as a
                        // spec pair.
                        if (c1 == 1 && c2 == 1)
                        {
                            specpairs.Add(p);
                            // Mark just this instance as processed.
                            procpairs.Add(p);
                        }
                        else if (c1 == 1 && c2 > 1)
                        {
                            List<IsoComponent> comps = GetAdjacentComponents(p.Second);
                            // The shared end stays a simple annotation only when every partner has
                            // the same value and every adjacent component takes part in a pair.
                            // Otherwise all of its pairs are kept separately.
                            if (IsMultipleProps(id, p.Second, m2) || comps.Count != m2.Count())
                            {
                                specpairs.AddRange(m2);
                            }
                            else
                            {
                                simple.Add(p.Second);
                            }

                            // All pairs at the shared end are marked processed, so later
                            // iterations skip them whichever branch was taken.
                            procpairs.AddRange(m2); // All related.
                        }
                        else if (c1 > 1 && c2 == 1)
                        {
                            List<IsoComponent> comps = GetAdjacentComponents(p.First);
                            if (IsMultipleProps(id, p.First, m1) || comps.Count != m1.Count())
                            {
                                specpairs.AddRange(m1);
                            }
                            else
                            {
                                simple.Add(p.First);
                            }

                            procpairs.AddRange(m1);
                        }
                        else if (c1 > 1 && c2 > 1)
                        {
                            // When both ends are shared, every pair touching either end is kept. p
                            // is removed from m2 below because m1 already contains it.
                            specpairs.AddRange(m1);
                            // If we don't check this, the current pair will be added to the specpairs twice.
                            m2 = m2.Where(s => s.First != p.First || s.Second != p.Second);
                            // m2 is a lazy query over procpairs. It must be enumerated here,
                            // before m1 is added to procpairs, or it would come back empty.
                            specpairs.AddRange(m2);
                            procpairs.AddRange(m1);
                            procpairs.AddRange(m2);
                        }
                    }
                }
            }
        #endregion
        }
    }
}
