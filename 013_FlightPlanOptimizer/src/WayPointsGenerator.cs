/*
 * Provides a fixed five-waypoint sample path for the optimizer.
 */
namespace FlightPlan.Optimizer
{
	public static class WayPointsGenerator
	{
		public static Waypoint[] GetPath1 ()
		{
			Waypoint begin = new Waypoint(240, 600, new GPSCoords(41.38765627165685, true), 
			                              new GPSCoords(2.122877987908149, false), false, null);
			Waypoint turnPoint = new Waypoint(null, null, new GPSCoords(41.42878320802662, true),
			                        new GPSCoords(1.93906967322802, false), false, null);
			// before region
			Waypoint papia = new Waypoint(null, null, new GPSCoords(41.14917883473012, true),
			                        new GPSCoords(1.646321457416098, false), false, null);
			// outside region
			Waypoint outside = new Waypoint(null, null, new GPSCoords(41.20205334508894, true),
			                        new GPSCoords(2.046275812440561, false), false, null);
			// final position
			Waypoint end = new Waypoint(null, null, new GPSCoords(41.287772, true),
			                        new GPSCoords(2.08484, false), false, null);
			
			// These are the same coordinates as the test legs in FPGenerator.ToUse2, in the same
			// order, and only begin carries values in its first two arguments. A TSP algorithm
			// given this array may return the points in a different order.
			Waypoint[] list = {begin, turnPoint, papia, outside, end};
			return list;
		}

	}
}
