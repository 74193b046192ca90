/*
 * Provides a second state kind whose value is the cost walked so far (pathValue) plus an estimate
 * of the rest taken from floydM, the matrix Graph fills from Utils.GetFloydWarshallM. The root
 * uses twice the largest floydM distance from any other node to the start. Each child adds the
 * largest such distance over unvisited nodes, plus the floydM distance from the new node to that
 * farthest node. Its Branch records complete tours itself instead of returning them.
 */
using System;
using System.Collections.Generic;

namespace Tsp.BB
{
    public class State2 : State
    {
        public int pathValue = 0; // El valor solo de los links recorridos (sin considerar el camino de regreso)
        public State2()
            : base()
        {
            // The inherited sum-of-minimums bound is discarded.
            value = 0;

            int idNode = path[0];
            int maxW = Int32.MinValue;


            // Ids run from 1 to N, and the start node is skipped because it is already in path.
            // Example: floydM distances 4, 9 and 6 to the start give value 18.
            for (int j = 1; j <= N; j++)
            {
                if (TheGraph.floydM[j, idNode] != Int32.MaxValue && !PathContainsNode(j) && TheGraph.floydM[j, idNode] > maxW)
                {
                    maxW = TheGraph.floydM[j, idNode];
                }
            }

            value += maxW * 2;
        }

        private State2(State2 parent, int idNewNode) : base(parent, idNewNode, -1)
        {
            // Adds the weight of the newest edge, from path[k-2] to path[k-1].
            pathValue = parent.pathValue + TheGraph.GetWeight(path[k - 2], path[k - 1]);

            value = pathValue;

            // A full path gets the real return edge, or Int32.MaxValue when there is none, and
            // that value can never be below BestValue.
            if (k == N)
            {
                if (TheGraph.ExistLink(idNewNode, path[0]))
                    value += TheGraph.GetWeight(idNewNode, path[0]);
                else value = Int32.MaxValue;
            }
            else
            {
                // Picks the unvisited node j with the largest floydM distance to the start.
                // Example: pathValue 10, that distance 7 and floydM from the new node to j equal
                // to 3 give value 20. If no unvisited node has a finite distance, value becomes
                // Int32.MaxValue.
                int idNode = path[0];
                int maxW = Int32.MinValue;
                int idMaxW = -1;

                for (int j = 1; j <= N; j++)
                {
                    if (TheGraph.floydM[j, idNode] != Int32.MaxValue && !PathContainsNode(j) && TheGraph.floydM[j, idNode] > maxW)
                    {
                        maxW = TheGraph.floydM[j, idNode];
                        idMaxW = j;
                    }
                }

                if (maxW != Int32.MinValue)
                {
                    value += maxW;
                    value += TheGraph.floydM[idNewNode, idMaxW];
                }
                else value = Int32.MaxValue;
            }
        }

        /// <summary>
        /// Children at depth N are compared with BestValue here and never returned; other children
        /// are kept only when below BestValue. A state that already holds all N nodes yields no
        /// children, because every neighbour is in its path.
        /// </summary>
        public override List<State> Branch()
        {
            int idNode = path[k - 1];
            Node node = TheGraph.GetNode(idNode);
            Link l;
            List<State> children = null;

            node.ResetIterator();
            while (!node.EndIterator())
            {
                l = node.NextLink();
                int idNewNode = l.node2.id;
                if (!PathContainsNode(idNewNode))
                {
                    State2 child = new State2(this, idNewNode);
                    if (child.k == N)
                    {
                        // Esto va aquí porque no son siempre los mismos números calculados antes
                        if (child.value < BestValue)
                        {
                            BestSolution = child;
                            BestValue = child.value;
                        }
                    }
                    else
                    {
                        if (child.value < BestValue)
                        {
                            if (children == null) children = new List<State>();
                            children.Add(child);
                        }
                        else NbPruned++;
                    }
                }
            }
            return children;
        }

        private int AuxFinal()
        {
            value = 0;
            for (int j = 0; j < k - 1; j++)
            {
                value += TheGraph.adyM[path[j], path[j + 1]];
            }
            return value;
        }
    }
}
