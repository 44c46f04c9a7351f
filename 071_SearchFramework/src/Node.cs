/*
 * A search tree node that links to its parent and records the state, the action that produced it
 * and the cost of that one step. Totals such as path cost and depth are not stored; they are
 * worked out by walking the parent links each time they are read.
 */
using System;

namespace Search.Framework
{
    /// <summary>
    /// Represents a node containing a state in the search tree
    /// </summary>
    internal class Node<TState>
        where TState : IState
    {
        private Node<TState> m_parent;
        private TState m_state;
        private IAction<TState> m_action;
        private double m_stepCost;

        public Node()
        {
            m_parent = null;
            m_state = default(TState);
            m_action = null;
            m_stepCost = 0.0;
        }

        /// <summary>
        /// The searches pass a null parent for nodes whose parent would be the initial state, so
        /// those nodes are tree roots.
        /// </summary>
        public Node(Node<TState> parent, TState state, IAction<TState> action, double stepCost)
        {
            m_parent = parent;
            m_state = state;
            m_action = action;
            m_stepCost = stepCost;
        }

        public Node<TState> Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public TState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public IAction<TState> Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public double StepCost
        {
            get { return m_stepCost; }
            set { m_stepCost = value; }
        }

        /// <summary>
        /// Sums step costs up the parent chain on every read, so the cost grows with depth; with
        /// unit costs, a node two links below a root has a path cost of 3.
        /// </summary>
        public double PathCost
        {
            get
            {
                double pathCost = 0.0;

                Node<TState> current = this;
                while (current != null)
                {
                    pathCost += current.StepCost;
                    current = current.Parent;
                }

                return pathCost;
            }
        }

        /// <summary>
        /// Counts this node as well, so a node with no parent has depth 1 and its child has depth
        /// 2.
        /// </summary>
        public int Depth
        {
            get
            {
                int depth = 0;

                Node<TState> current = this;
                while (current != null)
                {
                    ++depth;
                    current = current.Parent;
                }

                return depth;
            }
        }
    }
}
