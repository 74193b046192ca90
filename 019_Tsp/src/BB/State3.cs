/*
 * Implements a branch-and-bound state built on a reduced cost matrix. Each state owns its own
 * matrix m: the root reduces a fresh adjacency matrix with Utils.Reduce and takes the result as
 * its value. Each child blocks the row of the node it leaves, the column of the node it enters,
 * and the entry back to node 1. It then adds the new Reduce result and the matrix entry of the
 * chosen edge to its parent's value. Branch screens each move cheaply by parent value plus that
 * entry before building the child.
 */
using System;
using System.Collections.Generic;

namespace Tsp.BB
{
    public class State3 : State
    {
        public int[,] m;

        /// <summary>
        /// The implicit base constructor first sets path to node 1 with the sum-of-minimums bound,
        /// and the value from Reduce then replaces that bound.
        /// </summary>
        public State3(Graph g) {
            this.m = g.CreateAdyMatrix();
            this.value = Utils.Reduce(m);
        }

        public State3(State3 parent, int idNewNode) : base(parent, idNewNode, -1) {
            // Each child reduces its own copy, so blocking entries never changes the parent's or a
            // sibling's matrix.
            this.m = Utils.Copy(parent.m);

            int idNode1 = path[k - 2];
            int idNode2 = path[k - 1];

            // The reduced matrix entry, not the real edge weight: the reductions already hold the rest.
            int weight = this.m[idNode1, idNode2];

            int c = m.GetLength(0);

            // Forbids leaving idNode1 again and entering idNode2 again; c includes the unused row
            // and column 0.
            for (int i = 0; i < c; i++) {
                m[idNode1, i] = Int32.MaxValue;
                m[i, idNode2] = Int32.MaxValue;
            }

            // Forbids going from idNode2 straight back to node 1, where the root path starts,
            // which would close the cycle early.
            this.m[idNode2, 1] = Int32.MaxValue;

            this.value = parent.value + Utils.Reduce(m);
            this.value += weight;
        }

        public override List<State> Branch()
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
                    // The closed tour's cost replaces the bound.
                    value = GetPathValue();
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
                while (!node.EndIterator())
                {
                    l = node.NextLink();
                    idNewNode = l.node2.id;
                    // Int32.MaxValue marks a blocked move, so a link that exists in the graph can
                    // still be skipped here.
                    if (this.m[node.id, idNewNode] != int.MaxValue) // no necesito fijarme si existe
                    {
                        // Se resume el código de Branch en una sola evaluación

                        if (value + this.m[node.id, idNewNode] < BestValue)
                        {
                            // Built only when the cheap test passes; the child's full value,
                            // including its new reduction, is then checked again.
                            State3 child = new State3(this, idNewNode);
                            if (child.value < BestValue)
                            {
                                if (children == null) children = new List<State>();
                                children.Add(child);
                            }
                            else NbPruned++;
                        }
                        else NbPruned++;
                    }
                }
            }
            return children;
        }
    }
}
