/*
 * Runs the framework's breadth-first, best-first, hill-climbing and simulated-annealing searches
 * on a small number problem defined here. Problem<TIterator> puts a state starting at 0, a
 * SuccessorsIteratorFactory built from Distance and the chosen iterator, a goal test and an
 * optional step cost into a Problem. Each iterator clones the state and applies the steps +1, +2
 * and -1, and its subclasses reorder that list or keep one entry of it. Deltas reads a returned
 * path back as step sizes for comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Search.Framework;
using Xunit;

namespace SearchFramework.Tests
{
    // The problem: reach 5 from 0 by steps of +1, +2 and -1.
    public class Number : IState
    {
        public int Value;
        /// <summary>
        /// Steps clones the state before each step, because Execute changes the state it is given.
        /// </summary>
        public object Clone() => new Number { Value = Value };
    }

    public class Step : UndoableAction<Number>
    {
        public int Delta;
        /// <summary>
        /// Applies Delta to the given state in place and returns that same object.
        /// </summary>
        protected override Number ExecuteOverride(Number from) { from.Value += Delta; return from; }
        protected override Number UndoOverride() { To.Value -= Delta; return To; }
    }

    public class Distance : IHeuristic<Number>
    {
        /// <summary>
        /// Both 3 and 7 score 2.
        /// </summary>
        public double Compute(Number state) => Math.Abs(5 - state.Value);
    }

    public class Improvement : IStepCost<Number>
    {
        /// <summary>
        /// Negative when a step moves closer: 0 to 2 gives 3 - 5 = -2, and 2 to 1 gives 4 - 3 = +1.
        /// </summary>
        public double Compute(Number from, Number to, IAction<Number> action) =>
            new Distance().Compute(to) - new Distance().Compute(from);
    }

    public class ReachFive : IGoalTest<Number>
    {
        /// <summary>
        /// Below 5 is a goal that is not optimal; above 5, for example 6, is abandoned.
        /// </summary>
        public GoalTestResult IsGoalState(Number state) =>
            state.Value == 5 ? GoalTestResult.YesOptimal : state.Value < 5 ? GoalTestResult.Yes : GoalTestResult.NoAbandon;
    }

    public class Abandon : IGoalTest<Number>
    {
        /// <summary>
        /// Abandons every state, the start included.
        /// </summary>
        public GoalTestResult IsGoalState(Number state) => GoalTestResult.NoAbandon;
    }

    // Successors in the order +1, +2, -1.
    public class Steps : ISuccessorsIterator<Number>
    {
        List<Successor<Number>> m_successors;
        /// <summary>
        /// -1 means before the first element, so the first MoveNext lands on index 0.
        /// </summary>
        int m_index = -1;

        protected virtual IEnumerable<Successor<Number>> Arrange(IEnumerable<Successor<Number>> successors) => successors;

        public ISuccessorsIterator<Number> Initialize(Number state, IHeuristic<Number> heuristic)
        {
            // Heuristic is set before Arrange runs, because ClosestSteps.Arrange reads it; ToList
            // forces the lazy ordering inside this call.
            Heuristic = heuristic;
            m_successors = Arrange(new[] { 1, 2, -1 }.Select(delta =>
            {
                var step = new Step { Delta = delta };
                // Each successor works on its own clone, so from 3 the successors are 4, 5 and 2
                // and the parent stays 3.
                return new Successor<Number>(step, step.Execute((Number)state.Clone()));
            })).ToList();
            return this;
        }

        public IHeuristic<Number> Heuristic { get; set; }
        public Successor<Number> Current => m_successors[m_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_successors.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { }
    }

    // The closest to 5 first.
    public class ClosestSteps : Steps
    {
        /// <summary>
        /// From 0 this gives +2 (distance 3), +1 (distance 4), then -1 (distance 6); OrderBy keeps
        /// ties in their original order.
        /// </summary>
        protected override IEnumerable<Successor<Number>> Arrange(IEnumerable<Successor<Number>> successors) =>
            successors.OrderBy(successor => Heuristic.Compute(successor.State));
    }

    // One step picked at random.
    public class RandomStep : Steps
    {
        /// <summary>
        /// Static and shared by all instances; the annealing tests reseed it with 7 so the picks
        /// repeat.
        /// </summary>
        public static Random Random = new Random(7);
        protected override IEnumerable<Successor<Number>> Arrange(IEnumerable<Successor<Number>> successors) =>
            successors.Skip(Random.Next(3)).Take(1);
    }

    public class StopAtOnce : ISearchStopper
    {
        public bool IsDone() => true;
    }

    public class SearchTests
    {
        static Problem<Number> Problem<TIterator>(IGoalTest<Number> goal, IStepCost<Number> cost = null)
            where TIterator : ISuccessorsIterator<Number>, new()
        {
            var factory = new SuccessorsIteratorFactory<Number, Distance, TIterator>();
            // Without a cost, the constructor that takes no step cost is used.
            return cost == null
                ? new Problem<Number>(new Number(), factory, goal)
                : new Problem<Number>(new Number(), factory, cost, goal);
        }

        static int[] Deltas(List<IAction<Number>> path) => path.Select(action => ((Step)action).Delta).ToArray();

        [Fact]
        public void BreadthFirstFindsTheShallowestGoal()
        {
            var search = new BreadthFirstSearch<Number>();
            // The largest step is 2, so reaching 5 needs at least three steps.
            Assert.Equal(new[] { 1, 2, 2 }, Deltas(search.Execute(Problem<Steps>(new ReachFive()))));
        }

        [Fact]
        public void BestFirstDescendsTheFirstSuccessorFirst()
        {
            var search = new BestFirstSearch<Number>();
            // Taking +1 first at every level walks 0, 1, 2, 3, 4, 5.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Deltas(search.Execute(Problem<Steps>(new ReachFive()))));
        }

        [Fact]
        public void HillClimbingFollowsTheBestSuccessorWhileItImproves()
        {
            var search = new HillClimbingSearch<Number>();
            // From 0 the best is +2 (costing -2), from 2 it is +2 again (-2), and from 4 it is +1
            // to 5 (-1), because +2 would reach 6, which is at distance 1.
            Assert.Equal(new[] { 2, 2, 1 }, Deltas(search.Execute(Problem<ClosestSteps>(new ReachFive(), new Improvement()))));
        }

        [Fact]
        public void HillClimbingStopsAtAStepThatCosts()
        {
            // Uniform cost: the first Yes successor costs 1, so the climb ends there and keeps it.
            var search = new HillClimbingSearch<Number>();
            Assert.Equal(new[] { 2 }, Deltas(search.Execute(Problem<ClosestSteps>(new ReachFive()))));
            Assert.Equal(1u, search.Instrumentation.Visited);
        }

        [Fact]
        public void SimulatedAnnealingKeepsOnlyAcceptedStepsUntilTheGoal()
        {
            // Reseeds the shared picker; the search's own Random(11) drives acceptance.
            RandomStep.Random = new Random(7);
            var search = new SimulatedAnnealingSearch<Number>(new Scheduler(1, 0.9), new Random(11));
            int rejected = 0;
            search.OnReject += (sender, e) => rejected++;
            var path = search.Execute(Problem<RandomStep>(new ReachFive(), new Improvement()));
            // The initial state's node has no action and gives no step, so every entry replays.
            Assert.Equal(5, Deltas(path).Sum());
            Assert.True(rejected > 0);
        }

        [Fact]
        public void SimulatedAnnealingRunAgainSearchesFromAWarmScheduler()
        {
            RandomStep.Random = new Random(7);
            var search = new SimulatedAnnealingSearch<Number>(new Scheduler(1, 0.9), new Random(11));
            // No goal: the first run walks until the scheduler is cold.
            search.Execute(Problem<RandomStep>(new Abandon(), new Improvement()));
            var path = search.Execute(Problem<RandomStep>(new ReachFive(), new Improvement()));
            Assert.Equal(5, Deltas(path).Sum());
        }

        [Fact]
        public void AbandonedStatesAreTestedButNeverExpanded()
        {
            var breadth = new BreadthFirstSearch<Number>();
            var best = new BestFirstSearch<Number>();
            // Neither search finds a path, and each reports three visited states, the count of one
            // state's successors.
            Assert.Null(breadth.Execute(Problem<Steps>(new Abandon())));
            Assert.Null(best.Execute(Problem<Steps>(new Abandon())));
            Assert.Equal(3u, breadth.Instrumentation.Visited);
            Assert.Equal(3u, best.Instrumentation.Visited);
        }

        [Fact]
        public void BestFirstRunAgainAfterAStopSearchesOnlyTheNewProblem()
        {
            var search = new BestFirstSearch<Number>();
            search.Execute(Problem<Steps>(new ReachFive()), new StopAtOnce());
            Assert.Null(search.Execute(Problem<Steps>(new Abandon())));
            // Three visits match a fresh Abandon run, so nothing from the stopped run carries
            // over.
            Assert.Equal(3u, search.Instrumentation.Visited);
        }

        [Fact]
        public void AStopperEndsTheSearchWithTheBestGoalSoFar()
        {
            // Every state below 5 is a Yes goal; the first one visited is kept.
            var search = new BreadthFirstSearch<Number>();
            // The path [1] ends at state 1.
            Assert.Equal(new[] { 1 }, Deltas(search.Execute(Problem<Steps>(new ReachFive()), new StopAtOnce())));
        }
    }
}
