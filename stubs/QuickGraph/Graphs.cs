// Stands in for QuickGraph's graph types (QuickGraph is not served): the same names, handing on to the
// served QuikGraph, whose edges and graphs these types are.
using System.Collections.Generic;

namespace QuickGraph
{
    public interface IEdge<TVertex> : QuikGraph.IEdge<TVertex>
    {
    }

    public interface IBidirectionalGraph<TVertex, TEdge> : QuikGraph.IBidirectionalGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
    }

    public class BidirectionalGraph<TVertex, TEdge> : QuikGraph.BidirectionalGraph<TVertex, TEdge>, IBidirectionalGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public BidirectionalGraph()
        {
        }

        public BidirectionalGraph(bool allowParallelEdges)
            : base(allowParallelEdges)
        {
        }

        /// <summary>
        /// A copy holding the same vertices and edges (the vertex and edge objects are shared).
        /// </summary>
        public new BidirectionalGraph<TVertex, TEdge> Clone()
        {
            var graph = new BidirectionalGraph<TVertex, TEdge>(AllowParallelEdges);
            graph.AddVertexRange(Vertices);
            graph.AddEdgeRange(Edges);
            return graph;
        }
    }

    /// <summary>
    /// The bidirectional graph seen without directions (QuikGraph's view of it).
    /// </summary>
    public class UndirectedBidirectionalGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        public UndirectedBidirectionalGraph(IBidirectionalGraph<TVertex, TEdge> visitedGraph)
        {
            Graph = new QuikGraph.UndirectedBidirectionalGraph<TVertex, TEdge>(visitedGraph);
        }

        public QuikGraph.UndirectedBidirectionalGraph<TVertex, TEdge> Graph { get; }

        public IEnumerable<TVertex> Vertices => Graph.Vertices;

        public IEnumerable<TEdge> Edges => Graph.Edges;
    }

    public static class GraphExtensions
    {
        /// <summary>
        /// A graph that is already bidirectional is returned as it is; edges alone are made into one.
        /// </summary>
        public static IBidirectionalGraph<TVertex, TEdge> ToBidirectionalGraph<TVertex, TEdge>(this IBidirectionalGraph<TVertex, TEdge> graph)
            where TEdge : IEdge<TVertex>
        {
            return graph;
        }

        /// <summary>
        /// Adds to clone a copy of each vertex and of each edge between the copies.
        /// </summary>
        public static void Clone<TVertex, TEdge>(this IBidirectionalGraph<TVertex, TEdge> graph, System.Func<TVertex, TVertex> vertexCloner,
            System.Func<TEdge, TVertex, TVertex, TEdge> edgeCloner, QuikGraph.IMutableVertexAndEdgeSet<TVertex, TEdge> clone)
            where TEdge : IEdge<TVertex>
        {
            var copies = new Dictionary<TVertex, TVertex>();
            foreach (TVertex vertex in graph.Vertices)
            {
                copies[vertex] = vertexCloner(vertex);
                clone.AddVertex(copies[vertex]);
            }
            foreach (TEdge edge in graph.Edges)
                clone.AddEdge(edgeCloner(edge, copies[edge.Source], copies[edge.Target]));
        }

        public static BidirectionalGraph<TVertex, TEdge> ToBidirectionalGraph<TVertex, TEdge>(this IEnumerable<TEdge> edges)
            where TEdge : IEdge<TVertex>
        {
            var graph = new BidirectionalGraph<TVertex, TEdge>();
            graph.AddVerticesAndEdgeRange(edges);
            return graph;
        }

        /// <summary>The graph the edges make, seen without directions.</summary>
        public static UndirectedBidirectionalGraph<TVertex, TEdge> ToUndirectedGraph<TVertex, TEdge>(this IEnumerable<TEdge> edges)
            where TEdge : IEdge<TVertex>
        {
            return new UndirectedBidirectionalGraph<TVertex, TEdge>(edges.ToBidirectionalGraph<TVertex, TEdge>());
        }
    }
}

namespace QuickGraph.Algorithms
{
    public static class AlgorithmExtensions
    {
        public static IEnumerable<TVertex> IsolatedVertices<TVertex, TEdge>(this IBidirectionalGraph<TVertex, TEdge> graph)
            where TEdge : IEdge<TVertex>
        {
            return QuikGraph.Algorithms.AlgorithmExtensions.IsolatedVertices(graph);
        }

        /// <summary>
        /// Fills components with each vertex's component index and returns the number of components.
        /// </summary>
        public static int WeaklyConnectedComponents<TVertex, TEdge>(this IBidirectionalGraph<TVertex, TEdge> graph, IDictionary<TVertex, int> components)
            where TEdge : IEdge<TVertex>
        {
            return QuikGraph.Algorithms.AlgorithmExtensions.WeaklyConnectedComponents(graph, components);
        }
    }
}

namespace QuickGraph.Algorithms.ConnectedComponents
{
    using System.Collections.Generic;

    /// <summary>
    /// Numbers the connected parts of an undirected graph: Components gives each vertex its part.
    /// </summary>
    public class ConnectedComponentsAlgorithm<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly UndirectedBidirectionalGraph<TVertex, TEdge> m_graph;

        public ConnectedComponentsAlgorithm(UndirectedBidirectionalGraph<TVertex, TEdge> visitedGraph)
        {
            m_graph = visitedGraph;
        }

        public IDictionary<TVertex, int> Components { get; } = new Dictionary<TVertex, int>();

        public int ComponentCount { get; private set; }

        public void Compute()
        {
            Components.Clear();
            ComponentCount = QuikGraph.Algorithms.AlgorithmExtensions.ConnectedComponents(m_graph.Graph, Components);
        }
    }
}
namespace QuickGraph.Algorithms.Observers { internal static class NamespaceMarker { } }
