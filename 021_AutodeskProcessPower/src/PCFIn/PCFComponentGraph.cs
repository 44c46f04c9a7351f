/*
 * Holds PCF components as vertices and typed relations as directed edges, and round-trips them
 * through XML. WriteXml filters the graph with GetGraph by RelationsToSerialize. It then writes
 * each component with a cached serializer, and each relation with its type in its id attribute
 * plus point names for a PCFConnection. ReadXml reads vertices into a map by Id that ReadEdge uses
 * to resolve each relation's ends, then replaces this graph's contents with the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;
using QuickGraph.Algorithms;
using QuickGraph.Serialization;

namespace Autodesk.ProcessPower.PCFIn
{
    public class PCFComponentGraph : BidirectionalGraph<PCFComponent, Relation<PCFComponent>>, IXmlSerializable
	{
		private const string GraphElementName = "Components";
		private const string VertexElementName = "Component";
		private const string EdgeElementName = "Relation";
		private const string SourcePointName = "SourcePointName";
		private const string TargetPointName = "TargetPointName";
		private static XmlSerializer _vertexSerializer = new XmlSerializer(typeof(PCFComponent));
		/// <summary>
		/// Keyed by runtime type and root element name; it is static and shared, so every access
		/// happens under a lock.
		/// </summary>
		private static readonly Dictionary<Tuple<Type, string>, XmlSerializer> _writeSerializers = new Dictionary<Tuple<Type, string>, XmlSerializer>();
		[XmlIgnore]
		public RelationType RelationsToSerialize { get; set; }
		public PCFComponentGraph()
			: base()
		{
			this.RelationsToSerialize = RelationType.Piping;
		}

		/// <summary>
		/// Copies only RelationsToSerialize; the new graph starts with no vertices or edges.
		/// </summary>
		public PCFComponentGraph(PCFComponentGraph obj)
			: base()
		{
			this.RelationsToSerialize = obj.RelationsToSerialize;
		}

		/// <summary>
		/// Returns a copy that keeps only edges whose type shares at least one flag with type, then
		/// drops vertices left without edges. For example, with Piping, a component linked only by
		/// non-piping relations loses every edge and is removed, but an edgeless PipeRunComponent
		/// is kept.
		/// </summary>
		public IBidirectionalGraph<PCFComponent, Relation<PCFComponent>> GetGraph(RelationType type)
		{
			if (type == RelationType.None)
			{
				throw new ArgumentOutOfRangeException();
			}

			if (type == RelationType.All)
			{
				return this.ToBidirectionalGraph();
			}

			bool includePipeRuns = (type & RelationType.Piping) != RelationType.None;
			var graph = this.Clone();
			graph.RemoveEdgeIf(edge => (edge.Type & type) == RelationType.None);
			// Materialized first so vertices are not removed from the graph while it is being
			// enumerated.
			var vertices = new List<PCFComponent>(graph.IsolatedVertices());
			foreach (var vertex in vertices)
			{
				if (vertex.Model != null && includePipeRuns && vertex.Model is PipeRunComponent)
				{
					continue;
				}

				graph.RemoveVertex(vertex);
			}

			return graph;
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// The readers do not preserve the type of the object. We need
			// to maintain these maps to retrieve the original object
			// when reading edges and setting the vertices.
			Dictionary<long, PCFComponent> vertices = new Dictionary<long, PCFComponent>();
			// An edge whose source or target Id was not read before it throws KeyNotFoundException
			// from the map lookup in ReadEdge.
			var graph = SerializationExtensions.DeserializeFromXml<PCFComponent, Relation<PCFComponent>, PCFComponentGraph>(
				reader,
				GraphElementName, VertexElementName, EdgeElementName, string.Empty, 
				(r) => new PCFComponentGraph(), 
				(r) => ReadVertex(r, vertices), 
				(r) => ReadEdge(r, vertices));

			// Copy the deserialized objects into "this" object to interop with its base class
			this.Clear();
			this.AddVertexRange(graph.Vertices);
			this.AddEdgeRange(graph.Edges);
		}

		public void WriteXml(XmlWriter writer)
		{
			var graph = this.GetGraph(this.RelationsToSerialize);
			// The edge id attribute holds the relation type name, which ReadEdge parses back with
			// Enum.Parse; vertex ids use invariant culture to match the long.Parse there.
			SerializationExtensions.SerializeToXml<PCFComponent, Relation<PCFComponent>, IBidirectionalGraph<PCFComponent, Relation<PCFComponent>>>(
				graph,
				writer,
				v => v.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
				e => e.Type.ToString(),
				GraphElementName, VertexElementName, EdgeElementName, string.Empty, 
				null, 
				(w, v) => WriteVertex(w, null, v), 
				(w, e) => WriteEdge(w, e));
		}

		private static PCFComponent ReadVertex(XmlReader reader, Dictionary<long, PCFComponent> vertices)
		{
			// Moves from the wrapper Component element onto the nested serialized component
			// element.
			reader.Read();
			PCFComponent v = (PCFComponent)_vertexSerializer.Deserialize(reader);
			// A repeated Id overwrites the earlier entry, so later edges resolve to the last
			// component read with that Id.
			vertices[v.Id] = v;
			return v;
		}

		private static Relation<PCFComponent> ReadEdge(XmlReader reader, Dictionary<long, PCFComponent> vertices)
		{
			string typeName = reader.GetAttribute("id");
			string sourceID = reader.GetAttribute("source");
			string targetID = reader.GetAttribute("target");
			string sourcePointName = reader.GetAttribute(PCFComponentGraph.SourcePointName);
			string targetPointName = reader.GetAttribute(PCFComponentGraph.TargetPointName);
			RelationType type = (RelationType)Enum.Parse(typeof(RelationType), typeName);
			long sourceIDNum = long.Parse(sourceID, System.Globalization.CultureInfo.InvariantCulture);
			long targetIDNum = long.Parse(targetID, System.Globalization.CultureInfo.InvariantCulture);
			PCFComponent source = vertices[sourceIDNum];
			PCFComponent target = vertices[targetIDNum];

			Relation<PCFComponent> relation;
			// Only piping relations carrying both point names become a PCFConnection, whose
			// constructor throws if a name is not a connection point on its component's model.
			if ((type & RelationType.Piping) != RelationType.None
				&& !string.IsNullOrEmpty(sourcePointName) 
				&& !string.IsNullOrEmpty(targetPointName))
			{
				relation = new PCFConnection<PCFComponent>(
					source,
					target,
					sourcePointName,
					targetPointName,
					type);
			}
			else
			{
				relation = new Relation<PCFComponent>(source, target, type);
			}

			return relation;
		}

		private static void WriteVertex(XmlWriter writer, string elementName, Object obj)
		{
			XmlRootAttribute att = null;
			if (!string.IsNullOrEmpty(elementName))
			{
				att = new XmlRootAttribute();
				att.ElementName = elementName;
			}

			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// The empty prefix mapping suppresses the default xsi and xsd namespace declarations
			// on each vertex.
			ns.Add(string.Empty, string.Empty);
			XmlSerializer serializer;
			var key = Tuple.Create(obj.GetType(), elementName ?? string.Empty);
			lock (_writeSerializers)
			{
				// Caching matters because each XmlSerializer built with an XmlRootAttribute
				// generates a new assembly.
				if (!_writeSerializers.TryGetValue(key, out serializer))
				{
					serializer = new XmlSerializer(obj.GetType(), att);
					_writeSerializers[key] = serializer;
				}
			}
			serializer.Serialize(writer, obj, ns);
		}

		private static void WriteEdge(XmlWriter writer, Relation<PCFComponent> relation)
		{
			// Plain relations get no attributes; these point names are what ReadEdge needs to
			// rebuild a PCFConnection.
			var pcfc = relation as PCFConnection<PCFComponent>;
			if (pcfc != null)
			{
				writer.WriteAttributeString(PCFComponentGraph.SourcePointName, pcfc.SourcePointName);
				writer.WriteAttributeString(PCFComponentGraph.TargetPointName, pcfc.TargetPointName);
			}
		}

		#endregion

	}
}
