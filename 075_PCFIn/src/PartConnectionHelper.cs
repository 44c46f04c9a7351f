/*
 * Joins the drawing parts created for an imported PCF model by walking the model's piping-element
 * relation graph. ConnectParts(PCFModel) first handles the groups tied to components with dynamic
 * connection points, then every remaining edge, and passes each edge to ConnectPart. ConnectPart
 * either builds a weld, gasket, clamp or gland flange through ConnectThroughConnectorComp, or
 * joins two pipe or fitting parts directly through AutoConnect. Port matching compares component
 * connection points within the PCFBIGFUZZZ tolerance, maps point names onto part ports with
 * ReversePortName, and skips LAP ends. The model's CompObjectDictionary, which maps component ids
 * to drawing object ids, is shared state: parts must already be in it, and placed connectors are
 * added to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PCFIn;
using ConnectionType = Autodesk.ProcessPower.PCFIn.ConnectionType;
using QuickGraph;
using QuickGraph.Algorithms.ConnectedComponents;

namespace PCFIn;

/// <summary>
/// Holds the two tolerance fields and static helpers only; all database work runs in transactions
/// on the active document's database.
/// </summary>
internal static class PartConnectionHelper
{
    /// <summary>
    /// Tight tolerance. PCFFuzzyZero accepts values strictly between -0.01 and 0.01. It is also
    /// passed to ToleranceTempChanger in ConnectParts and is the tolerance for touching points in
    /// FindMatchedPortEndType.
    /// </summary>
    static double PCFFUZZZ = 0.01;
    /// <summary>
    /// Loose tolerance for matching connection points and ports: a gap of 1.2 counts as touching, a
    /// gap of exactly 1.5 does not.
    /// </summary>
    static double PCFBIGFUZZZ = 1.5;
    /// <summary>
    /// 判断符号工程管线零容差
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static bool PCFFuzzyZero(double num)
    {
        // Both bounds are exclusive, so 0.005 and -0.009 pass while exactly 0.01 fails.
        return (num < PCFFUZZZ && num > -PCFFUZZZ);
    }

    /// <summary>
    /// Same open-interval test against PCFBIGFUZZZ; callers pass vector lengths, which are never
    /// negative, so in practice this means length &lt; 1.5.
    /// </summary>
    public static bool PCFBigFuzzyZero(double num)
    {
        return (num < PCFBIGFUZZZ && num > -PCFBIGFUZZZ);
    }

    /// <summary>
    /// Entry point that links all parts of the model; nothing happens for a null model or an empty
    /// component-to-object map, since every connection needs object ids from that map.
    /// </summary>
    public static void ConnectParts(PCFModel model)
    {
        if (model == null)
        {
            return;
        }

        var dic = model.CompObjectDictionary;
        if (dic == null || dic.Count == 0)
        {
            return;
        }

        // Everything below runs inside the using block, so the ToleranceTempChanger built from
        // PCFFUZZZ is disposed when connecting ends, even after an exception.
        using (new ToleranceTempChanger(PCFFUZZZ, PCFFUZZZ))
        {
            // Ids of components already processed by ConnectPart; it is shared by both passes, so
            // a later edge whose target is listed here gets its ends swapped.
            List<long> handled = new List<long>();
            // Graph of PIPINGELEMENT relations; both passes read edges from it, and only its clone
            // below is cut.
            BidirectionalGraph<PCFComponent, Relation<PCFComponent>> pcfgraph = model.GetGraph(RelationType.PIPINGELEMENT) as BidirectionalGraph<PCFComponent, Relation<PCFComponent>>;

            // Components with at least one dynamic connection point; the first pass works only on
            // the groups these belong to. The query is lazy and runs again for each Count, Select
            // and Where below.
            var weldcomponents = model.Components.Where(c => c.DynamicConnectionIsoPoints.Count() > 0);
            if (weldcomponents.Count() > 0)
            {
                // For each such component, take its connections where neither end point name
                // starts with "D"; these are the links cut before grouping.
                var removeconnections = weldcomponents.Select(c =>
                {
                    return model.FindConnections(c).Where(x =>
                    {
                        return !x.SourcePointName.StartsWith("D", StringComparison.Ordinal) &&
                               !x.TargetPointName.StartsWith("D", StringComparison.Ordinal);
                    });
                }).SelectMany(c => c);

                // The cut is made on a clone, in either edge direction, so the original graph
                // keeps every edge for the lookups and the second pass.
                BidirectionalGraph<PCFComponent, Relation<PCFComponent>> dupgraph = pcfgraph.Clone();
                dupgraph.RemoveEdgeIf(c =>
                {
                    return removeconnections.Any(d => d.Source == c.Source && d.Target == c.Target ||
                                                      d.Source == c.Target && d.Target == c.Source);
                });
                // Only edges go into the undirected graph, so a component left with no edge after
                // the cut is not a vertex and gets no group index.
                var undirected = dupgraph.Edges.ToUndirectedGraph<PCFComponent, Relation<PCFComponent>>();
                var componentsAlgorithm = new ConnectedComponentsAlgorithm<PCFComponent, Relation<PCFComponent>>(undirected);
                // Components maps each vertex to a group index; for example, edges A–B and C–D
                // give A and B one index and C and D another.
                componentsAlgorithm.Compute();

                // Group index of each dynamic-point component that is still a vertex; the
                // ContainsKey guard avoids a KeyNotFoundException for the isolated ones.
                var indices = weldcomponents.Where(c => componentsAlgorithm.Components.ContainsKey(c))
                                            .Select(c => componentsAlgorithm.Components[c]);
                // Groups the vertices by index so the members of each group can be walked.
                var lookups = componentsAlgorithm.Components.ToLookup(c => c.Value);
                foreach (int index in indices)
                {
                    var conns = (lookups[index].Select(c => c.Key));
                    // Walks consecutive members in pairs: for members [P, Q, R] it tries P–Q, then
                    // Q–R. The counter i advances through the ++i in the body, not in the loop
                    // header.
                    for (int i = 0; i < conns.Count() - 1;)
                    {
                        PCFComponent source = conns.ElementAt(i);
                        PCFComponent target = conns.ElementAt(++i);
                        Relation<PCFComponent> edge = null;
                        // Members come in group order, not graph order, so the edge is looked up
                        // in both directions; a pair with no direct edge in the full graph is
                        // skipped.
                        if (pcfgraph.TryGetEdge(source, target, out edge) ||
                            pcfgraph.TryGetEdge(target, source, out edge))
                        {
                            ConnectPart(model, edge, handled, dic);
                        }
                    }
                }
            }

            // Second pass over every edge of the full graph; ConnectPart returns early for edges
            // already marked handled by the first pass or by a connector.
            foreach (Relation<PCFComponent> edge in pcfgraph.Edges)
            {
                ConnectPart(model, edge, handled, dic);
            }
        }
    }

    /// <summary>
    /// Handles one graph edge. Only PCFConnection edges not yet handled go on. Edges with a
    /// connector go to ConnectThroughConnectorComp, and plain pipe or fitting pairs go to
    /// AutoConnect, whose result is stored in BeHandled.
    /// </summary>
    private static void ConnectPart(PCFModel model, Relation<PCFComponent> edge, List<long> handled,
                                    Dictionary<long, ObjectId> dic)
    {
        if (!(edge is PCFConnection<PCFComponent>))
        {
            return;
        }

        // The type test above guarantees this cast is not null.
        PCFConnection<PCFComponent> conn = edge as PCFConnection<PCFComponent>;

        if (conn.BeHandled)
        {
            return;
        }

        // deal with connection of weld, gasket or clamp
        PCFComponent connectorComp;

        // If either end is a weld, gasket, clamp or gland flange, the whole joint through that
        // connector is built there, and this edge is not connected directly.
        if (DoesInvolveConnectorComp(conn, out connectorComp))
        {
            ConnectThroughConnectorComp(connectorComp, model);
            return;
        }

        PCFComponent source = conn.Source;
        PCFComponent target = conn.Target;

        // Edges touching an EndConnection model or a stub end stay unconnected and are not
        // recorded in handled.
        if (source.Model is EndConnection || target.Model is EndConnection)
        {
            return;
        }

        if (source.BeStubEnd() || target.BeStubEnd())
        {
            return;
        }

        // If the target was already processed, conn becomes a new connection with its ends and
        // point names exchanged; the source and target locals keep the values read above.
        if (handled.Contains(target.Id))
        {
            conn =
                new PCFConnection<PCFComponent>(conn.Target, conn.Source, conn.TargetPointName, conn.SourcePointName,
                                                conn.Type);
        }
        try
        {
            // common part, auto-connect it
            if (!source.BePipeOrFitting() || !target.BePipeOrFitting())
            {
                return;
            }

            // make sure that the connected parts have object id
            if (!dic.ContainsKey(source.Id) || !dic.ContainsKey(target.Id))
            {
                return;
            }

            // True once the ports matched, faced roughly opposite and Connect was called; see
            // AutoConnect.
            conn.BeHandled = AutoConnect(dic, source, target);
        }
        catch (Exception ex)
        {
            // An exception is written as a debug message, and both ids are still recorded below.
            Utils.PrintDebugMessage(ex.ToString());
        }
        // Recording both ids here is what triggers the end swap above for later edges that share
        // these components.
        if (!handled.Contains(source.Id))
        {
            handled.Add(source.Id);
        }

        if (!handled.Contains(target.Id))
        {
            handled.Add(target.Id);
        }
    }

    /// <summary>
    /// 两个通过连接件连接的管道需要以连接件对齐，辅助方法
    /// </summary>
    /// <param name="pcfConnection">PCFConnection</param>
    /// <param name="connectorComp">连接件</param>
    /// <returns>连接的组件是否是连接件</returns>
    private static bool DoesInvolveConnectorComp(PCFConnection<PCFComponent> pcfConnection, out PCFComponent connectorComp)
    {
        // connectorComp is null on every false return.
        connectorComp = null;
        if (pcfConnection == null)
        {
            return false;
        }

        PCFComponent source = pcfConnection.Source;
        PCFComponent target = pcfConnection.Target;

        // The source is tested first, so when both ends are connectors the source is returned.
        if (BeConnectorComp(source))
        {
            connectorComp = source;
        }
        else if (BeConnectorComp(target))
        {
            connectorComp = target;
        }

        if (connectorComp == null)
        {
            return false;
        }

        return true;
    }

    //  主要是考虑垫片连接的情形
    private static bool BeConnectorComp(PCFComponent comp)
    {
        // A component counts as a connector when it is a weld, gasket or clamp, or a flange that
        // FlangeIsGland reports as a gland; anything else, including other flanges, reaches the
        // false at the end.
        if (comp.BeWeld())
        {
            return true;
        }

        if (comp.BeGasket())
        {
            return true;
        }

        if (comp.BeClamp())
        {
            return true;
        }

        if (comp.FlangeIsGland())
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Collects the components reached from a connector through any chain of connectors, then drops
    /// the connectors. For pipe A – gasket G – weld W – pipe B, starting at G, the walk visits G,
    /// A, W and B and returns A and B.
    /// </summary>
    private static IEnumerable<PCFComponent> FindConnectedCompsExceptConnector(PCFComponent connectorComp, PCFModel model)
    {
        List<PCFComponent> results = new List<PCFComponent>();
        List<PCFComponent> connectedComps = new List<PCFComponent>();
        // The list is filled in place by the recursive walk.
        FindConnectedThroughComp(connectorComp, model, ref connectedComps);

        foreach (var comp in connectedComps)
        {
            if (BeConnectorComp(comp))
            {
                continue;
            }

            results.Add(comp);
        }

        return results;
    }

    /// <summary>
    /// Depth-first walk that adds every component it reaches once but expands only through
    /// connectors, so on each side it stops at the first pipe or fitting.
    /// </summary>
    private static void FindConnectedThroughComp(PCFComponent comp, PCFModel model, ref List<PCFComponent> connectedComps)
    {
        if (comp == null || model == null)
        {
            return;
        }

        // The list doubles as the visited set; checking it before each recursion keeps a cycle of
        // connections from looping.
        if (!connectedComps.Contains(comp))
        {
            connectedComps.Add(comp);
        }

        if (!BeConnectorComp(comp))
        {
            return;
        }

        var comps = model.FindConnected(comp);
        foreach (var con in comps)
        {
            if (connectedComps.Contains(con))
            {
                continue;
            }

            FindConnectedThroughComp(con, model, ref connectedComps);
        }
    }

    /// <summary>
    /// Builds the connector part between its two neighbours and joins both sides. It erases the
    /// appended connector when pairing or the connection check fails, and returns whether the joint
    /// was made.
    /// </summary>
    private static bool ConnectThroughConnectorComp(PCFComponent connectorComp, PCFModel model)
    {
        bool ret = true;
        if (connectorComp == null || model == null)
        {
            return false;
        }

        var dic = model.CompObjectDictionary;
        if (dic == null || dic.Count == 0)
        {
            return false;
        }

        // Neighbours are found through chains of connectors, with the connectors themselves left
        // out.
        var adjacentComps = FindConnectedCompsExceptConnector(connectorComp, model);

        // Exactly two non-connector neighbours are needed, one for each side. A dangling weld or a
        // three-way junction returns here without marking any relation handled, so other edges may
        // try this connector again.
        if (adjacentComps.Count() != 2)
        {
            return false;
        }

        // Which neighbour is first follows the walk order; GetConnectionPairs aligns the connector
        // to the first one.
        PCFComponent adjacentComp1 = adjacentComps.ElementAt(0);
        PCFComponent adjacentComp2 = adjacentComps.ElementAt(1);

        // Both neighbours must already have drawing parts in the model's map.
        if (!dic.ContainsKey(adjacentComp1.Id) || !dic.ContainsKey(adjacentComp2.Id))
        {
            return false;
        }

        ObjectId adjacentPart1ObjId = dic[adjacentComp1.Id];
        ObjectId adjacentPart2ObjId = dic[adjacentComp2.Id];

        if (adjacentPart1ObjId.IsNull || !adjacentPart1ObjId.IsValid || adjacentPart2ObjId.IsNull || !adjacentPart2ObjId.IsValid)
        {
            return false;
        }

        // create connector part
        ObjectId connectorObjId;
        // A weld takes its connection type from the end types at the neighbours' touching points,
        // and this is set before the part is created from the component.
        if (connectorComp.BeWeld())
        {
            ConnectionType connType = FindConnectionType(adjacentComp1, adjacentComp2, connectorComp);
            connectorComp.WeldConnectionType = connType;
        }

        connectorObjId = ObjectId.Null;
        // The part object is disposed at the end of the using block; the id returned by Append is
        // what the later steps work with.
        using (Part connectorPart = PartFactory.GetFactory().CreateConnector(connectorComp))
        {
            if (null == connectorPart)
            {
                return false;
            }

            // A gland flange is placed here by PartAlignment, which is why it later uses the
            // direction-checked pairing and not the one that moves the connector.
            if (connectorComp.FlangeIsGland())
            {
                PartAlignment.AlignPart(connectorPart, model, connectorComp);
            }

            connectorObjId = PartFactory.Append(connectorPart);
        }

        if (connectorObjId.IsNull || !connectorObjId.IsValid)
        {
            return false;
        }

        // Null means an id was invalid, and an empty list means no matching ports; both lead to
        // erasing the connector.
        List<Tuple<Pair, Pair>> pairs = null;
        if (connectorComp.FlangeIsGland())
        {
            pairs = GetConnectionPairsWithDirectionCheck(adjacentPart1ObjId, adjacentPart2ObjId, connectorObjId,
                                                         adjacentComp1, adjacentComp2, connectorComp);
        }
        else
        {
            pairs = GetConnectionPairs(adjacentPart1ObjId, adjacentPart2ObjId, connectorObjId,
                                       adjacentComp1, adjacentComp2, connectorComp);
        }

        // if the connector can't be connected to the port, erase the connector
        if (pairs == null || pairs.Count == 0)
        {
            EraseDBObject(connectorObjId);
            ret = false;
        }
        else
        {
            // All pairs are connected first and checked only afterwards, so a failure on either
            // side erases the connector after both sides were attempted.
            foreach (Tuple<Pair, Pair> pair in pairs)
            {
                ConnectParts(pair);
            }

            foreach (Tuple<Pair, Pair> pairTuple in pairs)
            {
                var firstPair = pairTuple.Item1;
                var nextPair = pairTuple.Item2;
                var connectionManager = new ConnectionManager();
                // A pair with either port still unconnected counts as failure, and the loop stops
                // at the first one.
                if (!connectionManager.IsConnected(firstPair) || !connectionManager.IsConnected(nextPair))
                {
                    EraseDBObject(connectorObjId);
                    ret = false;
                    break;
                }
            }
        }

        // Only a connector that stays in the drawing is recorded in the map, so later lookups find
        // its object id.
        if (ret)
        {
            dic[connectorComp.Id] = connectorObjId;
        }

        // Direct relations between each neighbour and the connector are marked handled whether or
        // not ret is true, so ConnectPart does not try this joint again.
        IEnumerable<Relation<PCFComponent>> rels = model.FindRelationsBetween(adjacentComp1, connectorComp);
        var ConnRels = model.FindRelationsBetween(adjacentComp2, connectorComp);
        foreach (var r in rels.Union(ConnRels))
        {
            if (!(r is PCFConnection<PCFComponent>))
            {
                continue;
            }
            (r as PCFConnection<PCFComponent>).BeHandled = true;
        }

        return ret;
    }

    /// <summary>
    /// Joins two pipe or fitting parts directly. It finds the nearest matching port pair, requires
    /// roughly opposite directions, then calls RoutingHelper.Connect. Callers must have checked
    /// that both ids are in dic, since the map is indexed directly.
    /// </summary>
    private static bool AutoConnect(Dictionary<long, ObjectId> dic, PCFComponent source, PCFComponent target)
    {
        if (dic == null || dic.Count == 0)
        {
            return false;
        }

        ObjectId part1ObjId = dic[source.Id];
        ObjectId part2ObjId = dic[target.Id];

        if (part1ObjId.IsNull || !part1ObjId.IsValid || part2ObjId.IsNull || !part2ObjId.IsValid)
        {
            return false;
        }

        // Null when no unconnected, compatible port pair lies within 1.5 units.
        Tuple<Pair, Pair> ConnPairs = GetConnectionPairs(part1ObjId, part2ObjId, source, target);
        if (ConnPairs == null)
        {
            return false;
        }

        Vector3d VectorOfPart1 = ConnPairs.Item1.Port.Direction;
        Vector3d VectorOfPart2 = ConnPairs.Item2.Port.Direction;

        // A zero-length direction has no angle, so such a pair is rejected.
        if (VectorOfPart1.IsZeroLength() || VectorOfPart2.IsZeroLength())
        {
            return false;
        }

        // The ports must face each other: the angle between one direction and the reverse of the
        // other may be at most 3.14/6 ≈ 0.523 rad, about 30°. For example, (1,0,0) and (-1,0,0)
        // give 0 and pass, while (1,0,0) and (0,1,0) give about 1.571 and fail.
        if (VectorOfPart1.GetAngleTo(-VectorOfPart2) > (3.14 / 6.0))
        {
            return false;
        }

        // Any exception from Connect is caught and dropped; the method still returns true, and
        // ConnectPart stores that in BeHandled.
        try
        {
            RoutingHelper.Connect(ConnPairs.Item1, ConnPairs.Item2, false, false, true, PCFSetting.CurrentPCFSetting.LineGroupId, null,
                                  TranslateHelper.PCFINTolerance);
        }
        catch (Exception)
        {
        }

        return true;
    }

    /// <summary>
    /// Chooses the weld connection type from the end types where each neighbour touches the
    /// connector. Codes are checked in the order SC, SW, BW/BV, WW, and either side can supply the
    /// code, so ends "BW" and "SC" give SOCKET. When none of these codes appears, a
    /// WELD-REMARK-NUMBER attribute containing FUSION in any case gives WIRE.
    /// </summary>
    public static ConnectionType FindConnectionType(PCFComponent pipeOrFittingComp1, PCFComponent pipeOrFittingComp2,
                                                    PCFComponent connectorComp)
    {
        string PortOfPipe1EndType;
        FindMatchedPortEndType(pipeOrFittingComp1, connectorComp, out PortOfPipe1EndType);

        string PortOfPipe2EndType;
        FindMatchedPortEndType(pipeOrFittingComp2, connectorComp, out PortOfPipe2EndType);
        // BUTT is the result when no rule below applies, including when no touching point was
        // found and the end type stayed empty.
        ConnectionType connType = ConnectionType.BUTT;

        if (PortOfPipe1EndType == "SC" || PortOfPipe2EndType == "SC")
        {
            connType = ConnectionType.SOCKET;
        }
        else if (PortOfPipe1EndType == "SW" || PortOfPipe2EndType == "SW")
        {
            connType = ConnectionType.SLIPON;
        }
        else if (PortOfPipe1EndType == "BW" || PortOfPipe2EndType == "BW" ||
            PortOfPipe1EndType == "BV" || PortOfPipe2EndType == "BV")
        {
            connType = ConnectionType.BUTT;
        }
        else if (PortOfPipe1EndType == "WW" || PortOfPipe2EndType == "WW")
        {
            connType = ConnectionType.WIRE;
        }
        else
        {
            // The attribute key is checked first, so a component without it keeps BUTT.
            if (connectorComp.Model.Attributes.AllKeys.Contains("WELD-REMARK-NUMBER"))
            {
                string remarkNum = connectorComp.Model.Attributes["WELD-REMARK-NUMBER"];
                if (!string.IsNullOrEmpty(remarkNum) && remarkNum.ToUpper().Contains("FUSION"))
                {
                    connType = ConnectionType.WIRE;
                }
            }
        }

        return connType;
    }

    /// <summary>
    /// Lists the components next to pcfComp, looking one step through any adjacent connector. The
    /// connector's other neighbours are added in place of the connector itself, pcfComp is left
    /// out, and duplicates are dropped. Components reached through a connector are not checked for
    /// being connectors themselves.
    /// </summary>
    public static List<PCFComponent> FindConnectedCompExceptConnector(PCFModel model, PCFComponent pcfComp)
    {
        List<PCFComponent> comps = new List<PCFComponent>();
        foreach (PCFComponent comp in model.FindConnected(pcfComp))
        {
            if (BeConnectorComp(comp))
            {
                foreach (PCFComponent c in model.FindConnected(comp))
                {
                    if (c == pcfComp)
                    {
                        continue;
                    }

                    if (comps.Contains(c))
                    {
                        continue;
                    }

                    comps.Add(c);
                }

                continue;
            }

            if (comps.Contains(comp))
            {
                continue;
            }

            comps.Add(comp);
        }

        return comps;
    }

    // find connected port on the specified component except connector comps
    public static Port FindConnectedPortExceptConnector(PCFModel model, PCFComponent comp, IEnumerable<PCFComponent> connectedComps, Dictionary<long, ObjectId> createdParts, out (Port, Port) movedport)
    {
        // Returns the first run or branch port, on the created part of a connected component, that
        // sits exactly at comp's model start or end. When a part has no such port, movedport is
        // filled from connection points within 1.5 units instead.
        Port matchedPort = null;
        // movedport starts empty and is not reset between components or point pairs, so it keeps
        // the last close pair found.
        movedport = (null, null);
        bool foundMatchedPort = false;
        var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        foreach (PCFComponent PCFComp in connectedComps)
        {
            // Components without a created part are skipped.
            if (!createdParts.Keys.Contains(PCFComp.Id))
            {
                continue;
            }

            ObjectId partObjId = createdParts[PCFComp.Id];
            using (var t = db.TransactionManager.StartOpenCloseTransaction())
            {
                var part = t.GetObject(partObjId, OpenMode.ForRead) as Part;

                if (part != null)
                {
                    //尝试直接接到对端出口上
                    foreach (Port port in part.GetPorts(PortType.CATEGORY_RUN_OR_BRANCH))
                    {
                        // An exact position comparison against the model's start and end points;
                        // the first matching port ends the search for this part.
                        if (port.Position != comp.Model.Start && port.Position != comp.Model.End)
                        {
                            // if it's not start point or end point, skip it
                            continue;
                        }

                        foundMatchedPort = true;
                        matchedPort = port;
                        break;
                    }

                    // Fallback: pairs comp's connection points with this component's, and a pair
                    // closer than 1.5 units names the part port to move.
                    if (!foundMatchedPort)
                    {
                        foreach (IsoPoint3d portiso in comp.ConnectionIsoPoints)
                        {
                            foreach (IsoPoint3d portconn in PCFComp.ConnectionIsoPoints)
                            {
                                double length = (portiso - portconn).Length;
                                if (!PCFBigFuzzyZero(length) || !(length < 1000))
                                {
                                    continue;
                                }

                                // The point name is mapped through ReversePortName, and Item2 is
                                // the opposite end: S2 when the mapped name is S1, otherwise S1.
                                // For a reversed part, point S1 maps to port S2, so Item1 is S2
                                // and Item2 is S1.
                                string portname = ReversePortName(PCFComp, portconn.Name);
                                movedport.Item1 = part.FindPort(portname, PortType.CATEGORY_RUN_OR_BRANCH);
                                movedport.Item2 = string.Compare(portname, "S1", StringComparison.OrdinalIgnoreCase) == 0
                                                      ? part.FindPort("S2", PortType.CATEGORY_RUN_OR_BRANCH)
                                                      : part.FindPort("S1", PortType.CATEGORY_RUN_OR_BRANCH);
                            }
                        }
                    }
                }
                t.Commit();
            }

            // A direct match stops the scan of any further components.
            if (foundMatchedPort)
            {
                break;
            }
        }
        return matchedPort;

    }


    /// <summary>
    /// Pairs two pipe or fitting parts with a new connector. It finds the port on each part that
    /// touches the connector, moves the connector so its S1 meets part 1's port, and sets its last
    /// port onto part 2's port. It returns the pairs part 1 ↔ connector S1 and part 2 ↔ connector
    /// S2; null means an id was invalid, and an empty list means a side had no match.
    /// </summary>
    public static List<Tuple<Pair, Pair>> GetConnectionPairs(ObjectId objIdPipeOrFittingPart1,
                                                                  ObjectId objIdPipeOrFittingPart2,
                                                                  ObjectId objIdConnectorPart, PCFComponent source, PCFComponent target, PCFComponent connpt)
    {
        // Erased ids are rejected as well as null or invalid ones, since the parts are opened
        // below.
        bool objIdIsInvalid = objIdPipeOrFittingPart1.IsNull || objIdPipeOrFittingPart1.IsErased ||
                              !objIdPipeOrFittingPart1.IsValid;
        bool objId2IsInvalid = objIdPipeOrFittingPart2.IsNull || objIdPipeOrFittingPart2.IsErased ||
                               !objIdPipeOrFittingPart2.IsValid;
        bool objId3IsInvalid = objIdConnectorPart.IsNull || objIdConnectorPart.IsErased ||
                               !objIdConnectorPart.IsValid;

        if (objIdIsInvalid || objId2IsInvalid || objId3IsInvalid)
        {
            return null;
        }

        List<Tuple<Pair, Pair>> connectionPairs = new List<Tuple<Pair, Pair>>();

        Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction trans = curdb.TransactionManager.StartOpenCloseTransaction())
        {
            try
            {
                Part ThePart1 = null;
                Part ThePart2 = null;
                Connector TheNewConnector = null;
                // The connector is opened for write because AlignConnector transforms it and
                // SetOverrideLastPort changes it.
                ThePart1 = trans.GetObject(objIdPipeOrFittingPart1, OpenMode.ForRead) as Part;
                ThePart2 = trans.GetObject(objIdPipeOrFittingPart2, OpenMode.ForRead) as Part;
                TheNewConnector = trans.GetObject(objIdConnectorPart, OpenMode.ForWrite) as Connector;
                Port PortOfPart1 = null;
                bool matched1 = FindMatchedPort(ThePart1, TheNewConnector, source, connpt, out PortOfPart1);
                Port PortOfPart2 = null;
                bool matched2 = FindMatchedPort(ThePart2, TheNewConnector, target, connpt, out PortOfPart2);

                // Both sides must match; with only one, the list stays empty and the caller erases
                // the connector.
                if (matched1 && matched2)
                {
                    AlignConnector(TheNewConnector, PortOfPart1);
                    // The last port is placed at part 2's port and faces the opposite way, so the
                    // two meet face to face.
                    TheNewConnector.SetOverrideLastPort(PortOfPart2.Position, -PortOfPart2.Direction);
                    Pair pairPart1 = new Pair();
                    pairPart1.Port = PortOfPart1;
                    pairPart1.ObjectId = objIdPipeOrFittingPart1;
                    Pair pairConn = new Pair();
                    Port PortOfConnector1 = TheNewConnector.FindPort("S1", PortType.CATEGORY_RUN_OR_BRANCH);
                    pairConn.Port = PortOfConnector1;
                    pairConn.ObjectId = objIdConnectorPart;
                    Pair pairPart2 = new Pair();
                    pairPart2.Port = PortOfPart2;
                    pairPart2.ObjectId = objIdPipeOrFittingPart2;
                    Pair pairConn2 = new Pair();
                    Port PortOfConnector2 = TheNewConnector.FindPort("S2", PortType.CATEGORY_RUN_OR_BRANCH);
                    pairConn2.Port = PortOfConnector2;
                    pairConn2.ObjectId = objIdConnectorPart;
                    connectionPairs.Add(new Tuple<Pair, Pair>(pairPart1, pairConn));
                    connectionPairs.Add(new Tuple<Pair, Pair>(pairPart2, pairConn2));
                }
            }
            catch (Exception ex)
            {
                // The exception goes to PrintException and the transaction is still committed, so
                // the list holds whatever was added before the throw.
                PrintException(ex);
            }
            trans.Commit();
        }

        return connectionPairs;
    }

    /// <summary>
    /// Same pairing for gland flanges already placed by PartAlignment. There is no AlignConnector
    /// call, and each part's port must face exactly opposite the connector's port, checked through
    /// FindMatchedPortWithDirectionCheck.
    /// </summary>
    public static List<Tuple<Pair, Pair>> GetConnectionPairsWithDirectionCheck(ObjectId objIdPipeOrFittingPart1,
                                                                              ObjectId objIdPipeOrFittingPart2,
                                                                              ObjectId objIdConnectorPart, PCFComponent source, PCFComponent target, PCFComponent connpt)
    {
        bool objIdIsInvalid = objIdPipeOrFittingPart1.IsNull || objIdPipeOrFittingPart1.IsErased ||
                              !objIdPipeOrFittingPart1.IsValid;
        bool objId2IsInvalid = objIdPipeOrFittingPart2.IsNull || objIdPipeOrFittingPart2.IsErased ||
                               !objIdPipeOrFittingPart2.IsValid;
        bool objId3IsInvalid = objIdConnectorPart.IsNull ||
                               objIdConnectorPart.IsErased ||
                               !objIdConnectorPart.IsValid;

        if (objIdIsInvalid || objId2IsInvalid || objId3IsInvalid)
        {
            return null;
        }

        List<Tuple<Pair, Pair>> connectionPairs = new List<Tuple<Pair, Pair>>();

        Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction trans = curdb.TransactionManager.StartOpenCloseTransaction())
        {
            ConnectionManager connectionManager = new ConnectionManager();
            try
            {
                Part ThePart1 = null;
                Part ThePart2 = null;
                Connector TheNewConnector = null;
                ThePart1 = trans.GetObject(objIdPipeOrFittingPart1, OpenMode.ForRead) as Part;
                ThePart2 = trans.GetObject(objIdPipeOrFittingPart2, OpenMode.ForRead) as Part;
                TheNewConnector = trans.GetObject(objIdConnectorPart, OpenMode.ForWrite) as Connector;
                Port PortOfPart1;
                bool matched1 = FindMatchedPortWithDirectionCheck(ThePart1, TheNewConnector, source, connpt, out PortOfPart1);
                Port PortOfPart2;
                bool matched2 = FindMatchedPortWithDirectionCheck(ThePart2, TheNewConnector, target, connpt, out PortOfPart2);

                if (matched1 && matched2)
                {
                    TheNewConnector.SetOverrideLastPort(PortOfPart2.Position, -PortOfPart2.Direction);
                    Pair pairPart1 = new Pair();
                    pairPart1.Port = PortOfPart1;
                    pairPart1.ObjectId = objIdPipeOrFittingPart1;
                    Pair pairConn = new Pair();
                    Port PortOfConnector1 = TheNewConnector.FindPort("S1", PortType.CATEGORY_RUN_OR_BRANCH);
                    pairConn.Port = PortOfConnector1;
                    pairConn.ObjectId = objIdConnectorPart;
                    Pair pairPart2 = new Pair();
                    pairPart2.Port = PortOfPart2;
                    pairPart2.ObjectId = objIdPipeOrFittingPart2;
                    Pair pairConn2 = new Pair();
                    Port PortOfConnector2 = TheNewConnector.FindPort("S2", PortType.CATEGORY_RUN_OR_BRANCH);
                    pairConn2.Port = PortOfConnector2;
                    pairConn2.ObjectId = objIdConnectorPart;
                    connectionPairs.Add(new Tuple<Pair, Pair>(pairPart1, pairConn));
                    connectionPairs.Add(new Tuple<Pair, Pair>(pairPart2, pairConn2));
                }
            }
            catch (Exception ex)
            {
                PrintException(ex);
            }
            trans.Commit();
        }

        return connectionPairs;
    }

    /// <summary>
    /// Finds the one port pair that joins two pipe or fitting parts directly; it returns null for
    /// an invalid id, when no usable pair exists, or after an exception.
    /// </summary>
    public static Tuple<Pair, Pair> GetConnectionPairs(ObjectId objIdPipeOrFittingPart1, ObjectId objIdPipeOrFittingPart2,
                                                       PCFComponent source, PCFComponent target)
    {
        bool objIdIsInvalid = objIdPipeOrFittingPart1.IsNull || objIdPipeOrFittingPart1.IsErased ||
                              !objIdPipeOrFittingPart1.IsValid;
        bool objId2IsInvalid = objIdPipeOrFittingPart2.IsNull || objIdPipeOrFittingPart2.IsErased ||
                               !objIdPipeOrFittingPart2.IsValid;

        if (objIdIsInvalid || objId2IsInvalid)
        {
            return null;
        }

        Tuple<Pair, Pair> connectionPairs = null;

        Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction trans = curdb.TransactionManager.StartOpenCloseTransaction())
        {
            try
            {
                Part ThePart1 = null;
                Part ThePart2 = null;
                // Both parts are opened for write because FindMatchedConnectionPairs may replace a
                // dynamic port with a copy whose direction was changed.
                ThePart1 = trans.GetObject(objIdPipeOrFittingPart1, OpenMode.ForWrite) as Part;
                ThePart2 = trans.GetObject(objIdPipeOrFittingPart2, OpenMode.ForWrite) as Part;
                Tuple<Pair, Pair> conn;

                if (FindMatchedConnectionPairs(ThePart1, ThePart2, source, target, out conn))
                {
                    connectionPairs = conn;
                }
            }
            catch (Exception ex)
            {
                PrintException(ex);
            }
            trans.Commit();
        }

        return connectionPairs;
    }

    /// <summary>
    /// 按照连接件中存储的PORT信息，对齐连接件
    /// </summary>
    /// <param name="ConnectorPart">连接件</param>
    /// <param name="matchedPort">连接件的参考PORT信息</param>
    private static void AlignConnector(Part ConnectorPart, Port matchedPort)
    {
        // Builds a matrix that moves the connector's S1 port, with its normal, onto the matched
        // port and its normal, then applies it; the connector must be open for write.
        Port refPort = ConnectorPart.FindPort("S1", PortType.CATEGORY_RUN_OR_BRANCH);
        Matrix3d AlignMatrix = RoutingHelper.CalculateAttachMatrix(refPort,
                                                                   RoutingHelper.CalculateNormal(refPort, null),
                                                                   matchedPort,
                                                                   RoutingHelper.CalculateNormal(matchedPort, null));
        ConnectorPart.TransformBy(AlignMatrix);
    }

    /// <summary>
    /// Connects one port pair through ConnectionManager inside a full transaction. A null tuple
    /// does nothing, and a failure is passed to PrintException before the commit.
    /// </summary>
    public static void ConnectParts(Tuple<Pair, Pair> pairTuple)
    {
        if (pairTuple == null)
        {
            return;
        }

        Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction trans = curdb.TransactionManager.StartTransaction())
        {
            try
            {
                Pair PairOfPartPort = pairTuple.Item1;
                Pair PairOfConnectorPort = pairTuple.Item2;
                ConnectionManager connectionManager = new ConnectionManager();
                connectionManager.Connect(PairOfPartPort, PairOfConnectorPort);
            }
            catch (Exception ex)
            {
                PrintException(ex);
            }
            trans.Commit();
        }
    }

    /// <summary>
    /// Returns the pipe or fitting end type at the first of its connection points that lies within
    /// 0.01 of a connector point, skipping LAP ends on either side; endType stays empty when none
    /// matches.
    /// </summary>
    private static bool FindMatchedPortEndType(PCFComponent PipeOrFittingComp, PCFComponent ConnectorComp, out string endType)
    {
        endType = string.Empty;

        foreach (IsoPoint3d isoPtOfPipeOrFittingComp in PipeOrFittingComp.ConnectionIsoPoints)
        {
            foreach (IsoPoint3d isoPtOfConnectorComp in ConnectorComp.ConnectionIsoPoints)
            {
                string isoPtOfPipeOrFittingType = isoPtOfPipeOrFittingComp.ConnectionType;
                string isoPtOfConnCType = isoPtOfConnectorComp.ConnectionType;

                if (isoPtOfPipeOrFittingType != null && string.Compare(isoPtOfPipeOrFittingType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                if (isoPtOfConnCType != null && string.Compare(isoPtOfConnCType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                if (PCFFuzzyZero((isoPtOfPipeOrFittingComp.Point - isoPtOfConnectorComp.Point).Length))
                {
                    endType = isoPtOfPipeOrFittingComp.ConnectionType;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Among all port pairs of the two parts within 1.5 units, picks the first part's port from the
    /// closest pair, skipping LAP ends. For distances 1.2 and 0.4 it returns the port of the 0.4
    /// pair; 100000 serves only as a starting upper bound.
    /// </summary>
    private static bool FindMatchedPort(Part PipeOrFittingPart1, Part PipeOrFittingPart2, out Port portOfPipeOrFitting)
    {
        portOfPipeOrFitting = null;
        double dMinDist = 100000;

        foreach (Port port1 in PipeOrFittingPart1.GetPorts(PortType.CATEGORY_ANY_CONNECTION))
        {
            foreach (Port port2 in PipeOrFittingPart2.GetPorts(PortType.CATEGORY_ANY_CONNECTION))
            {
                string port1EndType = port1.EndType;
                string port2EndType = port2.EndType;
                if (port1EndType != null && string.Compare(port1EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                if (port2EndType != null && string.Compare(port2EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                double dDistance = (port1.Position - port2.Position).Length;
                if (PCFBigFuzzyZero(dDistance) && dDistance < dMinDist)
                {
                    dMinDist = dDistance;
                    portOfPipeOrFitting = port1;
                }
            }
        }

        return (null != portOfPipeOrFitting);
    }

    /// <summary>
    /// Finds part 1's port for a pair of connection points within 1.5 units; point names are mapped
    /// to port names with ReversePortName, and LAP ends are skipped.
    /// </summary>
    private static bool FindMatchedPort(Part PipeOrFittingPart1, Part PipeOrFittingPart2, PCFComponent source, PCFComponent target, out Port portOfPipeOrFitting)
    {
        portOfPipeOrFitting = null;
        double dMinDist = 100000;

        foreach (IsoPoint3d isoPtOfCpt1 in source.ConnectionIsoPoints)
        {
            foreach (IsoPoint3d isoPtOfCpt2 in target.ConnectionIsoPoints)
            {
                double dDistance = (isoPtOfCpt1 - isoPtOfCpt2).Length;
                if (PCFBigFuzzyZero(dDistance) && dDistance < dMinDist)
                {
                    // then we need to find the port name
                    var port1Name = ReversePortName(source, isoPtOfCpt1.Name);
                    var port2Name = ReversePortName(target, isoPtOfCpt2.Name);
                    Port port1 = PipeOrFittingPart1.FindPort(port1Name, PortType.CATEGORY_ANY_CONNECTION);
                    Port port2 = PipeOrFittingPart2.FindPort(port2Name, PortType.CATEGORY_ANY_CONNECTION);

                    if (port1.EndType != null && string.Compare(port1.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }

                    if (port2.EndType != null && string.Compare(port2.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }

                    portOfPipeOrFitting = port1;
                }
            }
        }

        return (null != portOfPipeOrFitting);
    }

    /// <summary>
    /// Like FindMatchedPort, but the two ports must also point exactly opposite as IsEqualTo judges
    /// it, and the nearest qualifying pair is kept: with pairs at 1.2 and then 0.3, the 0.3 pair
    /// wins.
    /// </summary>
    private static bool FindMatchedPortWithDirectionCheck(Part PipeOrFittingPart1, Part PipeOrFittingPart2, PCFComponent source, PCFComponent target, out Port portOfPipeOrFitting)
    {
        portOfPipeOrFitting = null;
        double dMinDist = 100000;

        foreach (IsoPoint3d isoPtOfCpt1 in source.ConnectionIsoPoints)
        {
            foreach (IsoPoint3d isoPtOfCpt2 in target.ConnectionIsoPoints)
            {

                double dDistance = (isoPtOfCpt1 - isoPtOfCpt2).Length;
                if (PCFBigFuzzyZero(dDistance) && dDistance < dMinDist)
                {
                    // then we need to find the port name
                    var port1Name = ReversePortName(source, isoPtOfCpt1.Name);
                    var port2Name = ReversePortName(target, isoPtOfCpt2.Name);
                    Port port1 = PipeOrFittingPart1.FindPort(port1Name, PortType.CATEGORY_ANY_CONNECTION);
                    Port port2 = PipeOrFittingPart2.FindPort(port2Name, PortType.CATEGORY_ANY_CONNECTION);

                    if (port1.EndType != null && string.Compare(port1.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }

                    if (port2.EndType != null && string.Compare(port2.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }


                    // Rejects a pair whose directions are not opposite; the distance tests here
                    // repeat the outer check.
                    if (!port1.Direction.IsEqualTo(-port2.Direction) || !PCFBigFuzzyZero(dDistance) || !(dDistance < dMinDist))
                    {
                        continue;
                    }

                    dMinDist = dDistance;
                    portOfPipeOrFitting = port1;
                }
            }
        }

        return (null != portOfPipeOrFitting);
    }

    /// <summary>
    /// Scans pairs of connection points within 1.5 units and keeps the nearest pair whose end
    /// conditions can join and whose ports are not yet connected. A dynamic port's direction may be
    /// changed on its part along the way.
    /// </summary>
    private static bool FindMatchedConnectionPairs(Part PipeOrFittingPart1, Part PipeOrFittingPart2,
                                                   PCFComponent source, PCFComponent target,
                                                   out Tuple<Pair, Pair> ConnectionPairs)
    {
        ConnectionPairs = null;
        double dMinDist = 100000;

        foreach (IsoPoint3d isoPtOfCpt1 in source.ConnectionIsoPoints)
        {
            foreach (IsoPoint3d isoPtOfCpt2 in target.ConnectionIsoPoints)
            {
                double dDistance = (isoPtOfCpt1 - isoPtOfCpt2).Length;

                // A pair is considered only if it is strictly closer than the best so far;
                // dMinDist starts at 100000, so the first pair inside 1.5 always qualifies.
                if (!PCFBigFuzzyZero(dDistance) || !(dDistance < dMinDist))
                {
                    continue;
                }

                // then we need to find the port name
                var port1Name = ReversePortName(source, isoPtOfCpt1.Name);
                var port2Name = ReversePortName(target, isoPtOfCpt2.Name);
                Port port1 = PipeOrFittingPart1.FindPort(port1Name, PortType.CATEGORY_ANY_CONNECTION);
                Port port2 = PipeOrFittingPart2.FindPort(port2Name, PortType.CATEGORY_ANY_CONNECTION);

                if (port1.EndType != null && string.Compare(port1.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                if (port2.EndType != null && string.Compare(port2.EndType.ToUpper(), "LAP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }

                // A dynamic port takes its end type from the port itself; a fixed port reads its
                // end condition from the part's size properties under the mapped name.
                string port1EndCondition = port1.IsDynamic
                                               ? port1.EndType
                                               : PipeOrFittingPart1.PartSizeProperties.Port(port1Name).EndCondition;

                string port2EndCondition = port2.IsDynamic
                                               ? port2.EndType
                                               : PipeOrFittingPart2.PartSizeProperties.Port(port2Name).EndCondition;

                // ConnectorWrapper decides whether the two end conditions can join; incompatible
                // ends skip the candidate.
                if (!ConnectorWrapper.HasConnection(port1EndCondition, port2EndCondition))
                {
                    continue;
                }


                // if port is dynamic, set direction
                if (port1.IsDynamic || port2.IsDynamic)
                {
                    // A dynamic pair gets opposite directions: port 1 takes the reverse of port
                    // 2's direction when its own is zero, otherwise port 2 takes the reverse of
                    // port 1's. The port is removed and added again so the part keeps the changed
                    // copy.
                    if (port1.Direction.IsZeroLength())
                    {
                        port1.Direction = port2.Direction * -1;
                        PipeOrFittingPart1.RemovePort(port1.Name);
                        PipeOrFittingPart1.AddPort(port1);
                    }
                    else
                    {
                        port2.Direction = port1.Direction * -1;
                        PipeOrFittingPart2.RemovePort(port2.Name);
                        PipeOrFittingPart2.AddPort(port2);
                    }
                }

                //至此连接已经确定
                var pair1 = new Pair() { Port = port1, ObjectId = PipeOrFittingPart1.ObjectId };
                var pair2 = new Pair() { Port = port2, ObjectId = PipeOrFittingPart2.ObjectId };
                ConnectionManager connectionManager = new ConnectionManager();
                // A port already joined elsewhere is not reused; the direction change above has
                // already been applied to the part by this point.
                if (connectionManager.IsConnected(pair1) || connectionManager.IsConnected(pair2))
                {
                    continue;
                }

                // Recording the distance means later candidates pass only if they are strictly
                // closer.
                dMinDist = dDistance;
                ConnectionPairs = new Tuple<Pair, Pair>(pair1, pair2);
            }
        }

        return ConnectionPairs != null;
    }

    /// <summary>
    /// Erases an object in its own transaction; null or already erased ids are ignored.
    /// </summary>
    private static void EraseDBObject(ObjectId objId)
    {
        if (objId.IsNull || objId.IsErased)
        {
            return;
        }

        Database curdb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction trans = curdb.TransactionManager.StartOpenCloseTransaction())
        {
            ConnectionManager connectionManager = new ConnectionManager();
            try
            {
                DBObject TheObject = null;
                TheObject = trans.GetObject(objId, OpenMode.ForWrite);
                if (null != TheObject)
                {
                    TheObject.Erase();
                }
            }
            catch (Exception ex)
            {
                PrintException(ex);
            }
            trans.Commit();
        }
    }

    private static void PrintException(Exception ex)
    {
    }

    /// <summary>
    /// For a reversed part the name is swapped: S1 becomes S2, and any other name becomes S1, so S3
    /// would also map to S1. Names on parts that are not reversed pass unchanged, and the
    /// comparison is case-sensitive.
    /// </summary>
    static string ReversePortName(PCFComponent comp, string portName)
    {
        var rportName = portName;
        if (comp.IsReversePart)
        {
            rportName = (string.Compare(rportName, "S1", StringComparison.Ordinal) == 0) ? "S2" : "S1";
        }
        return rportName;
    }
}
