using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;
using QuickGraph.Algorithms;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PCFIn
{
    public class PCFModel : IComponentGraph<PCFComponent>
    {
        [XmlIgnore]
        public string LineNumber { get; set; }

        public PCFComponentGraph ComponentGraph { get; set; }

        [XmlIgnore]
        public bool IsSplit { get; set; }

        public PCFMeasurementSystems Units { get; set; }

        public AttributeDictionary Attributes { get; set; }
        public void SetAttributes(NameValueCollection attributes)
        {
            // The current attributes are cleared first, so this call replaces them rather than
            // merging with them.
            if (attributes == null)
                throw new ArgumentNullException();
            this.Attributes.Clear();
            this.Attributes.Add(attributes);
        }

        public NameObjectDictionary<AttributeDictionary> Materials { get; set; }
        public void SetMaterials(IDictionary<string, AttributeDictionary> materials)
        {
            if (materials == null)
                throw new ArgumentNullException();
            // The current materials are cleared first, so this call replaces the whole material
            // set.
            this.Materials.Clear();
            foreach (var matElem in materials)
            {
                // Each material is wrapped in a new AttributeDictionary, so later changes to the
                // caller's dictionary do not affect this model. A repeated key overwrites the
                // earlier entry.
                this.Materials[matElem.Key] = new AttributeDictionary(matElem.Value);
            }
        }

        //This is the dictionary to map component's ID property
        //and the corresponding entity's object id
        [XmlIgnore]
        public Dictionary<long, ObjectId> CompObjectDictionary = new Dictionary<long, ObjectId>();

        #region Constructors
        public PCFModel() : base()
        {
            LineNumber = string.Empty;
            IsSplit = false;
            ComponentGraph = new PCFComponentGraph();
            Attributes = new AttributeDictionary();
            Materials = new NameObjectDictionary<AttributeDictionary>();
            Units = new PCFMeasurementSystems();
        }
        protected PCFModel(PCFModel model) : base()
        {
            if (model == null)
                throw new ArgumentNullException();
            LineNumber = model.LineNumber;
            IsSplit = model.IsSplit;
            ComponentGraph = new PCFComponentGraph(model.ComponentGraph);
            // The graph built on the line above is cleared again here and refilled with cloned
            // components and relations. Without this call the copy could hold the same component
            // objects as the source model, so edits to one model would show up in the other.
            this.SetComponents(model.ComponentGraph);
            Attributes = new AttributeDictionary();
            SetAttributes(model.Attributes);
            Materials = new NameObjectDictionary<AttributeDictionary>();
            SetMaterials(model.Materials);
            Units = new PCFMeasurementSystems(model.Units);
            // The ID-to-ObjectId map is copied into a new Dictionary, so adding entries to the
            // clone leaves the source model's map unchanged.
            CompObjectDictionary = new Dictionary<long, ObjectId>(model.CompObjectDictionary);
        }
        #endregion
        #region Clone

        public virtual PCFModel Clone()
        {
            PCFModel model = new PCFModel(this);

            return model;
        }

        public void SetComponents(BidirectionalGraph<PCFComponent, Relation<PCFComponent>> graph)
        {
            if (graph == null)
                throw new ArgumentNullException();
            this.ComponentGraph.Clear();
            // Each vertex is rebuilt with the PCFComponent copy constructor, and each edge is
            // rebuilt between the new endpoints. The cloned graph therefore shares no component or
            // relation objects with the graph it came from. The results are added into
            // this.ComponentGraph, which was emptied just above.
            graph.Clone((PCFComponent v) => { return new PCFComponent(v); },
                        (Relation<PCFComponent> edge, PCFComponent v1, PCFComponent v2) => { return RelationCloner(edge, v1, v2); },
                         this.ComponentGraph);
        }

        /// <summary>
        /// Relations are rebuilt by their runtime type. A PCFConnection keeps its source and target
        /// point names. Any other relation comes back as a plain Relation with the same Tag.
        /// </summary>
        private static Relation<PCFComponent> RelationCloner(Relation<PCFComponent> edge,
                                                                   PCFComponent v1,
                                                                   PCFComponent v2)
        {
            PCFConnection<PCFComponent> conn = edge as PCFConnection<PCFComponent>;
            if (conn == null)
                return new Relation<PCFComponent>(v1, v2, edge.Tag);
            else
                return new PCFConnection<PCFComponent>(v1, v2, conn.SourcePointName, conn.TargetPointName, conn.Tag);
        }

        #endregion
        #region IComponentGraph Members

        public IEnumerable<PCFComponent> FindConnected(PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            // Union returns a neighbour only once, even if it is connected in both directions.
            return FindRelatedTo(RelationType.Connect, component).Union(FindRelatedFrom(RelationType.Connect, component));
        }
        #endregion

        #region ICompnentModel Interface list
        /// <summary>
        /// An sequence of Components in this model.
        /// </summary>
        public IEnumerable<PCFComponent> Components
        {
            get { return this.ComponentGraph.Vertices; }
        }

        /// <summary>
        /// An sequence of Relations in this model.
        /// </summary>
        public IEnumerable<Relation<PCFComponent>> Relations
        {
            get { return this.ComponentGraph.Edges; }
        }

        /// <summary>
        /// Adds a Component to this model. Returns true if the Component is able to be
        /// added or false otherwise. This Component should not be related to any other
        /// component in this model after adding in.
        /// </summary>
        public bool Add(PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            // AddVertex returns false if the component is already in the graph.
            return this.ComponentGraph.AddVertex(component);
        }

        /// <summary>
        /// Adds a sequence of Components to this model. Returns the number
        /// of added Components.
        /// </summary>
        public int AddRange(IEnumerable<PCFComponent> components)
        {
            if (components == null)
                throw new ArgumentNullException();
            return this.ComponentGraph.AddVertexRange(components);
        }

        /// <summary>
        /// Removes a Component from this model. Returns true if the Component is able to
        /// be disassociated from this model or false otherwise. After removing this Component,
        /// this model will guarantee that the Component is not related to any other Components
        /// in this model.
        /// </summary>
        public bool Remove(PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            // QuickGraph removes every edge touching the component along with it.
            return this.ComponentGraph.RemoveVertex(component);
        }

        /// <summary>
        /// Determines whether a Component is in this model.
        /// Returns true if this model contains the specified Component; otherwise, false.
        /// </summary>
        public bool Contains(PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            return this.ComponentGraph.ContainsVertex(component);
        }

        /// <summary>
        /// Associates/Relates two Components with the specified type. If the two Components
        /// are already related, the type is added to that relation and it returns true; otherwise
        /// it returns whether the new relation could be added.
        /// If one or both Components are not exist, they will be added to the model and related.
        /// </summary>
        public bool Relate(RelationType type, PCFComponent source, PCFComponent target)
        {
            // Void and All are refused; only real relation flags can be stored on an edge.
            if (type == RelationType.Void || type == RelationType.All)
                throw new ArgumentOutOfRangeException();
            if (source == null || target == null)
                throw new ArgumentNullException();
            // A component cannot be related to itself. This case returns false and changes
            // nothing.
            if (source == target)
                return false;

            bool related;
            Relation<PCFComponent> existing;

            // If any edge already runs from source to target, the new type bits are ORed into it
            // instead of adding a second edge. So relating Connect and then Branch gives one edge
            // carrying both flags.
            if (this.ComponentGraph.TryGetEdge(source, target, out existing))
            {
                existing.Type |= type;
                related = true;
            }
            else
            {
                related = this.ComponentGraph.AddVerticesAndEdge(new Relation<PCFComponent>(source, target, type));
            }
            return related;
        }

        public bool Relate(RelationType type, PCFComponent source, PCFComponent target,
                                                  string sourcePointName, string targetPointName)
        {
            if (type == RelationType.Void || type == RelationType.All)
                throw new ArgumentOutOfRangeException("type");
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");
            if (string.IsNullOrEmpty(sourcePointName))
                throw new ArgumentNullException("sourcePointName");
            if (string.IsNullOrEmpty(targetPointName))
                throw new ArgumentNullException("targetPointName");
            if (source == target)
                return false;

            bool related;
            Relation<PCFComponent> existing;

            // As in the other overload, an existing edge only gains the type bits. Its point names
            // are left as they were, and it is not turned into a PCFConnection.
            if (this.ComponentGraph.TryGetEdge(source, target, out existing))
            {
                existing.Type |= type;
                related = true;
            }
            else
            {
                // A new edge is created as a PCFConnection so the named points at each end are
                // stored. Any missing endpoint is added to the graph along with it.
                related = this.ComponentGraph.AddVerticesAndEdge(new PCFConnection<PCFComponent>(
                                 source, target, sourcePointName, targetPointName, type));
            }
            return related;
        }

        /// <summary>
        /// Unrelates the specified types between two Components. If this relation exists, it will return true,
        /// otherwise false. Then one or both Components still exists, they will not be removed from this model any more.
        /// </summary>
        public bool Unrelate(RelationType type, PCFComponent source, PCFComponent target)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (source == null || target == null)
                throw new ArgumentNullException();

            bool unrelated = false;
            Relation<PCFComponent> existing;

            if (this.ComponentGraph.TryGetEdge(source, target, out existing))
            {
                // Only the given bits are cleared. The edge is removed once no bits are left, so
                // the graph never keeps an edge typed Void. The components at both ends stay in
                // the model.
                existing.Type &= ~type;
                if (existing.Type == RelationType.Void)
                    this.ComponentGraph.RemoveEdge(existing);
                unrelated = true;
            }
            return unrelated;
        }

        /// <summary>
        /// Adds a Relation to this model. Returns true if this Relation is able to be
        /// added or false otherwise. If one or some of these components are not exist,
        /// they will be added to the model.
        /// </summary>
        public bool AddRelation(Relation<PCFComponent> relation)
        {
            if (relation == null)
                throw new ArgumentNullException();
            // Void and All are refused here as well, so an edge can never be stored with a type
            // that has no meaning.
            if (relation.Type == RelationType.Void || relation.Type == RelationType.All)
                throw new ArgumentOutOfRangeException();
            return this.ComponentGraph.AddVerticesAndEdge(relation);
        }

        /// <summary>
        /// Removes a Relation from this model. Returns true if the Relation is able to
        /// be removed or false otherwise. If the two Components have other relations.
        /// They will not be removed from the graph any more.
        /// </summary>
        public bool RemoveRelation(Relation<PCFComponent> relation)
        {
            if (relation == null)
                throw new ArgumentNullException();
            if (relation.Type == RelationType.Void || relation.Type == RelationType.All)
                throw new ArgumentOutOfRangeException();
            return this.ComponentGraph.RemoveEdge(relation);
        }

        /// <summary>
        /// Adds a sequence of Relation to this model. Returns the number
        /// of added Relations.
        /// </summary>
        public int AddRelationRange(IEnumerable<Relation<PCFComponent>> relations)
        {
            if (relations == null)
                throw new ArgumentNullException();
            // The sequence is read once here to check the types and once more to add the
            // relations, so it must give the same items both times. If any item is Void or All,
            // nothing is added.
            if (relations.Any(r => r.Type == RelationType.Void || r.Type == RelationType.All))
                throw new ArgumentOutOfRangeException();
            return this.ComponentGraph.AddVerticesAndEdgeRange(relations);
        }

        private void FindRelated(RelationType type, PCFComponent component,
                                 Func<PCFComponent, bool> ignoreCompFunc,
                                 List<PCFComponent> relatedComps,
                                 List<PCFComponent> processedComps)
        {
            // processedComps stops the walk from going around loops, since relations are followed
            // in both directions. It is a List, so each check scans every component visited so
            // far.
            if (processedComps.Contains(component))
            {
                return;
            }
            else
            {
                processedComps.Add(component);
            }

            // The start component is always the first entry in processedComps, so a count above 1
            // means this is not the start. The start is always expanded. A later component that
            // ignoreCompFunc does not ignore is recorded and ends that branch. An ignored
            // component is searched through. Example: in the chain A-B-C with only B ignored, a
            // search from A returns C and never B.
            if (processedComps.Count > 1 && !ignoreCompFunc(component))
            {
                relatedComps.Add(component);
                return;
            }

            foreach (PCFComponent comp in this.FindRelated(type, component))
            {
                FindRelated(type, comp, ignoreCompFunc, relatedComps, processedComps);
            }
        }

        /// <summary>
        /// Finds PCFComponent, which is direct related with specified type of given PCFComponent.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent</param>
        /// <param name="ignoreCompFunc">If this parameter is not null, the Find algorithm will not search deeply when the fucntion
        /// returns true for a specified PCFComponent.</param>
        /// <returns>A sequence of PCFComponents that find out.</returns>
        public IEnumerable<PCFComponent> FindRelated(RelationType type, PCFComponent component,
                                                 Func<PCFComponent, bool> ignoreCompFunc)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();
            if (ignoreCompFunc == null)
                return this.FindRelated(type, component);
            else
            {
                List<PCFComponent> relatedComps = new List<PCFComponent>();
                List<PCFComponent> processedComps = new List<PCFComponent>();

                FindRelated(type, component, ignoreCompFunc, relatedComps, processedComps);
                return relatedComps;
            }
        }

        /// <summary>
        /// Finds PCFComponent, which is related with specified type of given PCFComponent.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent</param>
        /// <returns>A sequence of PCFComponents that find out.</returns>
        public IEnumerable<PCFComponent> FindRelated(RelationType type, PCFComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();
            // Union merges downstream and upstream neighbours with duplicates removed.
            return this.FindRelatedTo(type, component).Union(this.FindRelatedFrom(type, component));
        }





        /// <summary>
        /// Finds PCFComponent, which is downstream related with specified type of given component.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent</param>
        /// <returns>A sequence of PCFComponents that find out.</returns>
        public IEnumerable<PCFComponent> FindRelatedTo(RelationType type, PCFComponent component,
                                                       Func<PCFComponent, bool> exception = null)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();

            return this.ToRelations(type, component).Select(edge => edge.Target);
        }

        /// <summary>
        /// Finds PCFComponent, which is upstream related with specified type of given component.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent</param>
        /// <returns>A sequence of PCFComponents that find out.</returns>
        public IEnumerable<PCFComponent> FindRelatedFrom(RelationType type, PCFComponent component,
                                                         Func<PCFComponent, bool> exception = null)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();

            return this.FromRelations(type, component).Select(edge => edge.Source);
        }

        /// <summary>
        /// Finds all PCFComponent in this model, which is involved in specified type of relation.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <returns>A sequence of PCFComponents that find out.</returns>
        public IEnumerable<PCFComponent> Find(RelationType type)
        {
            // PipeRun and Branch are decided by the type of each component's Model, not by the
            // flags on any relation.
            if (type == RelationType.PipeRun)
                return this.ComponentGraph.Vertices.Where(v => v.Model != null && v.Model is PipeRunComponent);
            else if (type == RelationType.Branch)
                return this.ComponentGraph.Vertices.Where(v => v.Model != null && v.Model is Branch);
            // For other types, an edge matches only if it carries every bit of type. Only the
            // source end of each matching edge is returned, each component once.
            return this.ComponentGraph.Edges.Where(e => (e.Type & type) == type).Select(e => e.Source).Distinct();
        }

        /// <summary>
        /// Finds the PCFComponents related to the specified PCFComponent by the specified type of relation.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent.</param>
        /// <param name="relatedTo">As an out parameter, it will store all the PCFComponent which is downstream related.
        /// The sequence is empty if the specified PCFComponent is no related downstream.</param>
        /// <param name="relatedFrom">As an out parameter, it will store all the PCFComponent which is upstream related.
        /// The sequence is empty if the specified PCFComponent is no related upstream.</param>
        /// <returns>A boolean indicating whether both sequences are set.</returns>
        public bool Find(RelationType type, PCFComponent component,
                         out IEnumerable<PCFComponent> relatedTo, out IEnumerable<PCFComponent> relatedFrom)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();

            relatedTo = this.FindRelatedTo(type, component);
            relatedFrom = this.FindRelatedFrom(type, component);

            // Both sequences come from Select or an empty array and are never null, so this
            // returns true whenever no exception was thrown.
            return (relatedTo != null && relatedFrom != null);
        }

        /// <summary>
        /// Find all Relations of the specified type in this model.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindRelations(RelationType type)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (type == RelationType.All)
            {
                return this.ComponentGraph.Edges;
            }
            return this.ComponentGraph.Edges.Where( edge => (edge.Type & type) == type);
        }

        /// <summary>
        /// Find all type of Relation to/from a PCFComponent.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="component">The PCFComponent.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindRelations(RelationType type, PCFComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();

            // A relation is listed only once, even if it appears in both the outgoing and incoming
            // sets.
            return this.ToRelations(type, component).Union(this.FromRelations(type, component));
        }

        /// <summary>
        /// Find all type of Relation from source to target. 
        /// </summary>
        /// <param name="source">The source Component.</param>
        /// <param name="target">The target Component.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindRelations(PCFComponent source, PCFComponent target)
        {
            if (source == null || target == null)
                throw new ArgumentNullException();

            IEnumerable<Relation<PCFComponent>> relations;
            if (this.ComponentGraph.TryGetEdges(source, target, out relations))
                return relations;

            // If there is no edge from source to target, an empty array is returned instead of
            // null.
            return new Relation<PCFComponent>[0];
        }

        /// <summary>
        /// Find all type of Relation from source to target. 
        /// This function is an alias of FindRelations.
        /// </summary>
        /// <param name="source">The source Component.</param>
        /// <param name="target">The target Component.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindSourceTargetRelations(PCFComponent source, PCFComponent target)
        {
            return this.FindRelations(source, target);
        }

        /// <summary>
        /// Find all type of Relation between two Components.
        /// </summary>
        /// <param name="comp1">The first Component.</param>
        /// <param name="comp2">The second Component.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindRelationsBetween(PCFComponent comp1, PCFComponent comp2)
        {
            if (comp1 == null || comp2 == null)
                throw new ArgumentNullException();
            return this.FindSourceTargetRelations(comp1, comp2).Union(
                     this.FindSourceTargetRelations(comp2, comp1));
        }

        /// <summary>
        /// Find the Relations of the specified type between two Components.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <param name="x">The first Component.</param>
        /// <param name="y">The second Component.</param>
        /// <returns>A sequence of Relation that found out.</returns>
        public IEnumerable<Relation<PCFComponent>> FindRelations(RelationType type,
                                                                 PCFComponent x, PCFComponent y)
        {
            if (x == null || y == null)
                throw new ArgumentNullException();
            var groups = new IEnumerable<Relation<PCFComponent>>[2];
            for (int i = 0; i < groups.Length; i++)
            {
                if (!this.ComponentGraph.TryGetEdges(x, y, out groups[i]))
                    groups[i] = new Relation<PCFComponent>[0];
                // A relation matches only if it holds all bits of type. The swap makes the second
                // pass collect edges in the y-to-x direction.
                groups[i] = groups[i].Where(r => (r.Type & type) == type);
                PCFUtils.Swap(ref x, ref y);
            }
            return groups[0].Union(groups[1]);
        }

        /// <summary>
        /// Finds every PCFConnection related to the specified PCFComponent, the source and target
        /// of the PCFConnection object is reversed in the returned sequence for this
        /// relationship between the source PCFComponent and the target PCFComponent.
        /// </summary>
        /// <param name="component">The PCFComponent.</param>
        /// <returns>A sequence of PCFConnections related.</returns>
        public IEnumerable<PCFConnection<PCFComponent>> FindConnections(PCFComponent component)
        {
            // In-edges are rebuilt with source and target swapped, and their point names swapped
            // to match. Out-edges are cloned. As a result the given component is the Source of
            // every connection returned. Relations that are not PCFConnection are skipped.
            var fromSource = this.FromRelations(RelationType.Connect, component)
                .Select(r => new { e = r, conn = r as PCFConnection<PCFComponent> })
                .Where(a => a.conn != null)
                .Select(a => new PCFConnection<PCFComponent>(
                                     a.e.Target, a.e.Source, a.conn.TargetPointName, a.conn.SourcePointName, a.e.Type));
            var fromTarget = this.ToRelations(RelationType.Connect, component)
                .Select(r => new { e = r, conn = r as PCFConnection<PCFComponent> })
                .Where(a => a.conn != null)
                .Select(a => (PCFConnection<PCFComponent>)a.conn.Clone());

            // ToArray runs the query now, so the result does not change if the graph is edited
            // afterwards.
            return fromSource.Concat(fromTarget).ToArray();
        }

        /// <summary>
        /// Finds all of the Relation related to the specified Component that
        /// contained this relationship that originates at the specified Component
        /// and terminates at the other Component in this model.
        /// </summary>
        /// <param name="type">The type of Relation, if RelationType.All is specified,
        /// this function returns all type of Relation.</param>
        /// <param name="component">The PCFComponent.</param>
        /// <returns>An sequence of Relation.</returns>
        public IEnumerable<Relation<PCFComponent>> ToRelations(RelationType type, PCFComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();
            IEnumerable<Relation<PCFComponent>> outEdges;
            if (this.ComponentGraph.TryGetOutEdges(component, out outEdges))
            {
                if (type == RelationType.All)
                {
                    return outEdges;
                }
                else
                {
                    // An edge matches only when it has every bit of type, not just some of them.
                    return outEdges.Where(edge => (edge.Type & type) == type);
                }
            }
            // A component that is not in the graph gives an empty sequence rather than an
            // exception.
            return new Relation<PCFComponent>[0];
        }

        /// <summary>
        /// Finds all the Relations that contained this relationship that finishes at
        /// the specified Component.
        /// </summary>
        /// <param name="type">The type of Relation, if RelationType.All is specified,
        /// this function returns all type of Relation.</param>
        /// <param name="component">The Component.</param>
        /// <returns>An sequence of Relation.</returns>
        public IEnumerable<Relation<PCFComponent>> FromRelations(RelationType type, PCFComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (component == null)
                throw new ArgumentNullException();
            IEnumerable<Relation<PCFComponent>> inEdges;
            if (this.ComponentGraph.TryGetInEdges(component, out inEdges))
            {
                if (type == RelationType.All)
                {
                    return inEdges;
                }
                else
                {
                    return inEdges.Where(edge => (edge.Type & type) == type);
                }
            }
            // A component that is not in the graph gives an empty sequence rather than an
            // exception.
            return new Relation<PCFComponent>[0];
        }

        /// <summary>
        /// Gets a count of the number of Relation that pass through this model
        /// contained in this model with specified relation type.
        /// </summary>
        /// <param name="type">The type of Relation, RelationType.Void is not acceptable.</param>
        /// <returns>The number of Relation in this model.</returns>
        public int RelationCount(RelationType type)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();
            if (type == RelationType.All)
                return this.ComponentGraph.Edges.Count();
            return this.ComponentGraph.Edges.Where(
                       edge => (edge.Type & type) == type).Count();
        }

        public bool HasToRelations(RelationType type, PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();

            // For All, any edge counts, so the edges are not filtered.
            if (type == RelationType.All)
                return !this.ComponentGraph.IsOutEdgesEmpty(component);
            // This quick check avoids filtering when there are no out-edges at all.
            if (this.ComponentGraph.IsOutEdgesEmpty(component))
                return false;
            return this.ToRelations(type, component).Count() != 0;
        }

        public bool HasFromRelations(RelationType type, PCFComponent component)
        {
            if (component == null)
                throw new ArgumentNullException();
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException();

            // For All, any edge counts, so the edges are not filtered.
            if (type == RelationType.All)
                return !this.ComponentGraph.IsInEdgesEmpty(component);
            if (this.ComponentGraph.IsInEdgesEmpty(component))
                return false;
            return this.FromRelations(type, component).Count() != 0;
        }

        /// <summary>
        /// Gets the graph by the specified type of Relation.
        /// </summary>
        /// <param name="type">The type of Relation.</param>
        /// <returns>A BidirectionalGraph contains all of specified relation in this model.</returns>
        public IBidirectionalGraph<PCFComponent, Relation<PCFComponent>> GetGraph(RelationType type)
        {
            return this.ComponentGraph.GetGraph(type);
        }

        #endregion

        /// <summary>
        /// Finds a Component from this model by its ID.
        /// </summary>
        /// <param name="id">The ID of a PCFComponent.</param>
        /// <returns>A PCFComponent if found, null if not.</returns>
        public PCFComponent FindComponentById(long id)
        {
            try
            {
                // First throws when no component has this id, and the catch turns that into null.
                return this.Components.First(c => c.Id == id);
            }

            catch
            {
                return null;
            }
        }
    }
}
