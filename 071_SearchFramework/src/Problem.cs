namespace Search.Framework
{
    /// <summary>
    /// Represents a search problem description
    /// </summary>
    public class Problem<TState>
        where TState : IState
    {
        /// <summary>
        /// Fields are set only by the public constructors or the setters; the private constructor
        /// leaves them unset, so a null goal test fails in IsGoalState.
        /// </summary>
        private TState m_state;
        private IGoalTest<TState> m_goalTest;
        private IStepCost<TState> m_stepCost;
        private ISuccessorsIteratorFactory<TState> m_successorsFactory;

        private Problem() { }

        /// <summary>
        /// Constructor that creates a Problem instance with the default
        /// step cost of UniformStepCost
        /// </summary>
        /// <param name="state">The initial search state</param>

        /// <param name="successorFactory">The factory object that produces iterators which
        /// will produce possible next states</param>

        /// <param name="goalTest">The goal test object which indicates when search should terminate
        /// </param>
        public Problem(TState state, ISuccessorsIteratorFactory<TState> successorsFactory, IGoalTest<TState> goalTest)
        {
            m_state = state;
            m_successorsFactory = successorsFactory;
            m_goalTest = goalTest;
            // Every step then costs 1.0, so PathCost equals Depth; note that hill climbing and
            // annealing never accept a Yes goal with a positive cost.
            m_stepCost = new UniformStepCost<TState>();
        }

        /// <param name="state">The initial search state</param>
        /// <param name="successorFactory">The factory object that produces iterators which
        /// will produce possible next states</param>
        /// <param name="stepCost">The step cost incurred by traversing each edge during the search</param>
        /// <param name="goalTest">The goal test object which indicates when search should terminate
        /// </param>
        public Problem(TState state, ISuccessorsIteratorFactory<TState> successorsFactory, IStepCost<TState> stepCost, IGoalTest<TState> goalTest)
        {
            m_state = state;
            m_successorsFactory = successorsFactory;
            m_goalTest = goalTest;
            m_stepCost = stepCost;
        }

        /// <summary>
        /// Property getter and setter for the search inital state
        /// </summary>
        public TState InitialState
        {
            get { return m_state; }
            set { m_state = value; }
        }

        /// <summary>
        /// Get and set the goal test object for this problem
        /// </summary>
        public IGoalTest<TState> GoalTest
        {
            get { return m_goalTest; }
            set { m_goalTest = value; }
        }

        /// <summary>
        /// Method that evaluates a given state against the goal defined by the goal test object
        /// </summary>
        public GoalTestResult IsGoalState(TState state)
        {
            // Throws if the goal test is null.
            return m_goalTest.IsGoalState(state);
        }

        /// <summary>
        /// Get and set the state factory for this problem
        /// </summary>
        public ISuccessorsIteratorFactory<TState> SuccessorsFactory
        {
            get { return m_successorsFactory; }
            set { m_successorsFactory = value; }
        }

        /// <summary>
        /// Get and set the step cost object for this problem
        /// </summary>
        public IStepCost<TState> StepCost
        {
            get { return m_stepCost; }
            set { m_stepCost = value; }
        }
    }
}
