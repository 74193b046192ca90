/*
 * Orders waypoints into a closed tour with the Tsp.BB branch-and-bound solver. The tour is then
 * turned into legs through CreateAndAddPoints, with the start point repeated as the arrive leg.
 */
using FlightPlan;
using System;
using System.Collections.Concurrent;
using Tsp;
using Tsp.BB;

namespace FlightPlanTester.TSPAlgorithms
{
    public class TSPAlgorithm_3 : TSPAlgorithm
    {
        //
        // ITSPAlgorithm interface implementation
        //

        public override string Name
        {
            get { return "Branch & Bound"; }
        }

        public override string Description
        {
            get { return "Branch & Bound"; }
        }

        public override TSPAlgorithmType Type
        {
            get { return TSPAlgorithmType.Type3; }
        }

        public override Leg[] GetSortedPath(Waypoint[] points)
        {
            //Implementation
            int nbNodes = points.Length;
            Graph graph = new Graph();

            // The graph gets nodes 0 to nbNodes. Points use nodes 1 to nbNodes, so node number =
            // point index + 1 and node 0 is left without links.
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

                    // Links are added once per unordered pair. The distance is cast to int, which
                    // drops the fraction, e.g. 987.6 becomes 987.
                    graph.AddLink(i + 1, j + 1, (int)distancia);
                }
            }

            //hacemos llamada
            Tsp.BB.BranchAndBound bb = new BranchAndBound(true);
            bb.Run(graph);

            Waypoint[] resultado = new Waypoint[nbNodes + 1];
            // The solver leaves its result in the static State.BestSolution. Subtracting 1 from
            // each path entry turns a node number back into an index into points.
            for (int i = 0; i < State.BestSolution.path.Length; i++)
            {
                //cogemos el mejor path y ordenamos el vector de waypoint acorde a eso
                int idx = State.BestSolution.path[i] - 1;
                resultado[i] = points[idx];
            }

            //añadimos al final, el primer waypoint
            resultado[nbNodes] = resultado[0];
            return CreateAndAddPoints(resultado);
        }
    }
}
