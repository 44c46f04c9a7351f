/*
 * Holds components as vertices and typed relations as directed edges of a QuickGraph bidirectional
 * graph, and writes and reads the graph as its own XML. WriteXml first narrows the graph with
 * GetGraph to the relation kinds in RelationsToSerialize. It then writes each component through a
 * shared XmlSerializer, and each relation with its type as the edge id plus, for connections, the
 * two point names. ReadXml reverses this: ReadVertex records every component by Id, ReadEdge
 * resolves the source and target ids through that dictionary, and only then is the current content
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using QuickGraph;
using QuickGraph.Algorithms;
using QuickGraph.Serialization;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A model's components and relations. Written to XML with the relations of the kinds in
    /// RelationsToSerialize; read back whole.
    /// </summary>
    public class IsoComponentGraph : BidirectionalGraph<IsoComponent, Relation<IsoComponent>>, IXmlSerializable
    {
        private const string GraphElementName = "Components";
        private const string VertexElementName = "Component";
        private const string EdgeElementName = "Relation";
        private static readonly XmlSerializer s_vertexSerializer = new XmlSerializer(typeof(IsoComponent));

        public IsoComponentGraph()
        {
            // With this default, WriteXml keeps only relations sharing a flag with Piping, and
            // drops components left without one unless they are pipe run components.
            RelationsToSerialize = RelationType.Piping;
        }

        [XmlIgnore]
        public RelationType RelationsToSerialize { get; set; }

        /// <summary>
        /// The components with the relations that hold the type's flags; components left with no
        /// relation are dropped, except pipe run components when piping relations are asked for.
        /// </summary>
        public IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> GetGraph(RelationType type)
        {
            if (type == RelationType.None)
                throw new ArgumentOutOfRangeException(nameof(type));
            // All returns this graph itself, not a copy, so changing the result changes this
            // graph; other types filter a clone and leave this graph whole.
            if (type == RelationType.All)
                return this;

            bool includePipeRuns = (type & RelationType.Piping) != RelationType.None;
            var graph = Clone();
            graph.RemoveEdgeIf(edge => (edge.Type & type) == RelationType.None);
            // The isolated vertices are copied to a list before any is removed. A component whose
            // relations were all of other kinds becomes isolated here and is dropped, like one
            // that had none.
            foreach (var vertex in new List<IsoComponent>(graph.IsolatedVertices()))
            {
                if (includePipeRuns && vertex.Model is PipeRunComponent)
                    continue;
                graph.RemoveVertex(vertex);
            }
            return graph;
        }

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            var vertices = new Dictionary<long, IsoComponent>();
            // ReadEdge looks its endpoints up in the dictionary ReadVertex fills, so each
            // relation's components must be read before it; an unknown id makes the lookup throw.
            var graph = reader.DeserializeFromXml<IsoComponent, Relation<IsoComponent>, BidirectionalGraph<IsoComponent, Relation<IsoComponent>>>(
                GraphElementName, VertexElementName, EdgeElementName, string.Empty,
                r => new BidirectionalGraph<IsoComponent, Relation<IsoComponent>>(),
                r => ReadVertex(r, vertices),
                r => ReadEdge(r, vertices));
            // Clearing comes after the whole document is read, so a read that throws leaves the
            // graph unchanged; vertices go in before edges so every edge's ends exist.
            Clear();
            AddVertexRange(graph.Vertices);
            AddEdgeRange(graph.Edges);
        }

        public void WriteXml(XmlWriter writer)
        {
            // The vertex id is the component Id in invariant culture and the edge id is the
            // relation type's name; ReadEdge parses both back, so the two sides must change
            // together.
            GetGraph(RelationsToSerialize).SerializeToXml<IsoComponent, Relation<IsoComponent>, IBidirectionalGraph<IsoComponent, Relation<IsoComponent>>>(
                writer,
                v => v.Id.ToString(CultureInfo.InvariantCulture),
                e => e.Type.ToString(),
                GraphElementName, VertexElementName, EdgeElementName, string.Empty,
                null,
                (w, v) => s_vertexSerializer.Serialize(w, v, EmptyNamespaces()),
                WriteEdge);
        }

        private static XmlSerializerNamespaces EmptyNamespaces()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            return namespaces;
        }

        private static IsoComponent ReadVertex(XmlReader reader, Dictionary<long, IsoComponent> vertices)
        {
            // Step from the vertex element onto the component written inside it.
            reader.Read();
            var vertex = (IsoComponent)s_vertexSerializer.Deserialize(reader);
            // A later component with the same Id replaces the earlier one, and edges then resolve
            // to it.
            vertices[vertex.Id] = vertex;
            return vertex;
        }

        private static Relation<IsoComponent> ReadEdge(XmlReader reader, Dictionary<long, IsoComponent> vertices)
        {
            var type = (RelationType)Enum.Parse(typeof(RelationType), reader.GetAttribute("id"));
            IsoComponent source = vertices[long.Parse(reader.GetAttribute("source"), CultureInfo.InvariantCulture)];
            IsoComponent target = vertices[long.Parse(reader.GetAttribute("target"), CultureInfo.InvariantCulture)];
            string sourcePoint = reader.GetAttribute("SourcePointName");
            string targetPoint = reader.GetAttribute("TargetPointName");
            // A connection written with an empty or missing point name comes back as a plain
            // Relation.
            if (!string.IsNullOrEmpty(sourcePoint) && !string.IsNullOrEmpty(targetPoint))
                return new Connection<IsoComponent>(source, target, sourcePoint, targetPoint, type);
            return new Relation<IsoComponent>(source, target, type);
        }

        private static void WriteEdge(XmlWriter writer, Relation<IsoComponent> relation)
        {
            if (relation is Connection<IsoComponent> connection)
            {
                writer.WriteAttributeString("SourcePointName", connection.SourcePointName);
                writer.WriteAttributeString("TargetPointName", connection.TargetPointName);
            }
        }
    }
}
