/*
 * Checks traveling-salesman solvers against an exhaustive search on one seeded 8-node complete
 * graph. SmallGraph builds the graph, and BruteForceOptimum walks every tour through Permute and
 * CycleCost to get the true optimum. Each test runs a solver and compares its tour and cost with
 * that optimum. The solvers report through static fields of State (BestSolution, BestValue,
 * TheGraph, N), which every test shares; the second and third tests set those fields themselves
 * before searching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Tsp;
using Tsp.BB;
using Tsp.GA;

namespace Tests.Tsp
{
    [TestClass]
    public class TspSolverTests
    {
        // A complete graph of 8 nodes with fixed weights, built as the callers of Tsp.Graph build it.
        private static Graph SmallGraph()
        {
            const int n = 8;
            // The fixed seed 7 gives the same weights on every call, so each test, and each pass
            // of the branching-method loop, sees the same graph and the same brute-force optimum.
            Random r = new Random(7);
            Graph g = new Graph();
            // Nodes 0 through n are added, 0 included, while nbNodes is set to n and the links
            // below use only nodes 1..n.
            for (int i = 0; i <= n; i++) g.AddNode(i, n);
            g.nbNodes = n;
            // Each unordered pair i<j gets one link; r.Next(1000) yields 0..999, so weights run
            // from 1 to 1000.
            for (int i = 1; i <= n; i++)
                for (int j = i + 1; j <= n; j++)
                    g.AddLink(i, j, 1 + r.Next(1000));
            g.ResetAdyM();
            return g;
        }

        private static int CycleCost(Graph g, IList<int> path)
        {
            int cost = 0;
            // The modulo closes the cycle: for path [1,2,3] the last term is weight(3,1). An empty
            // path costs 0.
            for (int i = 0; i < path.Count; i++) cost += g.GetWeight(path[i], path[(i + 1) % path.Count]);
            return cost;
        }

        // Tries every tour that starts at node 1.
        private static int BruteForceOptimum(Graph g)
        {
            int best = int.MaxValue;
            // Fixing node 1 first counts each rotation of a cycle once: 7! = 5040 orders for 8
            // nodes. A tour and its reverse are both tried, which does not change the minimum.
            Permute(g, new List<int> { 1 }, Enumerable.Range(2, g.nbNodes - 1).ToList(), ref best);
            return best;
        }

        private static void Permute(Graph g, List<int> path, List<int> rest, ref int best)
        {
            // All nodes are placed, so the path is a full tour and is scored as a closed cycle.
            if (rest.Count == 0) { best = Math.Min(best, CycleCost(g, path)); return; }
            // The loop iterates over a copy because the body removes from and re-adds to rest.
            // Re-adding appends at the end, so rest keeps the same members but in a new order.
            foreach (int next in rest.ToList())
            {
                path.Add(next); rest.Remove(next);
                Permute(g, path, rest, ref best);
                rest.Add(next); path.RemoveAt(path.Count - 1);
            }
        }

        [TestMethod]
        public void BranchAndBoundFindsTheOptimalTourWithEitherBranchingMethod()
        {
            foreach (var method in new[] { BranchAndBound.BranchingMethod.State1, BranchAndBound.BranchingMethod.State2 })
            {
                // A fresh graph per method keeps one run's state on the graph from reaching the
                // next.
                Graph g = SmallGraph();
                int optimum = BruteForceOptimum(g);
                BranchAndBound bb = new BranchAndBound(false) { branchingMethod = method };
                bb.Run(g);

                Assert.IsNotNull(State.BestSolution, method.ToString());
                // AreEquivalent ignores order, so this only checks that each node 1..8 appears
                // exactly once.
                CollectionAssert.AreEquivalent(Enumerable.Range(1, 8).ToArray(), State.BestSolution.path, method.ToString());
                Assert.AreEqual(optimum, State.BestValue, method.ToString());
                // The reported value must also equal the real cost of the reported path.
                Assert.AreEqual(optimum, CycleCost(g, State.BestSolution.path), method.ToString());
            }
        }

        [TestMethod]
        public void ReducedMatrixStatesFindTheOptimalTour()
        {
            Graph g = SmallGraph();
            // Run is not used here, so the shared static state is set by hand. BestValue starts at
            // int.MaxValue so the first complete tour becomes the best.
            State.TheGraph = g;
            State.N = g.nbNodes;
            State.BestSolution = null;
            State.BestValue = int.MaxValue;
            // Depth first over State3's children until every branch is searched or pruned.
            List<State> open = new List<State> { new State3(g) };
            while (open.Count > 0)
            {
                // Taking the last entry makes open a stack, so the search goes depth first.
                State s = open[open.Count - 1];
                open.RemoveAt(open.Count - 1);
                List<State> children = s.Branch();
                // Branch returning null adds nothing, and that branch ends.
                if (children != null) open.AddRange(children);
            }

            Assert.IsNotNull(State.BestSolution);
            Assert.AreEqual(BruteForceOptimum(g), State.BestValue);
            Assert.AreEqual(State.BestValue, CycleCost(g, State.BestSolution.path));
        }

        [TestMethod]
        public void GeneticAlgorithmEndsWithAValidClosedTour()
        {
            Graph g = SmallGraph();
            State.TheGraph = g;
            State.N = g.nbNodes;
            // City indices are 0-based, while graph nodes start at 1; the +1s below convert
            // between them.
            Cities cities = g.AsTspGaCities();
            TspGARunner runner = new TspGARunner { populationSize = 200, maxGenerations = 5000, seed = 3, verbose = false };
            runner.BeginTsp(cities);

            Assert.IsTrue(runner.lastResult.Complete);
            Tour tour = runner.lastResult.BestTour;
            // Following Connection2 from city 0 visits every city once and comes back; Connection1
            // points back the same way.
            var seen = new HashSet<int>();
            int city = 0;
            double length = 0;
            // The loop takes exactly Count steps with a no-repeat check and must land back on city
            // 0, which proves a single cycle through every city.
            for (int i = 0; i < cities.Count; i++)
            {
                Assert.IsTrue(seen.Add(city), "city visited twice");
                int next = tour[city].Connection2;
                Assert.AreEqual(city, tour[next].Connection1);
                length += g.GetWeight(city + 1, next + 1);
                city = next;
            }
            Assert.AreEqual(0, city);
            // Exact double equality holds because the length is a sum of integer weights.
            Assert.AreEqual(length, tour.Fitness);

            State s = runner.lastResult.ToState();
            // ToState gives a 1-based path that starts at node 1.
            Assert.AreEqual(1, s.path[0]);
            CollectionAssert.AreEquivalent(Enumerable.Range(1, 8).ToArray(), s.path);
            Assert.AreEqual((int)length, s.value);
            // The genetic algorithm need not reach the optimum; it only can never beat it.
            Assert.IsTrue(s.value >= BruteForceOptimum(g));
        }
    }
}
