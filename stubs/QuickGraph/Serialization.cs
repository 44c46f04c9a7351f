// Stands in for QuickGraph.Serialization (not served, and QuikGraph's is not either): a graph written to
// and read from XML, one element per vertex and per edge, the callers writing and reading what each holds.
using System;
using System.Linq;
using System.Xml;

namespace QuickGraph.Serialization
{
    public static class SerializationExtensions
    {
        public static void SerializeToXml<TVertex, TEdge, TGraph>(
            this TGraph graph,
            XmlWriter writer,
            Func<TVertex, string> vertexIdentity,
            Func<TEdge, string> edgeIdentity,
            string graphElementName,
            string vertexElementName,
            string edgeElementName,
            string namespaceUri,
            Action<XmlWriter, TGraph> writeGraphAttributes,
            Action<XmlWriter, TVertex> writeVertexAttributes,
            Action<XmlWriter, TEdge> writeEdgeAttributes)
            where TEdge : IEdge<TVertex>
            where TGraph : QuikGraph.IVertexAndEdgeListGraph<TVertex, TEdge>
        {
            writer.WriteStartElement(graphElementName, namespaceUri);
            writeGraphAttributes?.Invoke(writer, graph);
            foreach (TVertex vertex in graph.Vertices)
            {
                writer.WriteStartElement(vertexElementName, namespaceUri);
                writer.WriteAttributeString("id", vertexIdentity(vertex));
                writeVertexAttributes?.Invoke(writer, vertex);
                writer.WriteEndElement();
            }
            foreach (TEdge edge in graph.Edges)
            {
                writer.WriteStartElement(edgeElementName, namespaceUri);
                writer.WriteAttributeString("id", edgeIdentity(edge));
                writer.WriteAttributeString("source", vertexIdentity(edge.Source));
                writer.WriteAttributeString("target", vertexIdentity(edge.Target));
                writeEdgeAttributes?.Invoke(writer, edge);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the graph element the reader is on (or the next one): the factories build the graph,
        /// each vertex and each edge from the reader standing on its element.
        /// </summary>
        public static TGraph DeserializeFromXml<TVertex, TEdge, TGraph>(
            this XmlReader reader,
            string graphElementName,
            string vertexElementName,
            string edgeElementName,
            string namespaceUri,
            Func<XmlReader, TGraph> graphFactory,
            Func<XmlReader, TVertex> vertexFactory,
            Func<XmlReader, TEdge> edgeFactory)
            where TEdge : IEdge<TVertex>
            where TGraph : QuikGraph.IMutableVertexAndEdgeSet<TVertex, TEdge>
        {
            if (!(reader.NodeType == XmlNodeType.Element && reader.LocalName == graphElementName)
                && !reader.ReadToFollowing(graphElementName, namespaceUri ?? string.Empty))
                throw new ArgumentException("no graph element " + graphElementName);

            TGraph graph = graphFactory(reader);
            if (reader.IsEmptyElement)
                return graph;

            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.NodeType != XmlNodeType.Element || reader.Depth != depth + 1)
                    continue;

                if (reader.LocalName == vertexElementName)
                {
                    graph.AddVertex(vertexFactory(reader));
                }
                else if (reader.LocalName == edgeElementName)
                {
                    TEdge edge = edgeFactory(reader);
                    graph.AddEdge(edge);
                }
            }
            return graph;
        }
    }
}
