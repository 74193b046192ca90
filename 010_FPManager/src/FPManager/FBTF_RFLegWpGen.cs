/*
 * Generates waypoints for a constant-radius arc leg around a fixed center, from the current origin
 * point to the leg's destination. Azimuths from the center to both ends give the swept angle. That
 * angle is cut into steps no longer than a 30 degree turn at the configured bank angle.
 * Intermediate points sit on a slightly larger circle, with altitude interpolated linearly. Each
 * emitted point advances origin through FlightData.Uptade, so the caller's flight data ends at the
 * destination.
 */
using System;
using System.Collections.Generic;
using FlightPlan;
using Utils;

namespace FPManager
{
	internal class FBTF_RFLegWpGen : LegWpGen
    {
		public FBTF_RFLegWpGen(FlightPlan.Leg l) : base(l)
        {
        }

	    public override List<FlightPlan.Waypoint> ComputeWaypoints(
        ref Context context, ref FlightData origin)
		{
            FlightPlan.RFLeg leg=Leg as FlightPlan.RFLeg;

			// The destination is copied, so filling in a missing altitude or speed from the origin
			// leaves the leg's own waypoint unchanged.
			FlightPlan.Waypoint dwp = new FlightPlan.Waypoint (leg.destination);

            if (!dwp.hasTargetAlt)
                dwp.altitude = origin.WP.altitude;
            if (!dwp.hasTargetSpeed)
                dwp.speed = origin.WP.speed;


            double center_lat = leg.clatitude.AsDouble (), center_lon = leg.clongitude.AsDouble ();
            double dest_lat = dwp.latitude.AsDouble (), dest_lon = dwp.longitude.AsDouble ();
            double dest_alt = dwp.altitude.Value;
            double origin_lat = origin.WP.latitude.AsDouble (), origin_lon = origin.WP.longitude.AsDouble ();
            double origin_alt = origin.WP.altitude.Value;
            double speed = origin.WP.speed.Value;

            log.DebugFormat ("center {0} {1} orig {2} {3} dest {4} {5}", 
                             center_lat, center_lon,
                             origin_lat, origin_lon,
                             dest_lat, dest_lon);
			double geo_dist, ang_orig_dest, unused;
			Geodesy.geo_inverse_wgs_84 (0, center_lat, center_lon, origin_lat, origin_lon,
                                        out ang_orig_dest, out geo_dist, out unused);
			double ang_dest;
			Geodesy.geo_inverse_wgs_84 (0, center_lat, center_lon, dest_lat, dest_lon,
                                        out ang_dest, out unused, out unused);

			double bank_angle = Angles.DegToRad (WpGenParameters.Instance.TurnAngle);
            // Level-turn radius v²/(g·tan bank) with g = 9.8; for example, speed 20 with a 30
            // degree bank gives 400/(9.8·0.577) ≈ 70.7.
            double turn_radius = Math.Pow (speed, 2) / (9.8 * Math.Tan (bank_angle));

            // As in the other arc generators, a left turn is the one swept with decreasing azimuths.
            bool clock_wise = (leg.direction == FlightPlan.Leg.TurnDir.Left);
            // Swept angle in degrees, measured in the turn direction, so the same two azimuths
            // give complementary sweeps for left and right turns.
            double ang_diff = Angles.AbsDistance (ang_orig_dest, ang_dest, clock_wise);
			double distance = Angles.ArcLength (ang_diff, leg.radius);
            double max_angle_step = 30; // Degrees
    		double max_dist_step = Angles.DegToRad (max_angle_step) * turn_radius;

    		// Example: an arc of 250 with max_dist_step 100 gives Ceiling(2.5) = 3 substeps. A
    		// zero speed makes max_dist_step 0, and the whole arc is then a single step.
    		int substeps = max_dist_step > 0 ? (int)Math.Ceiling (distance / max_dist_step) : 1;
            double step = ang_diff / substeps;

			// Radius of a circle fixed on the periferic and tangent ot the wp radius
			double rhs = leg.radius * Math.Cos (Angles.DegToRad(step/2)) +
                leg.radius * Math.Sin (Angles.DegToRad(step/2)) *
                    Math.Tan (Angles.DegToRad(step/2));

            if (clock_wise)
                step *= -1;

            double ang = 0;
            ang_orig_dest = Angles.Normalize (ang_orig_dest);

            // When substeps is 1 or less, the loop below does not run, so ang matters only on this
            // branch, where the first point lies one step past the origin azimuth.
            if (distance > max_dist_step) {
                ang = Angles.Normalize (ang_orig_dest + step);
                distance = Angles.ArcLength (Angles.AbsDistance (ang, ang_dest, clock_wise),
                                             leg.radius);
            }

            double back_az;
            double alt = origin_alt;
            // Altitude changes in equal parts per step: going from 1000 to 1300 in 3 substeps puts
            // the intermediate points at 1100 and 1200 and the destination at 1300.
            double alt_step = (dest_alt - origin_alt) / substeps;
            int i = 0;

            List<FlightPlan.Waypoint> path = new List<FlightPlan.Waypoint>();
            // Emits substeps − 1 intermediate points; the last step ends at the destination
            // itself, which is added after the loop.
            while (i < substeps - 1) {
				Geodesy.geo_direct_wgs_84 (0, center_lat, center_lon, ang, rhs, 
                                           out dest_lat, out dest_lon, out back_az);
                alt += alt_step;

				FlightPlan.Waypoint wa = new FlightPlan.Waypoint (speed, alt,
                	                            new FlightPlan.GPSCoords (dest_lat, true), 
                                            	new FlightPlan.GPSCoords (dest_lon, false),
                                                false, Leg);
                path.Add (wa);
                // Advancing origin point by point keeps its position and course in step with the
                // emitted path.
                origin.Uptade (wa, FlightData.LegType.Other);

                ang = Angles.Normalize (ang + step);
                distance = Angles.ArcLength (Angles.AbsDistance (ang, ang_dest, clock_wise), 
                                             leg.radius);
                ++i;
            }
			log.DebugFormat ("destination {0} {1}", dwp.latitude.AsDouble (), dwp.longitude.AsDouble ());
            path.Add (dwp);
            origin.Uptade (dwp, FlightData.LegType.Other);

            return path;
			
		}
	}
}
