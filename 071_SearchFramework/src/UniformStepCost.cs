/*
 * Charges 1.0 for every step regardless of states or action, so a node's PathCost equals its
 * Depth; the three-argument Problem constructor uses this cost.
 */
namespace Search.Framework
{
    public class UniformStepCost<TState> : IStepCost<TState>
        where TState : IState
    {
        public UniformStepCost() { }

        public double Compute(TState from, TState to, IAction<TState> action)
        {
            return 1.0;
        }
    }
}
