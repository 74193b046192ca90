/*
 * Represents a partial tour in the branch-and-bound tree: path lists the visited node ids from the
 * start, k counts them, and value is a lower bound on any tour that extends the path. The bound
 * starts as the sum of every node's cheapest link. For each edge taken, the leaving node's
 * cheapest weight is swapped for the real weight (fx), so once the tour closes, value equals its
 * exact length. Static fields hold the graph, node count, prune count and best tour, and Branch
 * both expands states and records finished tours.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tsp.BB
{
    public class State : IComparable<State>, IComparable
    {
        public static Graph TheGraph;
        public static int N;
        public static int NbPruned;
        public static State BestSolution = null;
        public static int BestValue;

        public int k; // indice de la primera posición libre en path

        public int[] path;

        public int value;

        /// <summary>
        /// Root state: a one-node path at initialState with the sum-of-minimums bound. Building a
        /// root also zeroes NbPruned, so prunes counted while seeding are erased when Run builds
        /// its search root.
        /// </summary>
        public State(int initialState)
        {
            k = 1;
            path = new int[k];
            
            path[0] = TheGraph.GetNode(initialState).id;
            value = TheGraph.GetSumMinWeight();
            NbPruned = 0;
        }

        public State() : this(1)
        {

        }

        /// <summary>
        /// Copies the parent path and appends idNewNode. newValue is stored as given; State2 and
        /// State3 pass -1 and then compute their own value.
        /// </summary>
        protected State(State parent, int idNewNode, int newValue)
        {
            k = parent.k + 1;
            path = new int[k];
            for (int i = 0; i < parent.k; i++)
                path[i] = parent.path[i];
            path[parent.k] = idNewNode;
            value = newValue;
        }

        /// <summary>
        /// At depth N only the return edge to path[0] is tried; value becomes the tour length and
        /// may replace BestSolution, and null is returned. Otherwise one child is made per
        /// unvisited neighbour whose bound is below BestValue, and every other unvisited neighbour
        /// counts as pruned. Returns null rather than an empty list when nothing survives.
        /// </summary>
        public virtual List<State> Branch()
        {
            int idNode = path[k - 1];
            Node node = TheGraph.GetNode(idNode);
            Link l;
            List<State> children = null;

            if (k == N)
            {
                l = node.GetLinkWith(path[0]);
                if (l != null)
                {
                    // The closing edge swaps out the last of the N minimum weights, so value is
                    // now the exact tour length.
                    value = fx(l.weight);
                    if (value < BestValue)
                    {
                        BestSolution = this;
                        BestValue = this.value;
                    }
                }
            }
            else
            {
                node.ResetIterator();
                int idNewNode;
                int newValue;
                while (!node.EndIterator())
                {
                    l = node.NextLink();
                    idNewNode = l.node2.id;
                    if (!PathContainsNode(idNewNode))
                    {
                        newValue = fx(l.weight);
                        // A child whose bound ties BestValue is pruned.
                        if (newValue < BestValue)
                        {
                            State child = new State(this, idNewNode, newValue);
                            if (children == null) children = new List<State>();
                            children.Add(child);
                        }
                        else NbPruned++;
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Orders by value only, so states with equal bounds compare as 0 whatever their paths.
        /// </summary>
        public int CompareTo(State otherState)
        {
            if (this.value == otherState.value)
                return 0;
            if (this.value < otherState.value)
                return -1;
            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((State)obj);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int m = 0; m < k; m++)
            {
                sb.Append(path[m]);
                if (m < k - 1) sb.Append(",");
            }
            sb.Append("] ");
            sb.Append(value);
            return sb.ToString();
        }

        public void Print()
        {
            Console.WriteLine(this.ToString());
        }

        /// <summary>
        /// Sums adyM weights along the path and adds the return edge only when the path holds all N
        /// nodes.
        /// </summary>
        public int GetPathValue()
        {
            int v = 0;
            for (int i = 0; i < k - 1; i++)
            {
                v += TheGraph.GetWeight(path[i], path[i + 1]);
            }
            if (k == N) v += TheGraph.GetWeight(path[k - 1], path[0]);
            return v;
        }

        protected bool PathContainsNode(int idNode)
        {
            for (int i = 0; i < k; i++)
            {
                if (path[i] == idNode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Bound after leaving the last node by an edge of linkWeight: that node's cheapest weight,
        /// already counted in value, is replaced by linkWeight. Example: value 9, last node's
        /// minimum 2 and edge 5 give 9 + 5 - 2 = 12.
        /// </summary>
        public int fx(int linkWeight)
        {
            return value + linkWeight - TheGraph.GetNode(path[k - 1]).minLinkWeight;
        }
    }
}
