namespace Search.Framework
{
    /// <summary>
    /// Returns the same value for every state, so an iterator using it gets no ordering between
    /// successors.
    /// </summary>
    public class DefaultHeuristic<TState> : IHeuristic<TState>
        where TState : IState
    {
        public DefaultHeuristic() { }

        /// <summary>
        /// Returns a positive number representing the default heuristic value
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public double Compute(TState state)
        {
            return 1.0;
        }
    }
}
