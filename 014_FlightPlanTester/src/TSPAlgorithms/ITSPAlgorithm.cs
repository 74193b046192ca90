/*
 * Contract for a waypoint-ordering algorithm: a name, a description and a type, plus
 * GetSortedPath, which turns waypoints into a chain of legs.
 */
using FlightPlan;
using System;

namespace FlightPlanTester.TSPAlgorithms
{
    public interface ITSPAlgorithm
    {
        string Name
        {
            get;
        }

        string Description
        {
            get;
        }

        TSPAlgorithmType Type
        {
            get;
        }

        Leg[] GetSortedPath(Waypoint[] points);        
    }
}
