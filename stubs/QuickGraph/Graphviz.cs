// Stands in for QuickGraph.Graphviz (not served, nor is QuikGraph's): a graph written as Graphviz DOT text,
// each vertex and edge formatted through the caller's handlers.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using QuickGraph.Graphviz.Dot;

namespace QuickGraph.Graphviz.Dot
{
    public enum GraphvizVertexShape
    {
        Unspecified, Box, Polygon, Ellipse, Circle, Point, Egg, Triangle, Plaintext, Diamond, Trapezium,
        Parallelogram, House, Hexagon, Octagon, DoubleCircle, DoubleOctagon, TripleOctagon, InvTriangle,
        InvTrapezium, InvHouse, MDiamond, MSquare, MCircle, Rectangle, Record, MRecord
    }

    /// <summary>
    /// Only Dot is defined in this stub, whereas QuickGraph's own enum also names image formats
    /// such as Png, Gif, Svg and Jpeg.
    /// </summary>
    public enum GraphvizImageType
    {
        Dot
    }

    public class GraphvizVertex
    {
        public string Label { get; set; }

        public GraphvizVertexShape Shape { get; set; }

        public bool FixedSize { get; set; }

        public Font Font { get; set; }
    }

    public class GraphvizEdgeLabel
    {
        public string Value { get; set; }
    }

    public class GraphvizEdge
    {
        public GraphvizEdgeLabel Label { get; } = new GraphvizEdgeLabel();

        public Font Font { get; set; }
    }
}

namespace QuickGraph.Graphviz
{
    public interface IDotEngine
    {
        string Run(GraphvizImageType imageType, string dot, string outputFileName);
    }

    /// <summary>
    /// Writes the DOT text to the output file name, ".dot" added unless it ends so; returns the file's path.
    /// </summary>
    public class FileDotEngine : IDotEngine
    {
        public string Run(GraphvizImageType imageType, string dot, string outputFileName)
        {
            string path = outputFileName.EndsWith(".dot", System.StringComparison.OrdinalIgnoreCase) ? outputFileName : outputFileName + ".dot";
            File.WriteAllText(path, dot);
            return path;
        }
    }

    public class FormatVertexEventArgs<TVertex>
    {
        public FormatVertexEventArgs(TVertex vertex, GraphvizVertex formatter)
        {
            Vertex = vertex;
            VertexFormatter = formatter;
        }

        public TVertex Vertex { get; }

        public GraphvizVertex VertexFormatter { get; }
    }

    public class FormatEdgeEventArgs<TVertex, TEdge>
    {
        public FormatEdgeEventArgs(TEdge edge, GraphvizEdge formatter)
        {
            Edge = edge;
            EdgeFormatter = formatter;
        }

        public TEdge Edge { get; }

        public GraphvizEdge EdgeFormatter { get; }
    }

    public delegate void FormatVertexEventHandler<TVertex>(object sender, FormatVertexEventArgs<TVertex> e);

    public delegate void FormatEdgeAction<TVertex, TEdge>(object sender, FormatEdgeEventArgs<TVertex, TEdge> e)
        where TEdge : IEdge<TVertex>;

    public class GraphvizAlgorithm<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly QuikGraph.IEdgeListGraph<TVertex, TEdge> m_graph;

        public GraphvizAlgorithm(QuikGraph.IEdgeListGraph<TVertex, TEdge> graph)
        {
            m_graph = graph;
        }

        public event FormatVertexEventHandler<TVertex> FormatVertex;

        public event FormatEdgeAction<TVertex, TEdge> FormatEdge;

        public string Generate(IDotEngine dot, string outputFileName)
        {
            var ids = new Dictionary<TVertex, int>();
            var text = new StringBuilder();
            text.AppendLine("digraph G {");
            foreach (TVertex vertex in m_graph.Vertices)
            {
                ids[vertex] = ids.Count;
                var format = new GraphvizVertex();
                FormatVertex?.Invoke(this, new FormatVertexEventArgs<TVertex>(vertex, format));
                text.AppendFormat(CultureInfo.InvariantCulture, "{0} [{1}];", ids[vertex], Attributes(format.Label, format.Shape)).AppendLine();
            }
            foreach (TEdge edge in m_graph.Edges)
            {
                var format = new GraphvizEdge();
                FormatEdge?.Invoke(this, new FormatEdgeEventArgs<TVertex, TEdge>(edge, format));
                text.AppendFormat(CultureInfo.InvariantCulture, "{0} -> {1} [{2}];", ids[edge.Source], ids[edge.Target], Attributes(format.Label.Value, GraphvizVertexShape.Unspecified)).AppendLine();
            }
            text.AppendLine("}");
            return dot.Run(GraphvizImageType.Dot, text.ToString(), outputFileName);
        }

        /// <summary>
        /// Only the label and the shape reach the DOT text here: a vertex's FixedSize and Font and
        /// an edge's Font are set by handlers but never written, while QuickGraph's own writer
        /// emits them as fixedsize and font attributes.
        /// </summary>
        private static string Attributes(string label, GraphvizVertexShape shape)
        {
            var list = new List<string>();
            if (label != null)
                list.Add("label=\"" + label.Replace("\"", "\\\"") + "\"");
            if (shape != GraphvizVertexShape.Unspecified)
                list.Add("shape=" + shape.ToString().ToLowerInvariant());
            return string.Join(", ", list);
        }
    }
}
