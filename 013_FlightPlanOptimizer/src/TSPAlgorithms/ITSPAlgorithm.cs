/*
 * Defines the contract for route solvers. Each solver orders waypoints into legs, on the calling
 * thread or on a new one. It reports start, end and no-solution through events and keeps its last
 * legs, path and error message.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace FlightPlan.Optimizer.TSPAlgorithms
{
    public enum TSPAlgorithmType
    {
        TypeBB,
        TypeGA
    }

    public interface ITSPAlgorithm
    {
        event EventHandler Starts;
        event EventHandler Ends;
        event EventHandler NotSolutionFound;

        string Name { get; }
        string Description { get; }
        TSPAlgorithmType Type { get; }
        Thread RunningThread { get; }
        Leg[] LastResult { get; }
        int[] LastResultPath { get; }
        string ErrorMessage { get; }

		Leg[] GetSortedPath(Waypoint[] points);
        void GetSortedPathInNewThread(Waypoint[] points);
    }
}
