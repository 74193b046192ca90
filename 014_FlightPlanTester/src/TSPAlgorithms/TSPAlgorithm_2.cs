/*
 * Orders waypoints with the Tsp.BB branch-and-bound solver, by the same steps as TSPAlgorithm_3.
 * It builds a graph of truncated pairwise distances, runs the solver, reorders the points along
 * the best path and appends the start point to close the loop.
 */
using FlightPlan;
using System;
using System.Collections.Concurrent;
using Tsp;
using Tsp.BB;

namespace FlightPlanTester.TSPAlgorithms
{
    public class TSPAlgorithm_2 : TSPAlgorithm
    {
        //
        // ITSPAlgorithm interface implementation
        //

        public override string Name
        {
            get { return "Evolutionary"; }
        }

        public override string Description
        {
            get { return "Evolutionary"; }
        }

        public override TSPAlgorithmType Type
        {
            get { return TSPAlgorithmType.Type2; }
        }

        public override Leg[] GetSortedPath(Waypoint[] points)
        {
            //Implementation
            int nbNodes = points.Length;

            Graph graph = new Graph();

            // Nodes 0 to nbNodes are added, nbNodes + 1 in all. Waypoint i maps to node i + 1, so
            // node 0 gets no links.
            for (int i = 0; i <= nbNodes; i++)
            {
                graph.AddNode(i, nbNodes);
            }

            graph.nbNodes = nbNodes;

            for (int i = 0; i < nbNodes; i++)
            {
                Waypoint wp1 = points[i];
                for (int j = i + 1; j < nbNodes; j++)
                {
                    Waypoint wp2 = points[j];
                    //miramos la distancia entre ambos waypoints
                    double distancia = wp1.Distance(wp2);

                    // Each pair is linked once, with j > i, and the distance is truncated to an
                    // int, e.g. 1234.9 becomes 1234.
                    graph.AddLink(i + 1, j + 1, (int)distancia);
                }
            }

            //hacemos llamada
            Tsp.BB.BranchAndBound bb = new BranchAndBound(true);
            bb.Run(graph);

            Waypoint[] resultado = new Waypoint[nbNodes + 1];
            // The best path is read from the static State.BestSolution after Run returns. Its
            // 1-based node numbers are shifted back to indices into points.
            for (int i = 0; i < State.BestSolution.path.Length; i++)
            {
                //cogemos el mejor path y ordenamos el vector de waypoint acorde a eso
                int idx = State.BestSolution.path[i]-1;
                resultado[i] = points[idx];
            }

            //añadimos al final, el primer waypoint
            resultado[nbNodes] = resultado[0];
            return CreateAndAddPoints(resultado);
        }
    }
}
