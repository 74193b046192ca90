/*
 * Solves a travelling-salesman instance by best-first branch and bound. Run takes a Graph (or
 * loads one), resets the static search fields held on State, may trim each node to its nearest
 * edges, and seeds BestValue with an upper bound. Solve then repeatedly pops the lowest-valued
 * state from a priority queue and enqueues its children. The seed comes either from a greedy
 * depth-first descent that matches the chosen state type, or from the genetic-algorithm runner.
 * All search data lives in static fields on State, so Run must finish its resets before any State
 * is built, and two searches cannot run side by side in one process.
 */
using System;
using System.Collections.Generic;
using LSCollections;

namespace Tsp.BB
{
    public class BranchAndBound
    {
        /// <summary>
        /// State1 searches with State nodes and State2 with State2 nodes; the same choice also
        /// picks the seeding routine and the names returned by the two ToString helpers.
        /// </summary>
        public enum BranchingMethod { State1 = 0, State2 = 1 };

        private bool verbose;
        public DateTime StartTime;
        public DateTime EndTime;
        public TimeSpan Interval;

        /// <summary>
        /// Statistics that Solve fills in: the loop count, the total number of states ever enqueued
        /// (starting at 1 for the root), and the largest queue size seen.
        /// </summary>
        public int iter = 0;
        public int num_inserted = 1;
        public int max_asl = int.MinValue;
        public int nbKClosestEdgesToTake = 0; // si es exactamente 1 ó 2, o menor, no tiene efecto.

        public BranchingMethod branchingMethod = BranchingMethod.State1;

        public bool usePolynomialInitialization = true;

        public BranchAndBound(bool verbose)
        {
            this.verbose = verbose;
        }

        public void Run(string path) {
            Graph g = new Graph();
            g.Load(path);
            Run(g);
        }

        public void Run(Graph g)
        {
            if (g == null) throw new ArgumentNullException("g");

            // The State constructors read TheGraph and N, so these must be set before the seeding
            // routines or the root state are built.
            State.TheGraph = g;
            State.N = g.nbNodes;
            State.NbPruned = 0;
            State.BestSolution = null;
            State.BestValue = Int32.MaxValue;

            // Edges are trimmed before any bound or matrix is used, so seeding and the search both
            // see the reduced graph; if too few edges are kept, no tour may be found and
            // BestSolution stays null.
            if (nbKClosestEdgesToTake > 2) g.TakeOnlyKClosestEdges(nbKClosestEdgesToTake);

            // Seeding gives BestValue a finite value, so Branch can prune children from the first
            // expansion onward.
            if (usePolynomialInitialization)
            {
                if (branchingMethod == BranchingMethod.State1) InitBestState1();
                else InitBestState2();
            }
            else
            {
                // The GA routine writes its tour straight into BestSolution and BestValue, so its
                // returned state is not needed here.
                FoundOptStateByGa(g);
            }

            State s;            

            // The root path holds only node 1, because the parameterless State constructor starts
            // there.
            if (branchingMethod == BranchingMethod.State1) s = new State();
            else s = new State2();            

            // State implements IComparable on value, and the stop test in Solve depends on the
            // queue returning states in ascending value.
            PriorityQueue A = new PriorityQueue();
            A.Enqueue(s);

            Solve(A);
        }

        public string InitializationTypeToStr() // Esto sólo almacena y pasa por parámetro las palabras
        {
            if (usePolynomialInitialization)
            {
                if (branchingMethod == BranchingMethod.State1) return "Polynomial1";
                else return "Polynomial2";
            }
            else
            {
                return "GA";
            }
        }

        public string BranchingMethodToString() {
            if (branchingMethod == BranchingMethod.State1) return "Method1";
            else return "Method2";
        }

        /// <summary>
        /// Best-first loop: each pass expands the state with the smallest bound. Once that bound
        /// exceeds BestValue, every state still queued is at least as large, so the loop stops and
        /// the leftover count is reported. Complete tours update BestSolution inside Branch and
        /// return no children.
        /// </summary>
        private void Solve(PriorityQueue A)
        {
            iter = 0;
            num_inserted = 1;
            max_asl = int.MinValue;
            StartTime = DateTime.Now;
            if (verbose) Console.WriteLine("iter   |ASL|    ins      pod     estado_seleccionado      mejor_solucion_final");

            while (A.Count > 0)
            {
                iter++;

                int count = A.Count;
                // The queue size is read before the dequeue, so max_asl counts the state about to
                // be expanded.
                if (count > max_asl) max_asl = A.Count;

                State state = (State)A.Dequeue();
                // The test is strict, so a state equal to the best is still expanded: with
                // BestValue 100, a dequeued value of 100 is branched, while 101 ends the search.
                if (state.value > State.BestValue) break;
                // Gives null or an empty list when every move was pruned or the state is a
                // complete tour.
                List<State> children = state.Branch();
                bool childrenExists = (children != null && children.Count > 0);
                if (childrenExists)
                {
                    foreach (State child in children)
                    {
                        A.Enqueue(child);
                    }
                    num_inserted += children.Count;
                }

                if (verbose)
                {
                    Console.Write(iter + " \t");
                    Console.Write(count + " \t");
                    Console.Write(childrenExists? children.Count.ToString() : "0 \t");
                    Console.Write(State.NbPruned + " \t");
                    Console.Write(state.ToString() + " \t");
                    if (State.BestSolution == null) Console.WriteLine("---empty---");
                    else State.BestSolution.Print();
                }
            }
            EndTime = DateTime.Now;
            Interval = EndTime - StartTime;

            Console.WriteLine();

            Console.WriteLine("Iteraciones      = " + iter);
            Console.WriteLine("Max |ASL|        = " + max_asl);
            Console.WriteLine("Total insertados = " + num_inserted);
            Console.WriteLine("Total podados    = " + State.NbPruned);
            Console.WriteLine("Restantes        = " + A.Count);
            if (State.BestSolution == null) Console.WriteLine("Solution not found");
            else
            {
                Console.WriteLine("Solucion         = " + State.BestSolution);
            }
        }

        /// <summary>
        /// Greedy depth-first descent to a first complete tour. L works as a stack, and each
        /// state's children are pushed from largest value to smallest, so the smallest child sits
        /// on top and is expanded next. The loop stops as soon as a Branch call records a
        /// BestSolution, or when the stack empties. BestValue is still Int32.MaxValue here, so
        /// nothing is pruned until a first tour is found.
        /// </summary>
        private void InitBestState1()
        {
            Console.WriteLine("Starting InitBestState()");
            State state = new State();
            List<State> L = new List<State>();
            L.Add(state);
            while (L.Count > 0 && State.BestSolution == null)
            {
                state = L[L.Count - 1];
                L.RemoveAt(L.Count - 1);
                List<State> children = state.Branch();
                if (children != null && children.Count > 0)
                {
                    while (children.Count > 0)
                    {
                        // Each scan picks the largest remaining value, and ties go to the later
                        // index. Pushing in that order leaves the cheapest child on top.
                        int iMinValue = -1;
                        int minValue = int.MinValue;
                        for (int i = 0; i < children.Count; i++)
                        {
                            if (children[i].value >= minValue)
                            {
                                iMinValue = i;
                                minValue = children[i].value;
                            }
                        }
                        L.Add(children[iMinValue]);
                        children.RemoveAt(iMinValue); // así no se repite
                    }
                }
            }
            if (State.BestSolution == null) Console.WriteLine("Initial Solution not found");
            else State.BestSolution.Print();
            Console.WriteLine("End InitBestState()");
        }

        /// <summary>
        /// Same descent as InitBestState1, but children are ordered by pathValue (the cost of the
        /// edges walked so far) rather than by the bound. A tour is recorded when State2.Branch
        /// builds a child at depth N.
        /// </summary>
        private void InitBestState2()
        {
            Console.WriteLine("Starting InitBestState2()");
            State2 state = new State2();
            List<State2> L = new List<State2>();
            L.Add(state);
            while (L.Count > 0 && State.BestSolution == null)
            {
                state = L[L.Count - 1];
                L.RemoveAt(L.Count - 1);
                List<State> children = state.Branch();
                if (children != null && children.Count > 0)
                {
                    while (children.Count > 0)
                    {
                        int iMinValue = -1;
                        int minValue = int.MinValue;
                        State2 child;
                        for (int i = 0; i < children.Count; i++)
                        {
                            child = (State2)children[i];
                            if (child.pathValue >= minValue)
                            {
                                iMinValue = i;
                                minValue = child.pathValue;
                            }
                        }
                        L.Add((State2)children[iMinValue]);
                        children.RemoveAt(iMinValue); // así no se repite
                    }
                }
            }
            if (State.BestSolution == null) Console.WriteLine("Initial Solution not found");
            else State.BestSolution.Print();
            Console.WriteLine("End InitBestState2()");
        }

        /// <summary>
        /// Builds the GA city list from the graph and runs the GA; graphs with more than 15 nodes
        /// get a limit of a million generations, smaller ones keep the runner's default. The
        /// resulting tour, converted to a State, is installed as the incumbent with no comparison
        /// against an earlier value.
        /// </summary>
        private State FoundOptStateByGa(Graph g) {
            Tsp.GA.Cities C = g.AsTspGaCities();

            Tsp.GA.TspGARunner tsp = new Tsp.GA.TspGARunner();
            if (g.nbNodes > 15) tsp.maxGenerations = 1000000;
            tsp.BeginTsp(C);

            State s = tsp.lastResult.ToState();
            State.BestSolution = s;
            State.BestValue = s.value;

            if (State.BestSolution == null) Console.WriteLine("Initial Solution by GA not found");
            else Console.WriteLine("\nInitial Solution by GA = " + State.BestSolution);

            return s;
        }
    }
}
