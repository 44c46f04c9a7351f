/*
 * Runs simulated annealing: a random walk that moves to the first successor of the current state
 * and keeps or undoes that move each round. The Scheduler sets the number of rounds; each round
 * lowers its temperature, and the loop ends once it falls to 0.0001 or below. An optimal goal
 * returns at once, and a plain goal at zero or negative step cost is always kept. Any other move
 * is kept with probability exp(-cost/temperature) and otherwise undone through its action's Undo,
 * stepping back to the parent node. The accepted chain of actions is returned.
 */
using System;
using System.Collections.Generic;

namespace Search.Framework
{
    public class SimulatedAnnealingSearch<TState> : Search<TState>
        where TState : IState
    {

        public event EventHandler<SearchEventArgs<TState>> OnAccept;
        public event EventHandler<SearchEventArgs<TState>> OnReject;

        /// <summary>
        /// The scheduler is shared across runs and reset at the start of each one; the Random
        /// supplies the acceptance draws.
        /// </summary>
        private Scheduler m_scheduler;
        private Random m_rnd;

        public SimulatedAnnealingSearch()
            : this(new Scheduler())
        {
        }

        /// <summary>
        /// Supplying a Random with a fixed seed through the third constructor makes the acceptance
        /// draws repeatable.
        /// </summary>
        public SimulatedAnnealingSearch(Scheduler scheduler)
            : this(scheduler, new Random((int)DateTime.Now.Ticks))
        {
        }

        public SimulatedAnnealingSearch(Scheduler scheduler, Random rnd)
        {
            m_scheduler = scheduler;
            m_rnd = rnd;
        }

        public Scheduler Scheduler
        {
            get
            {
                return m_scheduler;
            }
        }

        protected override List<IAction<TState>> ExecuteOverride(Problem<TState> problem, ISearchStopper stopper)
        {
            ISuccessorsIteratorFactory<TState> iter_fact = problem.SuccessorsFactory;
            IStepCost<TState> step_cost = problem.StepCost;

            Node<TState> current = new Node<TState>(null, problem.InitialState, null, 0.0);

            // Each run starts warm; each round lowers the temperature before the test, so the
            // loop ends once the scheduler is cold.
            m_scheduler.Reset();
            // With the default Scheduler(10, 0.99), CoolStep returns true while 10 × 0.99^n >
            // 0.0001, that is for n = 0 to 1145, giving at most 1146 rounds.
            while (m_scheduler.CoolStep() == true)
            {
                // Notify those listening that we are expanding the state
                Fire_OnExpand(current.State);
                // A new iterator is created from the current state every round and only its first
                // successor is used.
                ISuccessorsIterator<TState> iter = iter_fact.Create(current.State);
                if (iter == null || iter.MoveNext() == false)
                {
                    // No next successor to pick so just exit out
                    break;
                }

                Successor<TState> nsuccessor = iter.Current;
                if (nsuccessor == null)
                {
                    // Can't finish search without an optimal solution
                    break;
                }

                // The step cost runs from the current state, and the new node is linked to it
                // before the goal test.
                double stepcost = step_cost.Compute(current.State, nsuccessor.State, nsuccessor.Action);
                current = new Node<TState>(current, nsuccessor.State, nsuccessor.Action, stepcost);
                m_metrics.Visited++;

                bool accept = false;
                switch (problem.IsGoalState(current.State))
                {
                    case GoalTestResult.YesOptimal:
                        return GetPath(current);

                    case GoalTestResult.Yes:
                        // A Yes goal reached at a positive cost still has to pass the random test
                        // below.
                        if (stepcost <= 0.0)
                        {
                            accept = true;
                        }
                        break;

                    case GoalTestResult.No:
                        break;
                }
                if (accept == false)
                {
                    if (stopper.IsDone() == false)
                    {
                        // Calculate metropolis criterion
                        double rnd = m_rnd.NextDouble();
                        // The temperature has already been lowered, so in round one T = 9.9 and a
                        // step cost of 1 gives exp(-1/9.9) ≈ 0.90; a zero cost gives 1, which
                        // passes unless the draw is exactly 1.
                        if (Math.Exp(-stepcost / m_scheduler.Temperature) > rnd)
                        {
                            accept = true;
                        }
                    }
                }

                if (accept == true)
                {
                    Fire_OnAccept(current.State);
                }
                else
                {
                    Fire_OnReject(current.State);

                    // Rollback state
                    IUndoableAction<TState> undoable = (IUndoableAction<TState>)current.Action;
                    // Every rejected successor's action must implement IUndoableAction, or this
                    // cast throws InvalidCastException.
                    current.State = undoable.Undo();
                    current = current.Parent;
                }

                // This check comes after the accept or undo, so the returned path never includes a
                // rejected step.
                if (stopper.IsDone() == true)
                {
                    break;
                }

            } // while

            // If the first step failed or nothing was accepted, current is the initial node, which
            // has no action, and the path is empty.
            return GetPath(current);
        }

        /// <summary>
        /// These raise OnAccept and OnReject with the state of the node just judged.
        /// </summary>
        protected virtual void Fire_OnAccept(TState state)
        {
            if (OnAccept != null)
            {
                OnAccept(this, new SearchEventArgs<TState>(state));
            }
        }

        protected virtual void Fire_OnReject(TState state)
        {
            if (OnReject != null)
            {
                OnReject(this, new SearchEventArgs<TState>(state));
            }
        }
    }
}
