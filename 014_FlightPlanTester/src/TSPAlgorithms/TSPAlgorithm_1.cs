/*
 * Does no reordering. GetSortedPath turns the waypoints into legs in the given order, so the first
 * input point becomes the depart leg and the last becomes the arrive leg.
 */
using FlightPlan;
using System;

namespace FlightPlanTester.TSPAlgorithms
{
    public class TSPAlgorithm_1 : TSPAlgorithm
    {
        //
        // ITSPAlgorithm interface implementation
        //

        public override string Name
        {
            get { return "Fuerza Bruta"; }
        }

        public override string Description
        {
            get { return "A tope"; }
        }

        public override TSPAlgorithmType Type
        {
            get { return TSPAlgorithmType.Type1; }
        }

        public override Leg[] GetSortedPath(Waypoint[] points)
        {
            return CreateAndAddPoints(points);
        }
    }
}
