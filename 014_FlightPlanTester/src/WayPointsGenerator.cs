/*
 * Supplies a fixed input of five waypoints for the optimizer, with the same coordinates as the
 * waypoints in FPGenerator's test legs. Only the first waypoint gets the values 240 and 600 as its
 * first two arguments; the others pass null.
 */
using FlightPlan;

namespace FlightPlanTester
{
    public static class WayPointsGenerator
    {
        public static Waypoint[] GetPath1()
        {
            Waypoint w1 = new Waypoint(
                240,
                600,
                new GPSCoords(41.387656271656847, true),
                new GPSCoords(2.1228779879081490, false),
                false,
                null);

            Waypoint w2 = new Waypoint(
                null,
                null,
                new GPSCoords(41.428783208026623, true),
                new GPSCoords(1.9390696732280203, false),
                false,
                null);

            Waypoint w3 = new Waypoint(
                null,
                null,
                new GPSCoords(41.149178834730121, true),
                new GPSCoords(1.6463214574160977, false),
                false,
                null);

            Waypoint w4 = new Waypoint(
                null,
                null,
                new GPSCoords(41.202053345088943, true),
                new GPSCoords(2.0462758124405607, false),
                false,
                null);

            Waypoint w5 = new Waypoint(
                null,
                null,
                new GPSCoords(41.287772, true),
                new GPSCoords(2.08484, false),
                false,
                null);

            // The array order is the input order. TSPAlgorithm_1 keeps it, while the
            // branch-and-bound algorithms reorder it and append the starting point.
            return new Waypoint[] { w1, w2, w3, w4, w5 };
        }
    }
}
