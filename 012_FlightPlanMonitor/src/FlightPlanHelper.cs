using System.Collections.Generic;
using System.Windows;
using FlightPlan;

namespace FlightPlanMonitor
{
    /// <summary>
    /// Reads the flight plan for the screens: the legs it flies and the box its destinations span.
    /// </summary>
    public static class FlightPlanHelper
    {
        /// <summary>
        /// The legs flown from the first initial leg, following Next across stages; an intersection
        /// whose condition has a result goes on by the leg that result picks, as the manager's
        /// generator does. It stops at the end of the plan or where a loop comes back to a leg
        /// already listed.
        /// </summary>
        public static List<Leg> GetPath(FlightPlan.FlightPlan fp)
        {
            List<Leg> path = new List<Leg>();
            Leg leg = fp.GetInitialLeg(0);
            while (leg != null && !path.Contains(leg))
            {
                path.Add(leg);
                IntersectionLeg il = leg as IntersectionLeg;
                if (il != null && il.nextCond != null && il.nextCond.HasResult() && leg.stage.GetIndexOfFinal(leg) < 0)
                    leg = il.nextList[il.nextCond.GetResult()];
                else
                    leg = leg.Next;
            }
            return path;
        }

        /// <summary>
        /// Corners of the box around every leg destination, in degrees as (longitude, latitude):
        /// [0] the south-west corner, [1] the north-east one.
        /// </summary>
        public static Point[] GetFlightPlanBoundiBox(FlightPlan.FlightPlan fp)
        {
            double minLon = double.MaxValue, minLat = double.MaxValue;
            double maxLon = double.MinValue, maxLat = double.MinValue;
            foreach (Stage stage in fp.stages)
            {
                foreach (Leg leg in stage.legsCol)
                {
                    if (leg.Destination == null) continue;
                    double lat = leg.Destination.latitude.AsDouble();
                    double lon = leg.Destination.longitude.AsDouble();
                    if (lon < minLon) minLon = lon;
                    if (lon > maxLon) maxLon = lon;
                    if (lat < minLat) minLat = lat;
                    if (lat > maxLat) maxLat = lat;
                }
            }
            return new Point[] { new Point(minLon, minLat), new Point(maxLon, maxLat) };
        }
    }
}
