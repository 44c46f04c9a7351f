/*
 * Pairs a successor iterator with the node whose state it expands, so the breadth-first search
 * knows which parent to give each successor it pulls from that iterator.
 */
namespace Search.Framework
{
    /// <summary>
    /// Represents queue item for breadth first search
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    internal class QueueItem<TState>
        where TState : IState
    {
        /// <summary>
        /// This is null for the initial state's item, because the initial state has no node.
        /// </summary>
        private Node<TState> m_node;
        private ISuccessorsIterator<TState> m_iter;

        public QueueItem()
        {
            m_node = null;
            m_iter = null;
        }

        public QueueItem(Node<TState> node, ISuccessorsIterator<TState> iter)
        {
            m_node = node;
            m_iter = iter;
        }

        public Node<TState> Node
        {
            get { return m_node; }
            set { m_node = value; }
        }

        public ISuccessorsIterator<TState> Iterator
        {
            get { return m_iter; }
            set { m_iter = value; }
        }

    }
}
