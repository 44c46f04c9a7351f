using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Project;
using Autodesk.ProcessPower.SearchFramework;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    ///  Used to generate dimensions for the given piperun. Analyzes the isomodel to determine all the pipeAnchorpoints on the modle which need dimensions. 
    ///  after generating all the points, it optimizes the points depending on the settings. After optimizing generates the dimensions.
    ///  The top level dimension points are also generated in this module.
    /// </summary>

    public partial class DimensionGenerator : IsoModelFilter
    {
        private const string DIRECTION = "DIRECTION";
        private const string OVERALLDIM = "Overall";
        private const string STRINGDIM = "String";
        private const string LOCATINGDIM = "Locating";

        private IsoModel _IsoModel;
        private Database _db;
        private IEntityFactoryService _factory;

        public bool OptimizeGenerator
        {
            get;
            set;
        }
        private Dictionary<String,List<DimensionData>> _dimensionDictionary = new Dictionary<string,List<DimensionData>>();

       public DimensionGenerator(Controller controller)
            : base(controller)
        {
            
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Terminate()
        {
            base.Terminate();
        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (new IsoTrace(Controller, MethodInfo.GetCurrentMethod()))
            {
                if (null == isomodel)
                    throw new ArgumentNullException();

                _IsoModel = isomodel;
                
                _factory = new Factory.IsoEntityFactory(Controller, false);
                // The entities built while generating dimensions go into this scratch database; it
                // is disposed in the finally block whether generation succeeds or throws.
                _db = new Database(true, true);
                
                _factory.Init();
                _factory.Database = _db;

                try
                {
                    GenerateDimensions();
                }
                finally
                {
                    if (null != _factory)
                    {
                        // The factory is detached from the database before it is terminated and
                        // before the database is disposed, so it never holds a disposed database.
                        _factory.Database = null;
                        _factory.Terminate();
                        _factory = null;
                    }

                    if (null != _db)
                    {
                        _db.Dispose();
                        _db = null;
                    }
                }

                // The same model instance is returned.
                return isomodel;
            }
        }

        // Find all the locating points in the branch. Search the iso model for any filter definitions from the dimtype. 
        // For each definition create an anchorpointdata, which contains the index of the component is the branch and the endpointtype.
        private IEnumerable<AnchorPointData> FindAllLocatingPoints(Branch branch,
                                                                    IsoDimensionType dimtype,
                                                                    HashSet<PipeRunComponent> themeComps)
        {
           List<AnchorPointData> apdata = new List<AnchorPointData>();
           // With no branch, model or dimension type there is nothing to search, and an empty list
           // is returned.
           if (branch == null || _IsoModel == null || dimtype == null)
               return apdata;

           IEnumerable<DimensionAnchorPoint> anchorpoints = dimtype.AnchorPointsToApply.Where(a => a.IsLocatingPoint);
           foreach (DimensionAnchorPoint point in anchorpoints)
           {
               //get iso components from the isomodel, using the given filtering criteria
               IEnumerable<IsoComponent> isocomps = _IsoModel.FilterComponents(point);
               //convert iso comps into pipe run components
               IEnumerable<PipeRunComponent> pipeRunReps = (from IsoComponent ic in isocomps select ic.Representation).OfType<PipeRunComponent>();
               HashSet<PipeRunComponent> pipeRunTagReps = new HashSet<PipeRunComponent>(pipeRunReps);
               // A filter that matches no run component adds no points and the next anchor
               // definition is tried.
               if (pipeRunTagReps.Count == 0)
                   continue;
               //for all the pipe run components in the given branch
               for (int i = 0; i < branch.Count; i++)
               {
                   PipeRunComponent prc=branch[i];
                   //if the given pipe run component is in the filtered pipe runs then,
                   //add the point as anchor point in the enddata. for each endpoint.
                    if ((pipeRunTagReps.Contains(prc) && themeComps.Contains(prc))||CheckBranchedComponent(prc, branch,pipeRunTagReps))
                    {
                        // Each end point of the definition becomes its own anchor at index i, so
                        // one component can give several anchor points.
                        foreach (EndPoint ep in point.EndPoints)
                        {
                            apdata.Add(new AnchorPointData(ep,i));
                        }
                    }
               }
           }
          
           // the branch has no components to look for property changes in
           if (branch.Components.Count == 0)
               return apdata;
         
           IEnumerable<PropertyChangeAnchorPoint> pointChangeProperties = dimtype.PropertyChangeAnchorPointsToApply;
           //for all the point properties in hte given dimension type
           foreach (PropertyChangeAnchorPoint point in pointChangeProperties)
           {
               //for all the pipe run components
               for (int i = 0; i < branch.Components.Count - 1; i++)
               {
                   PipeRunComponent comp = branch.Components[i];
                   PipeRunComponent next = branch.Components[i + 1];
                   // Skip the pair if either component is an end connection.
                   if (Util.IsEndConnection(comp) || Util.IsEndConnection(next))
                       continue;

                   IsoComponent icomp = Util.GetIsoComponent(_IsoModel, comp, ModelType.Spatial);
                   IsoComponent inext = Util.GetIsoComponent(_IsoModel, next, ModelType.Spatial);

                   // For a size change, a reducing flange next to a weld is skipped, so the weld
                   // and the flange do not each add a size-change point where the size steps down.
                   if (String.Compare("Size", point.PropertyName, true) == 0 && 
                                                            ((Util.IsReduceFlange(icomp) && Util.IsWeld(next)) ||
                                                            (Util.IsReduceFlange(inext) && Util.IsWeld(comp))))
                       continue;


                   // if the value of the property has changed and there is a definition defined on the property
                   // create an anchorpoint with the prop change type, using the index of the component.
                   // it can be again checked for reduceflanges. generally size change is found that way. in future we can use this for 
                   // any other property change.
                   if (Util.IsPropertyChanged(point.PropertyName,
                                                   ref icomp, ref inext,
                                                   _IsoModel))
                   {
                       // The index comes from OrderedComponents, not from Components where the
                       // loop runs, so property-change points line up with the locating points
                       // sorted below.
                       apdata.Add(new AnchorPointData(EndPointType.PropertyChange,
                                                                       branch.OrderedComponents.IndexOf(comp)));
                   }
               }

           }
           // sort everything 
           apdata.Sort(AnchorPointData.Compare);
           return apdata;
        }

        // Find all of ref dimension components that are on a run in the ref dim branch and create an anchor point data on it
        private IEnumerable<AnchorPointData> FindAllRefDimLocations(Branch branch, HashSet<PipeRunComponent> pipeRunComps)
        {
            List<AnchorPointData> rdata = new List<AnchorPointData>();
            // A branch that is itself a reference dimension branch gets no reference dimension
            // points of its own, so an empty list comes back for it.
            if (Util.IsReferenceDimensionBranch(branch))
                return rdata;

            IsoComponent isoBranchComp = Util.GetIsoComponent(_IsoModel, branch, ModelType.Spatial);
            IEnumerable<IsoComponent> refdims = _IsoModel.FindRelated(RelationType.RefDimsRelation, isoBranchComp);

            foreach (IsoComponent refdimbranch in refdims)
            {
                Branch refBranch = refdimbranch.Model as Branch;
                // The first pipe of the reference branch leads, through the branched relation, to
                // the reference dimension component that decides whether this reference branch
                // gets dimensioned.
                PipeRunComponent comp = refBranch.Components.FirstOrDefault(c => c is Pipe);
                IsoComponent pipeIsoComp = _IsoModel.FindRelated(RelationType.BranchedRelation,
                                                                Util.GetIsoComponent(_IsoModel, comp, ModelType.Logical)).FirstOrDefault();
                if (null != pipeIsoComp)
                {
                    ReferenceDimensionComponent refdimension = pipeIsoComp.Representation as ReferenceDimensionComponent;
                    // A reference dimension marked as undimensioned adds no anchor points.
                    if (null != refdimension && !refdimension.IsUnDimensioned)
                    {
                        IEnumerable<PipeRunComponent> branchcomps = from c in branch.Components
                                                                    where c.DynamicConnectionPoints.Any(p => p.Name.StartsWith(ReferenceDimensionComponent.REFERENCE_PREFIX))
                                                                    select c;
                        // Elbows are left out when reference connection points are scanned.
                        foreach (PipeRunComponent bcomp in branchcomps.Where(c => !Util.IsElbow(c)))
                        {
                            IsoPoint3d ipoint3d = bcomp.DynamicConnectionPoints.FirstOrDefault(c => c.Point == refdimbranch.Representation.Start ||
                                                                                                    c.Point == refdimbranch.Representation.End);
                            if (!String.IsNullOrEmpty(ipoint3d.Name))
                            {
                                // The reference dimension's own start point is not added, so only
                                // the far end of the reference dimension becomes a connection
                                // anchor.
                                if (!(ipoint3d.Point == refdimension.Start.Point)) 
                                {
                                    AnchorPointData rdimpoint = new AnchorPointData(EndPointType.Connection, branch.OrderedComponents.IndexOf(bcomp), ipoint3d.Name);
                                    // Equal anchor points are added only once, and only for
                                    // components that belong to the given run.
                                    if (!rdata.Contains(rdimpoint) && pipeRunComps.Contains(bcomp))
                                    {
                                        rdata.Add(rdimpoint);
                                    }
                                }
                            }
                        }

                        // Besides the dynamic reference points, a regular connection point that
                        // meets the reference branch's start or end also becomes an anchor, as
                        // long as that point lies on this branch.
                        PipeRunComponent comp1 = branch.Components.FirstOrDefault(c => c.ConnectionPoints.Any(p => p.Point == refdimbranch.Representation.Start ||
                                                                                                                   p.Point == refdimbranch.Representation.End));
                        if (null != comp1)
                        {
                            IsoPoint3d ipoint3d = comp1.ConnectionPoints.FirstOrDefault(c => c.Point == refdimbranch.Representation.Start ||
                                                                                                    c.Point == refdimbranch.Representation.End);
                            if (branch.IsOn(ipoint3d.Point))
                            {
                                AnchorPointData rdimpoint1 = new AnchorPointData(EndPointType.Connection,
                                                                                branch.OrderedComponents.IndexOf(comp1), ipoint3d.Name);
                                if (!rdata.Contains(rdimpoint1) && pipeRunComps.Contains(comp1))
                                {
                                    rdata.Add(rdimpoint1);
                                }
                            }
                        }
                    }
                }
            }

            return rdata;
        }

        // Validate the anchor point. Checks if its a welded branch component, but not being rendered in the given branch,
        //think of 3 way welded, near a 5 to 3 reducer, the weld will be part of one of the two small pipes instead of part of two pipes
        //hence the weld will be rendered only once, using the bigger pipe.
        private bool CheckBranchedComponent(PipeRunComponent compRep, Branch branchRep, IEnumerable<PipeRunComponent> filterComps)
        {
            if (compRep == null || branchRep == null)
                return false;
            if (!Util.IsWeld(compRep))
                return false;

            // Only a weld that is part of this branch is checked against its neighbouring
            // branch.
            if (!branchRep.Components.Contains(compRep))
                return false;

            IsoComponent icomp = Util.GetIsoComponent(_IsoModel,
                                        compRep,
                                        ModelType.Spatial);
            if (icomp == null)
                return false;
            // Connections to anchor fittings are left out, and the first remaining connection not
            // made through a dynamic point is the one used to find the neighbouring component.
            List<Connection<IsoComponent>> connectedComps = _IsoModel.FindConnections(icomp).Where(a => !(a.Target.Representation is AnchorFitting)).ToList();

            Connection<IsoComponent> connectedTo = connectedComps.FirstOrDefault(a => !Util.IsDynamicPoint(a.TargetPointName));
            if (connectedTo == null)
                return false;
            // With no filter set, or when the weld matched the filter directly, the weld is kept
            // without looking at its neighbour.
            if (filterComps == null ||filterComps.Contains(compRep))
                return true;
            PipeRunComponent connCompRep = null;
            // An end connection is not a run component, so the search goes through the ContainedIn
            // relation for a run component that lies outside this branch.
            if (connectedTo.Target.Model is EndConnection)
            {
                
                IsoComponent related = _IsoModel.FindRelated(RelationType.ContainedIn,connectedTo.Target,
                    a => a.Model is EndConnection || a.Model is AnchorFitting).FirstOrDefault(
                    a => a.Representation is PipeRunComponent && !branchRep.OrderedComponents.Contains(a.Representation as PipeRunComponent));
                if (related == null)
                    return false;
                connCompRep = related.Representation as PipeRunComponent;
            }
            else
            {
                connCompRep = connectedTo.Target.Representation as PipeRunComponent;
            }
            // A neighbour inside this branch is handled by the normal branch walk, so only a
            // neighbour in another branch can make the weld count here.
            if (connCompRep == null ||branchRep.OrderedComponents.Contains(connCompRep))
                return false;
            return filterComps.Contains(connCompRep);
        }
    }
}
