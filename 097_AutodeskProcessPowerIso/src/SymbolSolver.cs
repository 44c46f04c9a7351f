using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;
using Branch = Autodesk.ProcessPower.Iso.Data.Branch;
using Pipe = Autodesk.ProcessPower.Iso.Data.Pipe;

namespace Autodesk.ProcessPower.Iso
{
    /*************************************************************************
     * Class: SymbolSolver 
     * Description: This class provides functionality to compute the scale and normal for various fitting elements.
     * 
     *************************************************************************/
    public class SymbolSolver : IsoModelFilter
    {
        public SymbolSolver(Controller controller) : base(controller) { }

        /**
         * Name: ProcessIsoModel
         * Parameter: 
         * [i] IsoModel isomodel: IsoModel object
         * Overview: Perform all the lowlevel computing for noraml of the component 
         **/

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (IsoTrace t = new IsoTrace(this.Controller, System.Reflection.MethodBase.GetCurrentMethod()))
            {
                var settings = isomodel.Controller.Config.Settings;
                // Data fields are reset before any orientation step, so each run starts from the
                // same state and earlier results do not leak into this pass.
                isomodel.ResetDataFields();

                //The following required logic needs to be run in same order.
                SetTapWeldNormals(isomodel);
                OrientateReinforcementPads(isomodel);
                SetOletNormals(isomodel);
                SetFloorNormals(isomodel);
                SetPlanarComponentNormals(isomodel);
                SetSpecialConnectionFittingOrientations(isomodel);
                SetElbowReducingOrientation(isomodel);
                SetMaleFemalOrientation(isomodel);
                SetElbowTeedOrientation(isomodel);
                MarkMPVBodyOrientation(isomodel);
                // Runs last because the swap below depends on the start points left by every
                // earlier step, including the MPV bodies marked just above.
                SetAngleValveBodyOrientation(isomodel); // To be added at last

                // Components are grouped by theme; a group with no theme or no layer schemes gets
                // no scale, layer or alignment from this loop.
                foreach (var group in isomodel.ComponentsByTheme)
                {
                    if (group.Key?.Symbols.LayerSchemes != null)
                    {
                        var layerScheme = group.Key.Symbols.LayerSchemes;
                        var fittings = group.Select(component =>
                                new
                                {
                                    component,
                                    fitting = component.Representation as Fitting
                                })
                            .Where(a => a.fitting != null)
                            .Select(a => a.fitting);

                        // Every fitting in the themed group takes the theme's symbol scale,
                        // whether or not a layer scheme later matches it.
                        foreach (var fitting in fittings)
                            fitting.Scale = group.Key.Symbols.Scale;

                        // Enabled schemes are applied in list order, so when several match one
                        // component the last one with a layer name decides its layer.
                        foreach (var s in layerScheme.Where(s => s.Enabled))
                        {
                            var components =
                                group.Intersect(isomodel.FilterComponents(s));

                            foreach (var component in components)
                            {
                                // Check to make sure this is a skew.
                                // if not, ignore the layer
                                if (component.Representation is Skew)
                                {
                                    var filter = s.Filter;

                                    if (!(filter?.ToLower().Contains("skew") ?? false))
                                        continue;
                                }

                                // A scheme without a layer name leaves the component's current
                                // layer untouched instead of clearing it.
                                if (s.LayerName != null)
                                    component.Representation.LayerName = s.LayerName;
                            }
                        }

                        foreach (var scheme in group.Key.Symbols.AlignmentSchemes)
                        {
                            var components = group.Intersect(isomodel.FilterComponents(scheme));
                            foreach (var component in components)
                            {
                                // Flat-to-view alignment overrides any normal set by the
                                // orientation steps above, which is why it runs after them.
                                if (scheme.FlatToView)
                                {
                                    component.Representation.NormalVector = settings.View.Direction;
                                    if (component.Representation is Connector cnnt)
                                    {
                                        cnnt.DisplayVector = settings.View.Direction;
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after the layer schemes so end flanges copy the final layer of the flanged
                // component they sit on.
                SetEndFlangeLayer(isomodel);
                return isomodel;
            }
        }

        /// <summary>
        /// Gives each end flange the same layer as an axially collinear flanged pipe run component;
        /// a flange next to several takes the layer of the last one visited.
        /// </summary>
        private void SetEndFlangeLayer(IsoModel isomodel)
        {
            var FlangedComponents = isomodel.Components.Where(component => Util.IsFlangedPipeRunComponent(component.Representation));
            foreach (var flangedComponent in FlangedComponents)
            {
                var relatedEndFlanges = isomodel.FindRelated(RelationType.AxialCollinear, flangedComponent).Where(EL => EL.Representation is EndFlange).Select(EL => EL.Representation);
                foreach (var endFlange in relatedEndFlanges)
                {
                    endFlange.LayerName = flangedComponent.Representation.LayerName;
                }
            }
        }



        /**
         * Name: OrientateReinforcementPads
         * Parameter: 
         * [i] IsoModel model:  IsoModel Object
         * Overview: Calculate the orientation for reinforcement pad based on model orientation 
         **/
        private void OrientateReinforcementPads(IsoModel model)
        {
            foreach (var rpad in model.Components.Where(c => c.Model is Fitting && Util.IsReinforcementPad(c.Model)))
            {
                var relatedPointComps = model.FindRelated(RelationType.AxialCollinear, rpad, ic => Util.IsPointComponent(ic.Model));
                // Only pads touching exactly one or exactly two point components are oriented; any
                // other count leaves the pad as it was.
                if (relatedPointComps.Count() == 1)  //If it is connected to only one point component 
                {
                    // Counts end connections whose start point lies at the pad's center.
                    var isLargestDiameter = model.Components.Where(ec => ec.Model is EndConnection &&
                        ec.Model.Start.Point.IsEqualTo(rpad.Model.CenterPoint));

                    //We would orientate it to 0 degree as the diameter should be higher if it is coming from bottom else 180
                    if (isLargestDiameter.Count() == 1 || isLargestDiameter.Count() == 3)
                    {
                        var reinforcementPad = (Fitting)rpad.Representation;
                       
                        reinforcementPad.NormalVector = reinforcementPad.RepadNormalVector;
                        reinforcementPad.Rotation = reinforcementPad.RepadRotation;
                    }
                    else continue;
                }
                else if (relatedPointComps.Count() == 2)  //If connected to two components
                {
                    // The two-neighbour case applies only when both neighbours are pipes.
                    if (!relatedPointComps.Any(ic => !(ic.Model is Autodesk.ProcessPower.Iso.Data.Pipe)))  //If both are pipes
                    {
                        // Picks the pipe with neither end at the pad center; if both pipes have an
                        // end there, this is null and the pad is left as it was.
                        var firstConn = relatedPointComps.FirstOrDefault(n => !n.Model.Start.Point.IsEqualTo(rpad.Model.CenterPoint) && !n.Model.End.Point.IsEqualTo(rpad.Model.CenterPoint));  //Get non weld component
                        if (firstConn == null)
                            continue;

                        //Now get the other component
                        var secondConn = relatedPointComps.FirstOrDefault() == firstConn ? relatedPointComps.LastOrDefault() : relatedPointComps.FirstOrDefault();

                        var reinforcementPad = (Fitting)rpad.Representation;

                        //Calculate normal from both the component
                        reinforcementPad.NormalVector = firstConn.Representation.XAxis.CrossProduct(secondConn.Representation.XAxis).GetNormal();

                        //Calculate rotation from both the component
                        Vector3d baseVector = reinforcementPad.NormalVector;
                        // Measures the rotation toward the far end of the second pipe, the
                        // connection point not at the pad center.
                        Vector3d vectorToCompare = (Point3d)secondConn.Representation.ConnectionPoints.FirstOrDefault(p => !p.Point.IsEqualTo(reinforcementPad.CenterPoint)) - reinforcementPad.CenterPoint;
                        reinforcementPad.Rotation = baseVector.CrossProduct(baseVector.GetPerpendicularVector()).GetAngleTo(vectorToCompare, baseVector);
                    }
                }
            }
        }

        /**
         * Name: SetPlanarComponentNormals
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object
         * Overview: Calculate the orientation for components contained inside Branch on based on normal of Branch Component
         **/
        private void SetPlanarComponentNormals(IsoModel isomodel)
        {
            var branches = isomodel.Components.Where(c => c.Model is Branch);

            foreach (var isocomp in branches)
            {
                var branch = isocomp.Representation as Branch;
                var count = branch.OrderedComponents.Count;
                for (var i = 0; i < count; i++)
                {
                    var c = branch.OrderedComponents[i];
                    if (Util.IsPlanarComponent(c))
                    {
                        // A planar component spreads its normal unless its own normal is skewed
                        // while the branch axis is not.
                        if ((!Util.IsSkewed(c.NormalVector) || Util.IsSkewed(branch.XAxis)))
                        {
                            var normal = c.NormalVector;

                            // Go backwards in the list until we hit a Pipe or a Weld
                            for (var j = i - 1; j >= 0; j--)
                            {
                                var p = branch.OrderedComponents[j];
                                if (p is Pipe || Util.IsWeld(p)) break;
                                p.NormalVector = normal;
                            }

                            // Go forwards in the list until we hit a Pipe or a Weld
                            for (var j = i + 1; j < count; j++)
                            {
                                var p = branch.OrderedComponents[j];
                                if (p is Pipe || Util.IsWeld(p)) break;
                                p.NormalVector = normal;
                            }
                        }
                    }
                }
            }
        }

        /**
         * Name: SetOletNormals
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object
         * Overview: Calculate the orientation for Olets components wrt to orientation of connected ISOComp
         **/
        private void SetOletNormals(IsoModel isomodel)
        {
            var olets = isomodel.Components.Where(c => Util.IsOlet(c.Model));

            foreach (var olet in olets)
            {
                var conns = isomodel.FindConnections(olet).Where(c => c.Target.Model is Connector);
                // Only a connector that has a connection point exactly at the olet center counts
                // as the olet's host.
                var conn = conns.FirstOrDefault(c =>
                    c.Target.Model.ConnectionPoints
                        .Any(p => olet.Model.CenterPoint.IsEqualTo((Point3d)p)));

                if (conn != null)
                {
                    var oletComponent = (PipeRunComponent)olet.Representation;

                    // Get the thing that the Olet is connected to
                    var related = isomodel.FindRelated(RelationType.AxialCollinear, conn.Target).Except(new[] { olet });

                    // Get the first component that isn't an Olet
                    var component = related.Select(p => p.Representation).Where(p => !Util.IsOlet(p)).FirstOrDefault();

                    // This shouldn't need to be in here,
                    // but there is probably a case where it is not set
                    if (component == null)
                        continue;


                    // Skewed olets keep their normal and skip the branch update, but their end
                    // connections are still aligned below.
                    if (!Util.IsSkewed(olet.Representation))
                    {
                        // If the olet Y axis and the component X axis are not parallel...
                        var oletAxis = component is EndConnection ? component.Start.Direction : component.XAxis;
                        var compIsElbow = component is Elbow;
                        // An elbow host always forces the update, even when the axes are already
                        // parallel, because its normal is copied as is.
                        if (!Util.IsApproxParallelTo(oletAxis, oletComponent.YAxis) || compIsElbow)
                        {
                            // ...we set the olet normal from the component axis and the olet Y axis.
                            oletComponent.NormalVector = compIsElbow
                                 ? component.NormalVector
                                 : oletAxis.CrossProduct(oletComponent.YAxis);

                            // Get the branches that this olet is part of
                            var branches = isomodel.FindRelated(RelationType.AlignedInBranch, olet);
                            foreach (var b in branches)
                            {
                                var branch = (Branch)b.Representation;

                                // Get the components on either side of the olet until the
                                // nearest pipe.
                                var index = branch.Components.IndexOf(oletComponent);
                                var start = index;
                                var components = new List<PipeRunComponent>();
                                // Collects neighbours back to, but not including, the nearest
                                // pipe; an olet missing from the branch gives index -1 and only
                                // the forward walk runs.
                                while (--start >= 0)
                                {
                                    if (branch.Components[start] is Data.Pipe)
                                        break;

                                    components.Add(branch.Components[start]);
                                }

                                start = index;
                                while (++start < branch.Components.Count)
                                {
                                    if (branch.Components[start] is Data.Pipe)
                                        break;
                                    components.Add(branch.Components[start]);
                                }

                                var normal = oletComponent.NormalVector;
                                // A branch ribbon plane, when present, wins over the olet's normal
                                // for the neighbours.
                                if (branch.RibbonPlane != null)
                                    normal = branch.RibbonPlane.NormalVector;

                                foreach (var c in components)
                                {
                                    // Now we take our determined new normal, 
                                    // and set all the other components in the branch to this value
                                    c.NormalVector = normal;

                                    // Its possible that one of the components on either side
                                    // is a support or spring hanger, so we need to create a
                                    // specific kind of rotation for these
                                    if (Util.IsSupport(c))
                                        branch.SetSupportOrientation((Fitting)c);
                                    else
                                        branch.SetComponentOrientation((Fitting)c);
                                }
                            }
                        }
                    }

                    // End connections next to the host take the olet's normal, whichever branch
                    // above ran.
                    var ends = related.Where(p => p.Representation is EndConnection);
                    foreach (var componentToSet in ends)
                    {
                        var cp = (EndConnection)componentToSet.Representation;
                        cp.NormalVector = oletComponent.NormalVector;
                        cp.SetOrientation(cp);
                    }
                }
            }
        }

        /**
        * Name: SetTapWeldNormals
        * Parameter: 
        * [i] IsoModel isomodel:  IsoModel Object
        * Overview: Computes normal, rotation for Tap Weld  wrt to  orientation of connected ISOComp
        **/

        private void SetTapWeldNormals(IsoModel isomodel)
        {
            // Get all the welds in the model that contain tap weld in their description
            var welds = isomodel.Components.Where(c =>
                Util.IsWeld(c.Model) &&
                String.Compare(c.Model.ClassName, ConnectorType.Static.ToString(),
                    StringComparison.OrdinalIgnoreCase) == 0);

            foreach (var weld in welds)
            {
                // Get all the branches the weld is aligned in
                var connections = isomodel.FindRelated(RelationType.AlignedInBranch, weld);
                // A tap weld needs two branches to form a normal; with fewer it is logged and left
                // unchanged.
                if (connections.Count() < 2)
                {
                    _log.MessageFormat(LogLevel.Error, Resources.ComponentConnectionErrorFound);
                    continue;
                }

                // Compute the normal from the cross product of the two
                // We cannot rely on ordering after the split.. so assume the first two components the weld is connected to
                weld.Representation.NormalVector = connections.ElementAt(0).Representation.XAxis
                    .CrossProduct(connections.ElementAt(1).Representation.XAxis);

                // Compute the rotation from the weld to its branch.
                // Cannot rely on ordering after the split. computes rotation by using connection to the first pipe of Branch
                var rootBranch = (Branch)connections.ElementAt(0).Representation;
                rootBranch.SetComponentOrientation((Fitting)weld.Representation);
            }
        }


        /**
        * Name: SetFloorNormals
        * Parameter: 
        * [i] IsoModel isomodel:  IsoModel Object
        * Overview: This function computes the Normal, Rotation for the Floor
        **/
        private void SetFloorNormals(IsoModel isomodel)
        {
            var floors = isomodel.Components.Where(c => Util.IsFloor(c.Model));

            foreach (var floor in floors)
            {
                // Get all the pipes that this floor is in-line with
                var pipes = isomodel.FindRelated(RelationType.AxialCollinear, floor).Where(c => c.Model is Pipe);

                // Yes... there is such thing as a single floor
                if (pipes != null && pipes.Count() > 0)
                {
                    // Get the first pipe we could find
                    var refPipe = (Pipe)pipes.First().Representation;

                    var fitting = (Fitting)floor.Representation;

                    // A zero normal falls back to the pipe's own axis.
                    var normal = refPipe.SetFloorNormal();
                    if (!normal.IsZeroLength())
                    {
                        fitting.NormalVector = normal;
                    }
                    else
                    {
                        fitting.NormalVector = refPipe.XAxis;
                    }

                    // Rotations past pi are folded back by pi, since a floor symbol drawn half a
                    // turn round looks the same; 4.0 becomes about 0.86.
                    if (fitting.Rotation > Math.PI)
                    {
                        fitting.Rotation -= Math.PI;
                    }
                }
            }
        }


        /**
        * Name: SetSpecialConnectionFittingOrientations
        * Parameter: 
        * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
        * Overview: This function computes the Normal for the several fittings like Cap, EndConnecion, ThreePortFitting, PipingComp
        **/
        public static void SetSpecialConnectionFittingOrientations(IsoModel isomodel)
        {
            // The check comes first because every pass below queries the model.
            if (isomodel == null)
            {
                throw new ArgumentNullException();
            }

            Func<IsoComponent, bool> funFittings = (IsoComponent c) =>
            {
                // Selects fittings with a connection type on exactly one end, not elbows and not
                // asymmetric; the XOR drops fittings typed on both ends or neither.
                return c.Model is Fitting && !(c.Model is Elbow)
                && !(c.Model as PipeRunComponent).IsAsymmetric
                && string.IsNullOrEmpty(c.Model.Start.ConnectionType) ^ string.IsNullOrEmpty(c.Model.End.ConnectionType);
            };

            // Gasket-facing fittings: the swap makes the fitting's end point the point shared with
            // the gasket.
            SetSpecialConnectionFittingOrientations(isomodel, funFittings, (IsoComponent c) =>
                             Util.IsGasket(c.Model), false, true);

            // Cap should not be connected to Weld
            SetSpecialConnectionFittingOrientations(isomodel, (IsoComponent c) => Util.IsCap(c.Model), 
                (IsoComponent c) => Util.IsWeld(c.Model) && String.Compare(c.Model.ClassName, ConnectorType.Static.ToString(), true) != 0, true);

            // A plug faces a closed-end component; its end point is made the shared point.
            SetSpecialConnectionFittingOrientations(isomodel, (IsoComponent c) => Util.IsPlug(c.Model),
                (IsoComponent c) => Util.IsEndPositionClosed(c.Model), false);

            // This has been added to avoid the error thrown during one branch having multiple stubends
            SetSpecialConnectionFittingOrientations(isomodel, (IsoComponent c) => Util.IsStubEnd(c.Model), (IsoComponent c) => Util.IsFlangedComponent(c.Model), false, true);

        }

        /**
         * Name: SetSpecialConnectionFittingOrientations
         * Parameter: 
         * [i]  IsoModel isomodel: IsoModel Object (passed as reference)
         * [i]  Func<IsoComponent, bool> funFittings : Selects the fittings to orient
         * [i]  Func<IsoComponent, bool> funExceptedConnectedComponents : Selects the components the fittings are expected to connect to
         * [i]  bool bIsConnectedOnStartPoint : If it is connected on start or end point
         * [i]  bool bIsStubEnd : If the connected component is searched among all the components at the open end
         * Overview: This function swap the start and end points
         **/
        private static void SetSpecialConnectionFittingOrientations(IsoModel isomodel,
            Func<IsoComponent, bool> funFittings,
            Func<IsoComponent, bool> funExceptedConnectedComponents,
            bool bIsConnectedOnStartPoint,
            bool bIsStubEnd = false)
        {
            var fittings = isomodel.Components.Where(funFittings);

            foreach (var fitting in fittings)
            {
                // For MPV body this is already called
                if (fitting.Model is MultiPortValveSubComponent)
                {
                    continue;
                }
                IsoComponent connection = null;
                if (bIsStubEnd)
                {
                    //The check if filters the cap, gaskets etc. ,  IsStubEnd exceptionally checks against all the components
                    var pt = string.IsNullOrEmpty(fitting.Model.Start.ConnectionType) ? fitting.Model.Start.Point : fitting.Model.End.Point;
                    connection = isomodel.Components.Where(a => funExceptedConnectedComponents(a))
                                    .FirstOrDefault(a => a.Model.GetConnectionPoints().Any(b => b.IsEqualTo(pt)));
                }
                else
                    connection = isomodel.FindRelated(RelationType.AxialCollinear, fitting)
                                    .FirstOrDefault(funExceptedConnectedComponents);

                if (connection != null)
                {
                    var intersection =
                        fitting.Model.GetConnectionPoints()
                            .Intersect(connection.Model.GetConnectionPoints())
                            .FirstOrDefault();

                    // With a matched component, the shared point should be the start when the flag
                    // is set, else the end; otherwise the two ends are swapped.
                    var pipeConnection = bIsConnectedOnStartPoint
                        ? fitting.Model.Start.Point
                        : fitting.Model.End.Point;

                    // With no shared point, the intersection is a default point and will usually
                    // force a swap.
                    if (!pipeConnection.IsEqualTo(intersection))
                    {
                        Util.SwapStartEndPoints(fitting, isomodel);
                    }
                }
                else
                {
                    // With no match, the first collinear component is used and the rule flips: its
                    // shared point should be the end when the flag is set, else the start.
                    var connected = isomodel.FindRelated(RelationType.AxialCollinear, fitting).FirstOrDefault();
                    if (connected != null)
                    {
                        var intersect = fitting.Model.GetConnectionPoints()
                            .Intersect(connected.Model.GetConnectionPoints())
                            .FirstOrDefault();

                        var conn = bIsConnectedOnStartPoint
                            ? fitting.Model.End.Point
                            : fitting.Model.Start.Point;

                        if (!conn.IsEqualTo(intersect))
                        {
                            Util.SwapStartEndPoints(fitting, isomodel);
                        }
                    }
                }
            }
        }

        /**
         * Name: SetElbowReducingOrientation
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
         * Overview: Sets the orientation things with pipe properties and knowledge of pipline flow directions
         **/
        private static void SetElbowReducingOrientation(IsoModel isomodel)
        {
            var comps = isomodel.Components.Where(c => Util.IsElbowReducing(c.Model));
            foreach (var comp in comps)
            {
                //Clients need to define if endpoints of elbow should be swapped
                if (comp.Model.Start.Diameter < comp.Model.End.Diameter)
                {
                    Util.SwapStartEndPoints(comp, isomodel);
                }
            }
        }

        /**
         * Name: SetMaleFemalOrientation
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
         * Overview: Swaps the end points of the fittings at welds with MaleEndType or FemaleEndType
         **/
        private static void SetMaleFemalOrientation(IsoModel isomodel)
        {
            var comps = isomodel.Components.Where(c => Util.IsWeld(c.Model) && (Util.IsMaleOrFemaleEndType(c.Model.End) || Util.IsMaleOrFemaleEndType(c.Model.Start)));
            foreach (var comp in comps)
            {
                var connectedFitting = isomodel.FindRelated(RelationType.AxialCollinear, comp).Where(c => c.Model is Fitting && !Util.IsBolt(c.Model) && !Util.IsEndConnection(c.Model) && !Util.IsWeld(c.Model));

                //inorder to work only on welding components
                if (connectedFitting.Count() >= 2)
                {
                    foreach (var endConnectedComp in connectedFitting)
                    {
                        //Clients need to define if endpoints of elbow should be swapped
                        if (Util.IsMaleOrFemaleEndType(endConnectedComp.Model.End))
                        {
                            Util.SwapStartEndPoints(endConnectedComp, isomodel);
                        }
                    }
                }
            }
        }

        /**
         * Name: SetElbowTeedOrientation
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
         * Overview: to Set the orientation for Component with Threeport fittings 
         **/

        private static void SetElbowTeedOrientation(IsoModel isomodel)
        {
            var comps = isomodel.Components.Where(c => c.Model is ThreePortFitting && ((ThreePortFitting)c.Model).IsElbowTeed);
            foreach (var comp in comps)
            {
                var threePortFittingCmp = comp.Model as ThreePortFitting;
                // When the end and the first branch point lie on one line through the center,
                // start and end are swapped so the end is not the branch-in-line port.
                if (threePortFittingCmp != null && Util.IsApproxParallelTo(threePortFittingCmp.End.Point.GetVectorTo(threePortFittingCmp.CenterPoint),
                    threePortFittingCmp.Branch1.Point.GetVectorTo(threePortFittingCmp.CenterPoint)))
                {
                    Util.SwapStartEndPoints(comp, isomodel);
                }
            }
        }

        /**
        * Name: MarkMPVBodyOrientation
        * Parameter: 
        * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
        * Overview: if the MPVBody is not in conjunction to End of ParentMPV then it is marked to be reversed
        **/

        private static void MarkMPVBodyOrientation(IsoModel isomodel)
        {
            var mpvBodyColl = isomodel.Components.Where(IsoComp => IsoComp.Model is MultiPortValveSubComponent && ((MultiPortValveSubComponent)IsoComp.Model).IsBody);
            foreach (var IsoMPVBody in mpvBodyColl)
            {
                var IsoParentMPV = isomodel.FindRelated(RelationType.AxialCollinear, IsoMPVBody)
                    .Where(Comp => Comp.Model is MultiPortValveSubComponent &&
                        ((MultiPortValveSubComponent)Comp.Model).ParentMPVID ==
                        ((MultiPortValveSubComponent)IsoMPVBody.Model).ParentMPVID).FirstOrDefault();

                // A body whose start is not a connection point of its parent valve part is marked
                // for reversal on both model and representation, so both agree.
                if (IsoParentMPV != null && !IsoParentMPV.Model.ConnectionPoints.Contains(IsoMPVBody.Model.Start))
                {
                    ((MultiPortValveSubComponent)IsoMPVBody.Model).ToBeReversed = true;
                    ((MultiPortValveSubComponent)IsoMPVBody.Representation).ToBeReversed = true;
                }
            }
        }

        /**
         * Name: SetAngleValveBodyOrientation
         * Parameter: 
         * [i] IsoModel isomodel:  IsoModel Object (passed as reference)
         * Overview: Sets the AngleValvebody orientation by swapping if the other end is connected to Parent AngleValveBody
         **/
        private static void SetAngleValveBodyOrientation(IsoModel isomodel)
        {
            var avbColl = isomodel.Components.Where(IsoAVB => IsoAVB.Model is AngleValveBody);
            foreach (var avb in avbColl)
            {
                var parentAvb = isomodel.FindRelated(RelationType.AxialCollinear, avb).Where(Comp => Comp.Model is AngleValveBody).FirstOrDefault();
                // An angle valve body whose start is not shared with a collinear angle valve body
                // is swapped so its start meets that body.
                if (parentAvb != null && !parentAvb.Model.ConnectionPoints.Contains(avb.Model.Start))
                {
                    Util.SwapStartEndPoints(avb, isomodel);
                }
            }
        }
    }
}
