/*
 * Wraps an IsoComponentGraph as a pipeline model: components are its vertices and typed,
 * flag-combining relations its edges, kept with the PCF's global and pipeline-reference
 * attributes, the materials by item code and the units. Relate and Unrelate merge flags into or
 * clear flags from an existing edge between the same ordered pair instead of adding another, while
 * AddRelation inserts an edge as given. The relation queries read the graph's out- and in-edges
 * and keep those sharing any flag with the requested type. Clone makes a deep copy that rebuilds
 * every relation between cloned components and repoints branch legs at the clones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using QuickGraph;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// One pipeline (or one drawing's part of it after a split): its components joined by typed
    /// relations, the PCF's global and pipeline-reference attributes and the materials by item code.
    /// </summary>
    public partial class IsoModel : IComponentGraph<IsoComponent>
    {
        public IsoModel()
        {
            // LineNumber starts empty rather than null, so ToString has a value when FileName is
            // unset.
            LineNumber = string.Empty;
            ComponentGraph = new IsoComponentGraph();
            GlobalAttributes = new AttributeDictionary();
            PipelienReferenceAttributes = new AttributeDictionary();
            Materials = new NameObjectDictionary<AttributeDictionary>();
            Units = new MeasurementSystems();
        }

        public IsoModel(Controller controller)
            : this()
        {
            // Controller may stay null; the model's members in its other parts check it with ?.
            // and fall back to default settings.
            Controller = controller;
        }

        [XmlIgnore]
        public Controller Controller { get; set; }

        public string LineNumber { get; set; }

        public string FileName { get; set; }

        public string DrawingName { get; set; }

        [XmlIgnore]
        public bool IsSplit { get; set; }

        /// <summary>
        /// A model made by splitting a pipeline into drawings.
        /// </summary>
        [XmlIgnore]
        public bool IsSplitModel { get; set; }

        [XmlIgnore]
        public MeasurementSystems Units { get; set; }

        [XmlIgnore]
        public AttributeDictionary GlobalAttributes { get; set; }

        [XmlIgnore]
        public AttributeDictionary PipelienReferenceAttributes { get; set; }

        /// <summary>
        /// The same dictionary as PipelienReferenceAttributes, not a copy, so writing through
        /// either changes both; after Clone it follows the clone's own copy.
        /// </summary>
        [XmlIgnore]
        public AttributeDictionary Attributes => PipelienReferenceAttributes;

        [XmlIgnore]
        public NameObjectDictionary<AttributeDictionary> Materials { get; set; }

        public IsoComponentGraph ComponentGraph { get; set; }

        /// <summary>
        /// A deep copy: cloned components joined by relations of the same kinds.
        /// </summary>
        public virtual IsoModel Clone()
        {
            // MemberwiseClone copies every field by reference, so Controller and Units stay shared
            // with the original; the attribute dictionaries, materials and graph are replaced with
            // copies below.
            var model = (IsoModel)MemberwiseClone();
            model.GlobalAttributes = new AttributeDictionary(GlobalAttributes);
            model.PipelienReferenceAttributes = new AttributeDictionary(PipelienReferenceAttributes);
            model.Materials = new NameObjectDictionary<AttributeDictionary>();
            foreach (var material in Materials)
                model.Materials[material.Key] = new AttributeDictionary(material.Value);
            model.ComponentGraph = new IsoComponentGraph { RelationsToSerialize = ComponentGraph.RelationsToSerialize };
            // Maps each original component to its clone so every relation can be rebuilt between
            // clones, keeping its type and, for a Connection, both point names.
            var clones = ComponentGraph.Vertices.ToDictionary(c => c, c => c.Clone());
            model.ComponentGraph.AddVertexRange(clones.Values);
            foreach (Relation<IsoComponent> relation in ComponentGraph.Edges)
            {
                var connection = relation as Connection<IsoComponent>;
                model.ComponentGraph.AddEdge(connection == null
                    ? new Relation<IsoComponent>(clones[relation.Source], clones[relation.Target], relation.Type)
                    : new Connection<IsoComponent>(clones[relation.Source], clones[relation.Target], connection.SourcePointName, connection.TargetPointName, relation.Type));
            }
            // The branches' legs hold the cloned components, not the originals.
            var copies = new Dictionary<Component, Component>();
            foreach (var pair in clones)
            {
                if (pair.Key.Model != null)
                    copies[pair.Key.Model] = pair.Value.Model;
                if (pair.Key.Representation != null)
                    copies[pair.Key.Representation] = pair.Value.Representation;
            }
            foreach (Branch branch in clones.Values.SelectMany(c => new[] { c.Model, c.Representation }).OfType<Branch>())
                branch.Components = branch.Components.Select(c => copies.TryGetValue(c, out Component copy) && copy is PipeRunComponent run ? run : c).ToList();
            return model;
        }

        /// <summary>
        /// Live views of the graph, not snapshots: later additions and removals show up in them.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<IsoComponent> Components => ComponentGraph.Vertices;

        [XmlIgnore]
        public IEnumerable<Relation<IsoComponent>> Relations => ComponentGraph.Edges;

        public bool Add(IsoComponent component) => ComponentGraph.AddVertex(component);

        public int AddRange(IEnumerable<IsoComponent> components) => ComponentGraph.AddVertexRange(components);

        public bool Remove(IsoComponent component) => ComponentGraph.RemoveVertex(component);

        public bool Contains(IsoComponent component) => ComponentGraph.ContainsVertex(component);

        /// <summary>
        /// Relates two components; an existing relation from source to target gains the type's flags.
        /// Components not in the model yet are added.
        /// </summary>
        public bool Relate(RelationType type, IsoComponent source, IsoComponent target)
        {
            // A self-relation is not made here and gives false, though AddRelation accepts one,
            // which is how the data lists add their Models self-relations.
            if (type == RelationType.Void || type == RelationType.All)
                throw new ArgumentOutOfRangeException(nameof(type));
            if (source == null || target == null)
                throw new ArgumentNullException();
            if (source == target)
                return false;

            // An existing edge from source to target has its flags widened in place and true is
            // returned even if it already had them, so Relate never makes a second edge for the
            // pair; relating with Piping and then Models leaves one edge carrying both.
            if (ComponentGraph.TryGetEdge(source, target, out Relation<IsoComponent> existing))
            {
                existing.Type |= type;
                return true;
            }
            return ComponentGraph.AddVerticesAndEdge(new Relation<IsoComponent>(source, target, type));
        }

        /// <summary>
        /// Relates two components at named connection points.
        /// </summary>
        public bool Relate(RelationType type, IsoComponent source, IsoComponent target, string sourcePointName, string targetPointName)
        {
            if (type == RelationType.Void || type == RelationType.All)
                throw new ArgumentOutOfRangeException(nameof(type));
            if (source == null || target == null)
                throw new ArgumentNullException();
            if (source == target)
                return false;

            // An existing edge only gains flags: it is not turned into a Connection and its point
            // names stay unset, so these names take effect only on a new edge.
            if (ComponentGraph.TryGetEdge(source, target, out Relation<IsoComponent> existing))
            {
                existing.Type |= type;
                return true;
            }
            return ComponentGraph.AddVerticesAndEdge(new Connection<IsoComponent>(source, target, sourcePointName, targetPointName, type));
        }

        /// <summary>
        /// Clears the type's flags on the relation from source to target, removing it when none are left.
        /// </summary>
        public bool Unrelate(RelationType type, IsoComponent source, IsoComponent target)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException(nameof(type));
            if (!ComponentGraph.TryGetEdge(source, target, out Relation<IsoComponent> existing))
                return false;
            // An edge with two flags unrelated by one keeps the other and stays; true is returned
            // whether or not the edge is removed.
            existing.Type &= ~type;
            if (existing.Type == RelationType.Void)
                ComponentGraph.RemoveEdge(existing);
            return true;
        }

        /// <summary>
        /// No type, null or self-relation checks and no flag merging, unlike Relate.
        /// </summary>
        public bool AddRelation(Relation<IsoComponent> relation) => ComponentGraph.AddVerticesAndEdge(relation);

        public bool RemoveRelation(Relation<IsoComponent> relation) => ComponentGraph.RemoveEdge(relation);

        public IEnumerable<Relation<IsoComponent>> ToRelations(RelationType type, IsoComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException(nameof(type));
            // A component not in the graph yields an empty sequence rather than an exception.
            if (!ComponentGraph.TryGetOutEdges(component, out IEnumerable<Relation<IsoComponent>> edges))
                return Enumerable.Empty<Relation<IsoComponent>>();
            // An edge counts when it shares any flag with the type, so a combined type matches
            // edges of either kind.
            return edges.Where(edge => (edge.Type & type) != RelationType.None);
        }

        public IEnumerable<Relation<IsoComponent>> FromRelations(RelationType type, IsoComponent component)
        {
            if (type == RelationType.Void)
                throw new ArgumentOutOfRangeException(nameof(type));
            if (!ComponentGraph.TryGetInEdges(component, out IEnumerable<Relation<IsoComponent>> edges))
                return Enumerable.Empty<Relation<IsoComponent>>();
            return edges.Where(edge => (edge.Type & type) != RelationType.None);
        }

        public bool HasToRelations(RelationType type, IsoComponent component) => ToRelations(type, component).Any();

        public bool HasFromRelations(RelationType type, IsoComponent component) => FromRelations(type, component).Any();

        public IEnumerable<IsoComponent> FindRelatedTo(RelationType type, IsoComponent component) => ToRelations(type, component).Select(edge => edge.Target);

        public IEnumerable<IsoComponent> FindRelatedFrom(RelationType type, IsoComponent component) => FromRelations(type, component).Select(edge => edge.Source);

        /// <summary>
        /// The components related to the component with the type, in either direction.
        /// </summary>
        public IEnumerable<IsoComponent> FindRelated(RelationType type, IsoComponent component)
        {
            // Union drops a component related both ways, so it appears once.
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            return FindRelatedTo(type, component).Union(FindRelatedFrom(type, component));
        }

        /// <summary>
        /// The components a relation of the type starts from (a branch, not its members), each once.
        /// </summary>
        public IEnumerable<IsoComponent> Find(RelationType type)
        {
            // Only sources are taken, so a component that is only ever the target of such
            // relations is not returned.
            return Relations.Where(edge => (edge.Type & type) != RelationType.None).Select(edge => edge.Source).Distinct();
        }

        public IEnumerable<Relation<IsoComponent>> FindRelations(RelationType type)
        {
            return Relations.Where(edge => (edge.Type & type) != RelationType.None);
        }

        /// <summary>
        /// Out-edges come first, then in-edges; a self-relation appears in both.
        /// </summary>
        public IEnumerable<Relation<IsoComponent>> FindRelations(RelationType type, IsoComponent component)
        {
            return ToRelations(type, component).Concat(FromRelations(type, component));
        }

        /// <summary>
        /// Every connection of the component, each turned so that the component is its source.
        /// </summary>
        public IEnumerable<Connection<IsoComponent>> FindConnections(IsoComponent component)
        {
            // Incoming connections are rebuilt with ends and point names swapped, so each result
            // has the component as Source; outgoing ones are returned as Clone results. A plain
            // Relation with the Connect flag is skipped, as only Connection edges count.
            var from = FromRelations(RelationType.Connect, component).OfType<Connection<IsoComponent>>()
                .Select(c => new Connection<IsoComponent>(c.Target, c.Source, c.TargetPointName, c.SourcePointName, c.Type));
            var to = ToRelations(RelationType.Connect, component).OfType<Connection<IsoComponent>>()
                .Select(c => (Connection<IsoComponent>)c.Clone());
            // ToArray fixes the result now, so later graph changes do not alter it.
            return from.Concat(to).ToArray();
        }

        public IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> GetGraph(RelationType type) => ComponentGraph.GetGraph(type);

        public override string ToString() => FileName ?? LineNumber;
    }
}
