/*
 * Builds a relation graph of piping components out of the points where they meet, and splits and
 * adjusts such graphs afterward. Components are first grouped in a dictionary keyed by each of
 * their connection points. AddComponentsToComponentGraph then picks a start point and walks the
 * dictionary, relating components in a PCFModel and removing each key once it has been handled.
 * Each step hands back the next point to visit: a far pipe end, the same point again while
 * components remain there, or a point that is no longer a key, which ends that walk. Other helpers
 * split a model into its disconnected parts, rename connection point names after a start/end swap,
 * and read one token from a text line.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;
using QuickGraph.Algorithms.ConnectedComponents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PCFIn
{
    public class PCFUtils
    {
        /// <summary>
        /// Exchanges the two references in place; SwapSourceAndTarget uses it to reverse the
        /// relation direction.
        /// </summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Registers the component under every one of its connection points and returns false if
        /// any point rejected it as a duplicate pipe. If reading ConnectionPoints throws, the
        /// component is registered nowhere and the result is still true.
        /// </summary>
        public static bool AddToComponentDictionary(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFComponent pcfComponent)
        {
            if (componentDictionary is null || pcfComponent is null) throw new ArgumentNullException();

            bool success = true;

            List<IsoPoint3d> connectionPoints = null;

            try
            {
                // The exception is swallowed so that one component with bad geometry cannot stop
                // the whole import.
                connectionPoints = pcfComponent.Model.ConnectionPoints.ToList();
            }
            catch (Exception)
            {
                connectionPoints = null;
            }

            if (connectionPoints != null)
            {
                foreach (var isoPt in connectionPoints)
                {
                    var wcsPt = (Point3d)isoPt;
                    // The &= keeps adding the remaining points after a rejection. For example,
                    // with two points where the first is rejected and the second accepted, the
                    // component still sits in the second point's list, but the method returns
                    // false.
                    success &= AddToComponentDictionary(componentDictionary, wcsPt, pcfComponent);
                }
            }

            return success;
        }

        /// <summary>
        /// Adds one component at one point. A component is refused when another component already
        /// listed at that point has the same start and end, in either order. Zero-length
        /// components, whose start equals their end, are never refused. For example, with pipe A
        /// (0,0,0)-(10,0,0) already at key (0,0,0), a pipe B (10,0,0)-(0,0,0) is refused there.
        /// </summary>
        private static bool AddToComponentDictionary(Dictionary<Point3d, List<PCFComponent>> componentDictionary, Point3d point, PCFComponent pcfComponent)
        {
            if (componentDictionary == null || pcfComponent == null)
                throw new ArgumentNullException();

            // Iterate through each component list for existing points
            if (componentDictionary.ContainsKey(point))
            {
                List<PCFComponent> comps = componentDictionary[point];

                // Ignore adding pipe components with the same start and end points
                Point3d sPoint = pcfComponent.Model.Start.Point;
                Point3d ePoint = pcfComponent.Model.End.Point;
                // The component itself is excluded by reference so its own endpoints never count
                // as a duplicate. As a result, a component whose connection points coincide is
                // added once for each of them, and those repeats are what the add-on branch of the
                // walk detects.
                var linearCompList = comps
                    .Select(pcfc => new { pcfc, model = pcfc.Model })
                    .Where(a => a.pcfc != pcfComponent)
                    .Select(a => new { start = a.model.Start.Point, end = a.model.End.Point });

                if (!sPoint.IsEqualTo(ePoint) && linearCompList.Any(
                    p => (p.start.IsEqualTo(sPoint) && p.end.IsEqualTo(ePoint)) ||
                        (p.start.IsEqualTo(ePoint) && p.end.IsEqualTo(sPoint))))
                {
                    return false;
                }

                comps.Add(pcfComponent);
            }
            else
            {
                // The first component at a new point starts a fresh list.
                var value = new List<PCFComponent>();
                value.Add(pcfComponent);
                componentDictionary.Add(point, value);
            }

            return true;
        }

        /// <summary>
        /// Chooses where a walk starts. The first choice is a point holding exactly one component,
        /// which is a free end. The second is a point with three or more components, exactly two of
        /// them EndConnection, where some three-port fitting's Branch1, or a four-port fitting's
        /// Branch2, lies. Otherwise it falls back to the first key. After one walk it calls itself
        /// to start another walk on whatever keys remain. It stops when the dictionary is empty, so
        /// each walk must remove at least one key.
        /// </summary>
        public static void AddComponentsToComponentGraph(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, RelationType relationType)
        {
            if (componentDictionary is null || model is null) throw new ArgumentNullException();

            var ptKey = new Point3d();
            bool foundKey = false;

            foreach (var keypt in componentDictionary.Keys)
            {
                var cList = componentDictionary[keypt];
                // This query is lazy and is only counted in the branch below.
                var endConnections = cList.Where(pcfc => pcfc.Model is EndConnection);

                if (cList.Count == 1)
                {
                    ptKey = keypt;
                    foundKey = true;
                    break;
                }
                else if (cList.Count >= 3 && endConnections.Count() == 2)
                {
                    var tFitList = cList
                        .Select(pcfc => new { pcfc, flange = pcfc.Model as ThreePortFitting })
                        .Where(a => a.flange != null)
                        .Select(a => a.flange);
                    if (tFitList.Any(f => f.Branch1.IsEqualTo(keypt) || (f is FourPortFitting fourPort && fourPort.Branch2.IsEqualTo(keypt))))
                    {
                        ptKey = keypt;
                        foundKey = true;
                        break;
                    }
                }
            }

            // No point qualified, so an arbitrary key is used. This keeps closed loops and crowded
            // junctions reachable.
            if (!foundKey && componentDictionary.Keys.Count > 0)
            {
                ptKey = componentDictionary.Keys.First();
                foundKey = true;
            }

            if (!foundKey) return;

            AddComponentsToComponentGraph(componentDictionary, model, ptKey, relationType);
            AddComponentsToComponentGraph(componentDictionary, model, relationType);
        }

        /// <summary>
        /// One recursive walk step from ptKey. It stops when the key is absent, either because it
        /// was already consumed or because the previous step found no next point. Recursion depth
        /// grows with the length of the chain walked.
        /// </summary>
        private static void AddComponentsToComponentGraph(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, Point3d ptKey, RelationType relationType)
        {
            if (!componentDictionary.ContainsKey(ptKey)) return;

            var componentList = componentDictionary[ptKey];

            if (componentList.Count == 0) return;

            // Stays at the origin if no branch below runs. The walk then continues only if the
            // origin happens to be a key.
            var nextKeyPt = new Point3d();

            // A single component means a plain run with nothing else to relate at this point.
            if (componentList.Count == 1)
            {
                nextKeyPt = AddLinearComponentsToGraph(componentDictionary, model, ptKey, relationType);
            }
            else if (componentList.All(pcfc => pcfc.Model is Fitting && componentList.Count(c => c == pcfc) > 1))
            {
                nextKeyPt = AddAddOnComponentsToGraph(componentDictionary, model, ptKey, relationType);
            }
            else if (componentList.Count >= 2)
            {
                nextKeyPt = AddPointComponentsToGraph(componentDictionary, model, ptKey, relationType);
            }

            AddComponentsToComponentGraph(componentDictionary, model, nextKeyPt, relationType);
        }

        /// <summary>
        /// Adds the lone component, consumes the key, and returns the component's opposite end as
        /// the next point. If ptKey matches neither end, the origin is returned.
        /// </summary>
        private static Point3d AddLinearComponentsToGraph(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, Point3d ptKey, RelationType relationType)
        {
            // Just add first comp, no other connections to deal with besides this one
            var comp = componentDictionary[ptKey].First();
            model.Add(comp);
            componentDictionary.Remove(ptKey);

            // Next Point3d;
            var nextKeyPt = new Point3d();

            if (ptKey.IsEqualTo(comp.Model.Start))
            {
                nextKeyPt = comp.Model.End;
            }
            else if (ptKey.IsEqualTo(comp.Model.End))
            {
                nextKeyPt = comp.Model.Start;
            }

            return nextKeyPt;
        }

        /// <summary>
        /// Relates one source/target pair at a junction. The return value decides where the walk
        /// goes next: the same ptKey while two or more components remain to be related here,
        /// otherwise the target's far end, or the source's far end when the target's far end is no
        /// longer a key.
        /// </summary>
        private static Point3d AddPointComponentsToGraph(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, Point3d ptKey, RelationType relationType)
        {
            // Find a source and target, if there is one, else just the first and second components in list
            var componentList = componentDictionary[ptKey];
            var nextKeyPt = new Point3d();
            PCFComponent source = null, target = null;

            GetSourceAndTarget(componentList, model, ref source, ref target);

            // Happens when the list holds a single distinct component, for example [A, A]: A
            // becomes the source and no different target exists. Returning the removed key ends
            // the walk.
            if (source == null || target == null)
            {
                componentDictionary.Remove(ptKey);

                return ptKey;
            }

            // Re-evaluate the source and target
            SwapSourceAndTarget(model, relationType, ref source, ref target);

            // Relate source and target in component graph
            RelateSourceAndTarget(model, relationType, ptKey, source, target);

            // Remove source and target from list
            componentList.Remove(source);
            componentList.Remove(target);

            while (componentList.Contains(source) && componentList.Contains(target))
            {
                componentList.Remove(source);
                componentList.Remove(target);
            }

            // Decipher side that actually contains the other components to parse and replace our dictionary entry
            if (componentList.Count > 0 && !componentList.Contains(source) && !componentList.Contains(target))
            {
                componentList.Add(target.Model is EndConnection ? source : target);
            }

            // We're done adding components from this list
            if (componentList.Count < 2)
            {
                // Remove existing component list from our dictionary
                componentDictionary.Remove(ptKey);

                // Determine our next point to add to our dictionary
                if (ptKey.IsEqualTo(target.Model.Start))
                {
                    nextKeyPt = target.Model.End;
                }
                else if (ptKey.IsEqualTo(target.Model.End))
                {
                    nextKeyPt = target.Model.Start;
                }

                // Check if the component at ptKey is a connection in our dictionary
                // that needs to be added as it is not already related
                if (!componentDictionary.ContainsKey(nextKeyPt))
                {
                    if (ptKey.IsEqualTo(source.Model.Start))
                    {
                        nextKeyPt = source.Model.End;
                    }
                    else if (ptKey.IsEqualTo(source.Model.End))
                    {
                        nextKeyPt = source.Model.Start;
                    }
                }
            }
            else
            {
                nextKeyPt = ptKey;
            }

            return nextKeyPt;
        }

        /// <summary>
        /// Handles a point where fittings are listed repeatedly. Weld elements are set aside, and
        /// the first weld is passed along as the connector between add-ons and what they sit on.
        /// Each add-on is tied to its host by RelateAddOnFitting. The first add-on that gains a RIP
        /// relation becomes the hub for the other piping elements at this point. The key is always
        /// removed, and returning it ends this walk.
        /// </summary>
        private static Point3d AddAddOnComponentsToGraph(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, Point3d ptKey, RelationType relationType)
        {
            var componentList = componentDictionary[ptKey];
            PCFComponent weldConnector = null;
            List<PCFComponent> pipingElements = new List<PCFComponent>();
            // Distinct collapses the repeated entries that sent the walk into this branch.
            List<PCFComponent> weldElements = componentList.Distinct().Where(a => a.Model.IsWeld()).ToList();
            PCFComponent weldConn = weldElements.FirstOrDefault();
            foreach (var comp in componentList.Distinct().Except(weldElements).ToArray())
            {
                // The cast holds because the dispatch only reaches this method when every entry is
                // a Fitting.
                if (((Fitting)comp.Model).IsAddOn)
                {
                    RelateAddOnFitting(comp, model, componentDictionary, weldConn);
                    // No RIP relation means no host was found, so the add-on is treated like an
                    // ordinary piping element here.
                    if (model.FindRelations(RelationType.RIP, comp).Count() == 0)
                    {
                        pipingElements.Add(comp);
                    }
                    else if (weldConnector == null)
                    {
                        weldConnector = comp;
                    }
                }
                else
                {
                    pipingElements.Add(comp);
                }
            }

            if (weldConnector != null)
            {
                foreach (var pipingElement in pipingElements)
                {
                    RelateSourceAndTarget(model, relationType, ptKey, pipingElement, weldConnector);
                }
            }
            else
            {
                // A lone element has no partner, so it is only added to the model.
                if (pipingElements.Count == 1)
                {
                    model.Add(pipingElements[0]);
                }

                // Chains neighbours in list order. Three elements give two relations: 0→1 and 1→2.
                for (int i = 0; i < pipingElements.Count - 1; i++)
                {
                    RelateSourceAndTarget(model, relationType, ptKey, pipingElements[i], pipingElements[i + 1]);
                }
            }

            componentDictionary.Remove(ptKey);

            return ptKey;
        }

        /// <summary>
        /// Picks the pair to relate at a junction. The source is the first component already in the
        /// model or an EndConnection. With more than two components, the target is chosen from
        /// special parts: a reinforcement pad, a bolt when the source is a gasket, or a weld, which
        /// overrides an earlier pad. Without one of these, the target is a component whose dynamic
        /// connection points share a location with the source's connection points, or else the
        /// first point component. Whatever is still missing is filled from the list in order.
        /// </summary>
        private static void GetSourceAndTarget(List<PCFComponent> componentList, PCFModel model, ref PCFComponent source, ref PCFComponent target)
        {
            // Get actual source, if available
            foreach (var comp in componentList)
            {
                if (model.Contains(comp) || comp.Model is EndConnection)
                {
                    source = comp;
                    break;
                }
            }

            // Determine if source is a gasket
            var isSrcGasket = source != null ? source.Model.IsGasket() : false;

            // Lets try and determine the source and target during our first pass,
            // do not databind them yet, this will occur during databinding after
            // parsing is completed, since the PCF version is out of date.
            if (componentList.Count > 2)
            {
                // First see if there is a reinforcement pad
                PCFComponent reinforcementPad = null;
                foreach (var comp in componentList)
                {
                    if (comp == source) continue;

                    if (comp.Model.IsReinforcementPad())
                    {
                        // Get the comp that does not relate to this reinforcement pad
                        var other = componentList.FirstOrDefault(n => !n.Model.Start.Point.IsEqualTo(comp.Model.CenterPoint) && !n.Model.End.Point.IsEqualTo(comp.Model.CenterPoint));

                        // Check if our source is this comp, and if so, change it to the reinforcement pad
                        if (source == other)
                        {
                            reinforcementPad = comp;
                            break;
                        }
                        else if (reinforcementPad == null)
                        {
                            reinforcementPad = comp;
                        }
                    }
                    if (isSrcGasket && comp.Model.IsBolt())
                    {
                        reinforcementPad = comp;
                        break;
                    }
                    else if (comp.Model.IsWeld())
                    {
                        // Always set the weld connection as the target
                        reinforcementPad = comp;
                    }
                }

                if (reinforcementPad != null)
                {
                    target = reinforcementPad;
                }
                else
                {
                    foreach (var comp in componentList)
                    {
                        if (comp == source) continue;

                        // A shared dynamic point means the source ends partway along this
                        // component. No break follows, so the last such component wins and can
                        // replace an earlier point-component pick.
                        if (source != null && comp.Model.DynamicConnectionPoints.Count() > 0)
                        {
                            // Check if our source's connection point is a dynamic connection point on our component, and if so, swap the components
                            var points = source.Model.ConnectionPoints.Select(pt => pt.Point);
                            if (comp.Model.DynamicConnectionPoints.Select(pt => pt.Point)
                                .Intersect(points, Point3dComparer.Default).Count() > 0)
                            {
                                target = comp;
                            }
                        }

                        if (target == null && comp.Model.IsPointComponent())
                        {
                            // Is it a point component
                            target = comp;
                        }
                    }
                }
            }

            // Check our target and source still being invalid
            if ((source == null || target == null))
            {
                // For example, with [A, B] and no source found, A becomes the source and B the
                // target. If B was found as the source, A becomes the target.
                foreach (var comp in componentList)
                {
                    // We're looking for 1 source and 1 target
                    if (source == null && comp != target)
                    {
                        // Set our source if it is null
                        source = comp;
                    }
                    else if (target == null && comp != source)
                    {
                        // Set our target if it is null
                        target = comp;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the pair when the source is not a three-port fitting and has exactly one
        /// ToRelations entry, or when the target is not a three-port fitting and has exactly one
        /// FromRelations entry. Components not yet in the model count zero and never cause a swap.
        /// If both conditions hold, the pair still swaps only once.
        /// </summary>
        private static void SwapSourceAndTarget(PCFModel model, RelationType relationType, ref PCFComponent source, ref PCFComponent target)
        {
            // Determine if we need to swap around the assignments,
            // Fittings must never have more than one source, so we'll
            // make them the target when they have one source, determined from
            // the count of the component's related graph
            var srcCount = 0;
            if (model.Contains(source))
            {
                srcCount = model.ToRelations(relationType, source).Count();
            }
            var tgtCount = 0;
            if (model.Contains(target))
            {
                tgtCount = model.FromRelations(relationType, target).Count();
            }

            if ((!(source.Model is ThreePortFitting) && srcCount == 1) ||
                (!(target.Model is ThreePortFitting) && tgtCount == 1))
            {
                Swap(ref source, ref target);
            }
        }

        /// <summary>
        /// Creates one relation at ptKey using named connection points. It gives up if either
        /// component has no connection point there. When both components extend from the point in
        /// the same direction, one of them must sit partway along the other, so a dynamic point at
        /// ptKey replaces the endpoint. The source is checked first. The relation is skipped if
        /// either point has no name.
        /// </summary>
        private static void RelateSourceAndTarget(PCFModel model, RelationType relationType, Point3d ptKey, PCFComponent source, PCFComponent target)
        {
            if (!GetUnrelatedPointOrDefault(ptKey, source, model, out IsoPoint3d sourcePoint) ||
                !GetUnrelatedPointOrDefault(ptKey, target, model, out IsoPoint3d targetPoint))
            {
                return;
            }

            // Verify the points are correct by checking the
            // direction the pipe is oriented in respect to the components
            var srcVectorTo = sourcePoint.Point.GetVectorTo(source.Model.CenterPoint);
            var tgtVectorTo = targetPoint.Point.GetVectorTo(target.Model.CenterPoint);

            // A zero vector means the point is the component's centre, and no direction can be
            // compared.
            if (!srcVectorTo.IsZeroLength() && !tgtVectorTo.IsZeroLength())
            {
                if (Util.IsApproxCodirectionalTo(srcVectorTo, tgtVectorTo))
                {
                    if (source.Model.DynamicConnectionPoints.Any(p => Point3dComparer.Default.Equals(p, ptKey)))
                    {
                        sourcePoint = source.Model.DynamicConnectionPoints.First(p => Point3dComparer.Default.Equals(p, ptKey));
                    }
                    else if (target.Model.DynamicConnectionPoints.Any(p => Point3dComparer.Default.Equals(p, ptKey)))
                    {
                        targetPoint = target.Model.DynamicConnectionPoints.First(p => Point3dComparer.Default.Equals(p, ptKey));
                    }
                }
            }

            // Add point names to the relation between the source and target
            if (string.IsNullOrEmpty(sourcePoint.Name) || string.IsNullOrEmpty(targetPoint.Name))
                return;

            model.Relate(relationType, source, target, sourcePoint.Name, targetPoint.Name);
        }

        /// <summary>
        /// Finds the host an add-on fitting sits on and records RIP relations from host to add-on.
        /// When a connector (weld) distinct from the host is given, the relations pass through it.
        /// Flow arrows, supports and floor symbols are skipped. Candidates are the model's
        /// components plus every list still in the dictionary, with pipes first. A pipe the add-on
        /// lies on is chosen first. After that comes another fitting accepted by the anchor check
        /// or by IsFittingConnectedOnFitting, excluding the add-on itself and the connector.
        /// </summary>
        private static void RelateAddOnFitting(PCFComponent currentComp, PCFModel model, Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFComponent connector)
        {
            PCFComponent relatable = null;
            bool isSource = false;

            var addon = currentComp.Model as Fitting;
            var anchorFitting = currentComp.Model as AnchorFitting;
            if (addon.ClassName == "FLOW-ARROW" || addon.ClassName == "SUPPORT" || addon.ClassName == "FLOOR-SYMBOL")
            {
                return;
            }

            IEnumerable<PCFComponent> alist = model.Components;

            var listList = componentDictionary.Values.ToList();
            // A component can appear both in the model and in several lists, but the first match
            // wins, so repeats only cost extra checks.
            listList.ForEach(l => alist = alist.Concat(l));

            // Ordering by a bool with descending order puts pipes (true) ahead of all other
            // components.
            alist = alist.OrderByDescending(c => c.Model is Pipe);

            foreach (var pcfc in alist)
            {
                if (pcfc.Model is Pipe)
                {
                    Pipe pipe = (Pipe)pcfc.Model;
                    if (addon.IsFittingConnectedOnPipe(pipe))
                    {
                        relatable = pcfc;
                        isSource = true;
                        break;
                    }
                }
                else if (anchorFitting != null && pcfc.Model is Fitting)
                {
                    if (currentComp == pcfc || connector == pcfc) continue;

                    if (anchorFitting.IsAnchorFittingConnectedOnFitting(pcfc.Model, currentComp.Model))
                    {
                        relatable = pcfc;
                        isSource = true;
                        break;
                    }
                }
                else if (pcfc.Model is Fitting && !(pcfc.Model is EndConnection))
                {
                    if (currentComp == pcfc || connector == pcfc) continue;

                    Fitting f = (Fitting)pcfc.Model;
                    if (addon.IsFittingConnectedOnFitting(f))
                    {
                        relatable = pcfc;
                        isSource = true;
                        break;
                    }
                }
            }

            // reorient dynamic points from the fitting connected to the pipe
            if (relatable != null)
            {
                Component relatableModel = relatable.Model;
                // The diameter comes from the host's first connection point that has a nonzero
                // diameter. It fills any zero diameter on the add-on so the relation keeps a
                // usable size.
                double diamResource = relatableModel.ConnectionPoints.FirstOrDefault(p => p.Diameter != 0).Diameter;
                if (diamResource != 0)
                {
                    if (addon.Start.Diameter == 0)
                    {
                        addon.Start.Diameter = diamResource;
                    }
                    if (addon.End.Diameter == 0)
                    {
                        addon.End.Diameter = diamResource;
                    }
                }
                IsoPoint3d dynConn = isSource ? addon.Start : addon.End;
                // The original name is captured before the point is renamed. It names the add-on's
                // side of the relation, while the new name names the host's side.
                var dynConnName = dynConn.Name;
                dynConn.Direction = addon.YAxis;
                // If the host already has a dynamic point at this location, its name is reused, so
                // repeated add-ons share one point.
                if (relatableModel.DynamicConnectionPoints.Any(p => p.Point.IsEqualTo(dynConn)))
                    dynConn.Name = relatableModel.DynamicConnectionPoints.Find(p => p.Point.IsEqualTo(dynConn)).Name;
                else
                {
                    // A host with two dynamic points, for example, gets a new one named "D3",
                    // which is then appended to its list.
                    dynConn.Name = "D" + (relatableModel.DynamicConnectionPoints.Count + 1);
                    relatableModel.DynamicConnectionPoints.Add(dynConn);
                }
                // make sure it has a diameter or else the relation will be removed later
                if (isSource)
                {
                    // The chain runs host → connector → add-on, using the connector's start name
                    // on its way in and its end name on its way out.
                    if (connector != null && connector != relatable)
                    {
                        model.Relate(RelationType.RIP, relatable, connector, dynConn.Name, connector.Model.Start.Name);
                        model.Relate(RelationType.RIP, connector, currentComp, connector.Model.End.Name, dynConnName);
                    }
                    else
                        model.Relate(RelationType.RIP, relatable, currentComp, dynConn.Name, dynConnName);
                }
                else
                {
                    if (connector != null && connector != relatable)
                    {
                        model.Relate(RelationType.RIP, currentComp, connector, dynConnName, connector.Model.Start.Name);
                        model.Relate(RelationType.RIP, connector, relatable, connector.Model.End.Name, dynConn.Name);
                    }
                    else
                        model.Relate(RelationType.RIP, currentComp, relatable, dynConnName, dynConn.Name);
                }
            }
        }

        /// <summary>
        /// Returns the component's connection point that lies at the given location, or false if
        /// there is none. When several lie there, as with a component whose ends coincide, it
        /// prefers one whose name is not yet used as a SourcePointName in the component's
        /// connections. For example, if start is already used, end is returned.
        /// </summary>
        private static bool GetUnrelatedPointOrDefault(Point3d point, PCFComponent component, PCFModel model, out IsoPoint3d sourcePoint)
        {
            sourcePoint = default(IsoPoint3d);
            // The query is lazy, so it is re-evaluated by each Count and First below.
            var points = component.Model.ConnectionPoints.Where(p => Point3dComparer.Default.Equals(p, point));

            if (points.Count() == 0) return false;

            sourcePoint = points.First();
            if (points.Count() > 1)
            {
                // Check if the source point is already defined as a source, connections are made as:
                // Source Component Source Point -> Target Component Target Point
                List<string> conns = model.FindConnections(component).Select(c => c.SourcePointName).ToList();
                IEnumerable<IsoPoint3d> soloPoints = points.Where(p => !conns.Contains(p.Name));

                // Set the point if there are any values
                if (soloPoints.Count() > 0)
                {
                    sourcePoint = soloPoints.First();
                }
            }

            return true;
        }

        /// <summary>
        /// Treats relations as undirected to find the disconnected groups of the model. It returns
        /// one clone per group, marked IsSplit, holding that group's components and relations. It
        /// returns null when there are fewer than two groups, including an empty model.
        /// </summary>
        public static List<PCFModel> ConnectedComponentsAlgorithm(PCFModel model)
        {
            if (model is null) throw new ArgumentNullException();

            // Use a connected components algorithm to detect our various
            // subportions of the current graph and split them into their own
            // separate PCFModels which can possibly be solved through databinding
            var algo = new ConnectedComponentsAlgorithm<PCFComponent, Relation<PCFComponent>>(
                new UndirectedBidirectionalGraph<PCFComponent, Relation<PCFComponent>>(
                    model.GetGraph(RelationType.All)));

            algo.Compute();

            List<PCFModel> models = null;
            if (algo.ComponentCount < 2)
            {
                return null;
            }

            models = new List<PCFModel>(algo.ComponentCount);
            for (int i = 0; i < algo.ComponentCount; i++)
            {
                // Create a clone of our current graphed model
                var sub = model.Clone();
                // The clone gets a fresh, empty graph so it starts with none of the original's
                // components.
                sub.SetComponents(new BidirectionalGraph<PCFComponent, Relation<PCFComponent>>());
                sub.IsSplit = true;

                foreach (var c in algo.Components.Where(c => c.Value == i))
                {
                    // Add each components associated with our created component
                    sub.Add(c.Key);
                }

                // Filtering on the source alone is enough, because both ends of a relation always
                // fall in the same connected group.
                sub.AddRelationRange(model.Relations.Where(r => sub.Contains(r.Source)));
                
                models.Add(sub);
            }

            return models;
        }

        /// <summary>
        /// Reverses the component's start and end. When a model is given, it also renames the
        /// matching point names in the component's relations; a null model skips that step.
        /// </summary>
        public static void SwapStartEndPoints(PCFComponent pcfc, PCFModel model)
        {
            // Swap the points
            if (pcfc is null) throw new ArgumentNullException();

            // Swap and update the components connections
            pcfc.Model.SwapStartEndPoints();

            if (model != null)
            {
                UpdateConnections(pcfc, model);
            }
        }

        /// <summary>
        /// For each RIP relation that is a PCFConnection, it renames the side that belongs to this
        /// component, swapping start and end names with a case-insensitive match. Names matching
        /// neither are left as they are. For a relation from the component to itself, only the
        /// source side is changed.
        /// </summary>
        public static void UpdateConnections(PCFComponent pcfc, PCFModel model)
        {
            if (pcfc is null || model is null) throw new ArgumentNullException();

            // Update the component connections
            foreach (var conn in model.FindRelations(RelationType.RIP, pcfc).OfType<PCFConnection<PCFComponent>>())
            {
                if (conn.Source == pcfc)
                {
                    if (string.Compare(conn.SourcePointName, pcfc.Model.Start.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conn.SourcePointName = pcfc.Model.End.Name;
                    }
                    else if (string.Compare(conn.SourcePointName, pcfc.Model.End.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conn.SourcePointName = pcfc.Model.Start.Name;
                    }

                    continue;
                }

                if (string.Compare(conn.TargetPointName, pcfc.Model.Start.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    conn.TargetPointName = pcfc.Model.End.Name;
                }
                else if (string.Compare(conn.TargetPointName, pcfc.Model.End.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    conn.TargetPointName = pcfc.Model.Start.Name;
                }
            }
        }

        /// <summary>
        /// Splitting with a null separator array breaks the line on any whitespace and drops empty
        /// entries. For example, "A B C D E F" gives "E", and a line with fewer than five tokens
        /// gives null. A null input throws.
        /// </summary>
        public static string ParseConnectionType(string input)
        {
            string[] splitString = input.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (splitString != null && splitString.Length >= 5)
            {
                return splitString[4];
            }
            return null;
        }
    }
}
