using System;
using System.Collections.Generic;
using System.Collections;

namespace Search.Framework
{
    /// <summary>
    /// Represents the result of a goal test
    /// </summary>
    public enum GoalTestResult
    {
        /// <summary>
        /// Each search returns at once on YesOptimal, keeps a Yes in its best result, and never
        /// expands NoAbandon.
        /// </summary>
        No,
        Yes,
        NoAbandon,
        YesOptimal,
        // The iso solvers' names for the same results.
        Continue = No,
        NOT_GOAL = No,
        FOUND_GOAL = Yes,
        GoalAcheived = YesOptimal,
        TerminateSuccssors = NoAbandon,
        SIBLINGS_ARE_BETTER = NoAbandon
    }

    /// <summary>
    /// Represents a goal test which is used to determine when a search is complete
    /// </summary>
    public interface IGoalTest<TState>
        where TState : IState
    {
        /// <summary>
        /// Determines if a given state is the goal (i.e. completes the search)
        /// </summary>
        /// <param name="state">State to be tested</param>
        /// <returns>Goal test result
        /// Yes: Current state is the goal and search should be aborted
        /// No: Current state is not the goal and search should continue
        /// NoAbandon: Current state is not the goal and this state can be abandoned
        /// YesOptimal: Current state is the goal and it is optimal
        /// </returns>
        GoalTestResult IsGoalState(TState state);
    }

    /// <summary>
    /// Represents a step cost for a search algorithm
    /// </summary>
    public interface IStepCost<TState>
        where TState : IState
    {
        /// <summary>
        /// A method to calculate the step cost g(x') from one state to the next
        /// during a search
        /// </summary>
        /// <param name="from">The original state</param>
        /// <param name="to">The new state</param>
        /// <param name="action">The action from going from original to new state</param>
        /// <returns>The step cost g(x') for getting from state "from" to state "to"</returns>
        double Compute(TState from, TState to, IAction<TState> action);
    }

    /// <summary>
    /// Represents a heuristic method that returns a value representing the desirablity of
    /// a given state: h(x)
    /// </summary>
    public interface IHeuristic<TState>
        where TState : IState
    {
        /// <summary>
        /// Calculates the heurisitic h(x) of a given state: state
        /// </summary>
        /// <param name="state">The state that needs to be evaulated</param>
        /// <returns>The heurstic value of state</returns>
        double Compute(TState state);
    }

    /// <summary>
    /// Represents an action that transitions one state to another
    /// 
    /// Note: that for physical problems, an intial state could be saved and an action
    /// could be devised to navigate between them.  In most other cases such as when
    /// TState is a linear structure of our choice, we can just define and apply actions
    /// that modify the current state and return the resulting state
    /// </summary>
    public interface IAction<TState>
        where TState : IState
    {
        /// <summary>
        /// Method that executes the action and returns the new state.
        /// 
        /// Note: Actions only describe the transition tates
        /// no actual manipulation of the input state. "from" must be a
        /// clone of the current state we wish to expand.
        /// </summary>
        TState Execute(TState from);
    }

    /// <summary>
    /// Represents an undoable action that transitions one state to another, and then
    /// can reverse that transition to get back to the starting state
    /// 
    /// Note: that for physical problems, an intial state could be saved and an action
    /// could be devised to navigate between them.  In most other cases such as when
    /// TState is a linear structure of our choice, we can just define and apply actions
    /// that modify the current state and return the resulting state
    /// </summary>
    public interface IUndoableAction<TState> : IAction<TState>
        where TState : IState
    {
        /// <summary>
        /// Undoes the effects of Execute and returns the resulting state.
        /// </summary>
        TState Undo();
    }

    /// <summary>
    /// Represents a iterator class that can be used by a search algorithm to expand a given state
    /// </summary>
    public interface ISuccessorsIterator<TState> : IEnumerator<Successor<TState>>
        where TState : IState
    {
        /// <summary>
        /// Method to initialize the iterator with a given state
        /// </summary>
        /// <param name="state">The state to expand</param>
        /// <returns>The iterator itself, so that we can use haeuristic.Initialize(state).MoveNext to
        /// start moving the iterator</returns>
        ISuccessorsIterator<TState> Initialize(TState state, IHeuristic<TState> hueristic);

        /// <summary>
        /// Gets and sets the heuristic for the state currently being expanded
        /// </summary>
        IHeuristic<TState> Heuristic { get; set; }
    }

    /// <summary>
    /// Represents a factory class to create new iterators
    /// </summary>
    public interface ISuccessorsIteratorFactory<TState>
        where TState : IState
    {
        ISuccessorsIterator<TState> Create(TState state);
    }

    /// <summary>
    /// Represents a search algorithm
    ///
    /// Note: Actual implementation of each class may or may not return immediately
    /// after goal is found
    /// </summary>
    public interface ISearch<TState>
        where TState : IState
    {
        /// <summary>
        /// Method that executes the initial state given in the problem
        /// and stops execution when optimial solution is found
        /// </summary>
        /// <param name="problem">
        /// A problem defines the initial state, the iterator factory needed to
        /// explore the search space, and the goal test which must be satisfied in
        /// order to return a solution
        /// </param>
        /// <returns>
        /// Returns a description of the solution to the given problem.  Actual
        /// impelmentation of the search algorithm determines return value
        /// </returns>
        List<IAction<TState>> Execute(Problem<TState> problem);

        /// <summary>
        /// Method that executes the search given the initial state and
        /// tests for non-optimal solutions to stop searching and return
        /// non-optimal result.
        /// </summary>
        List<IAction<TState>> Execute(Problem<TState> problem, ISearchStopper stopper);

        /// <summary>
        /// Reset at the start of each Execute; Visited counts every successor that was goal-tested.
        /// </summary>
        Metrics Instrumentation { get; }

        event EventHandler<SearchEventArgs<TState>> OnExpand;
    }

    /// <summary>
    /// Polled after each visited state; returning true makes the search return its best result so
    /// far, which may be null.
    /// </summary>
    public interface ISearchStopper
    {
        /// <summary>
        /// Returns true if search must stop at the current best solution
        /// </summary>
        bool IsDone();
    }
}
