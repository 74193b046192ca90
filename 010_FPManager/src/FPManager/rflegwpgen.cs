using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using FlightPlan;
using log4net;


namespace FPManager
{
    public class RFLegWpGen : LegWpGen
    {
        /// <summary>
        /// Target arc spacing in metres between generated turn waypoints, provided radius is in
        /// metres.
        /// </summary>
        const double S = 100.0;

        public RFLegWpGen(FlightPlan.Leg l):base(l)
        {
        }

        /// <summary>Computes a vector of waypoints from a leg.</summary>
        /// <param name="context">leg is inside context. it's used to know if its the end of a laps list.</param>
        /// <returns>a vector of waypoints resulting from the leg.</returns>
        public override List<FlightPlan.Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin)
        {
            RFLeg leg = this.Leg as RFLeg;

            double latitude_center = leg.clatitude.AsDouble();
            double longitude_center = leg.clongitude.AsDouble();
            double latitude_dest = (leg.destination as Waypoint).latitude.AsDouble();
            double longitude_dest = (leg.destination as Waypoint).longitude.AsDouble();
            double latitude_orig = origin.WP.latitude.AsDouble();
            double longitude_orig = origin.WP.longitude.AsDouble();

            // Throws if the origin waypoint has no altitude; a destination without altitude keeps
            // the origin altitude.
            double altitude_origin = origin.WP.altitude.Value;
            double altitude_destination;
            if (leg.destination.altitude.HasValue)
                altitude_destination = leg.destination.altitude.Value;
            else
                altitude_destination = altitude_origin;

            log.DebugFormat("center {0} {1} orig {2} {3} dest {4} {5}", latitude_center, longitude_center, latitude_orig, longitude_orig, latitude_dest, longitude_dest);


            double az_dest, az1, az2, dist;

            Geodesy.geo_inverse_wgs_84(0.0, latitude_center, longitude_center, latitude_orig, longitude_orig, out az1, out az2, out dist);
            // Angular step for an arc of length S: radius 500 gives 0.2 rad, about 11.46 degrees.
            double angle_delta = Angles.RadToDeg((double)(S / leg.radius));
            // A LEFT turn is flagged clockwise and gets a negative step, so azimuths decrease
            // along the arc.
            bool clockwise = leg.direction == Leg.TurnDir.Left;
            if (clockwise)
                angle_delta = -angle_delta;

            Geodesy.geo_inverse_wgs_84(0.0, latitude_center, longitude_center, latitude_dest, longitude_dest, out az_dest, out az2, out dist);

            double first_angle = 0.0;
            az1 = Angles.Normalize(az1);
            double dist_init = Angles.ArcLength(Angles.AbsDistance(az1, az_dest, clockwise), leg.radius);

            // If the arc left to the destination is no longer than S, no intermediate points are
            // made and only the destination is added.
            if (dist_init > S)
            {
                // first_angle starts at 0 and is only set here, so the loop uses 0 whenever the
                // arc is short.
                first_angle = Angles.Normalize(az1 + angle_delta);
                dist_init = Angles.ArcLength(Angles.AbsDistance(first_angle, az_dest, clockwise), leg.radius);
            }

            List<FlightPlan.Waypoint> wps = new List<FlightPlan.Waypoint>();
            double alt_plus = altitude_origin;
            double alt_delta = altitude_destination - altitude_origin;
            double azi;
            // The climb is split into equal steps over the expected number of points; with div 0
            // the division gives infinity or NaN, but the loop then does not run.
            int div = Convert.ToInt32(dist_init / S);
            double alt_res = alt_delta / div;

            while (dist_init > S)
            {
                Geodesy.geo_direct_wgs_84(0.0, latitude_center, longitude_center, first_angle, (double)leg.radius, out latitude_dest, out longitude_dest, out azi);
                alt_plus += alt_res;
                FlightPlan.Waypoint wp_1 = new FlightPlan.Waypoint(null, alt_plus, new FlightPlan.GPSCoords(latitude_dest, true), new FlightPlan.GPSCoords(longitude_dest, false), leg.destination.flyOver, this.Leg);
                wps.Add(wp_1);
                // Moves the origin along the arc so later legs start from the last generated
                // point.
                origin.Uptade(wp_1, FlightData.LegType.Other);

                first_angle = Angles.Normalize(first_angle + angle_delta);
                dist_init = Angles.ArcLength(Angles.AbsDistance(first_angle, az_dest, clockwise), leg.radius);
            }

            log.DebugFormat("destination {0} {1}", (leg.destination as Waypoint).latitude.AsDouble(), (leg.destination as Waypoint).longitude.AsDouble());
            // The destination is always added last, so an arc never yields an empty list.
            wps.Add(leg.destination);
            origin.Uptade(leg.destination, FlightData.LegType.Other);

            return wps;
        }

        /// <summary>Computes the center of a turn of the given radius that joins the origin with the destination.</summary>
        /// <remarks>Of the two possible centers, the one on the turn side of the current course is kept; otherwise the one best aligned with the course is discarded.</remarks>
        public static void ComputeTurnCenter(FlightData origin, FlightPlan.GPSCoords latdest, FlightPlan.GPSCoords londest, double radius, FlightPlan.Leg.TurnDir direction, out FlightPlan.GPSCoords latcenter, out FlightPlan.GPSCoords loncenter)
        {
            double latitude_orig = origin.WP.latitude.AsDouble();
            double longitude_orig = origin.WP.longitude.AsDouble();
            double latitude_dest = latdest.AsDouble();
            double longitude_dest = londest.AsDouble();

            double az_dest, az_back, dist;
            Geodesy.geo_inverse_wgs_84(0.0, latitude_orig, longitude_orig, latitude_dest, longitude_dest, out az_dest, out az_back, out dist);

            double cos_offset = dist / (2.0 * radius);
            double offset = cos_offset >= 1.0 ? 0.0 : Angles.RadToDeg(Math.Acos(cos_offset));

            double latitude_c1, longitude_c1, azi_c1;
            Geodesy.geo_direct_wgs_84(0.0, latitude_orig, longitude_orig, Angles.Normalize(az_dest + offset), radius, out latitude_c1, out longitude_c1, out azi_c1);
            double latitude_c2, longitude_c2, azi_c2;
            Geodesy.geo_direct_wgs_84(0.0, latitude_orig, longitude_orig, Angles.Normalize(az_dest - offset), radius, out latitude_c2, out longitude_c2, out azi_c2);

            double course = origin.Course;
            double rad_c1 = Angles.DegToRad(azi_c1);
            double rad_c2 = Angles.DegToRad(azi_c2);
            double rad_course = Angles.DegToRad(course);

            // Absolute cosine between each centre azimuth and the course; 1 means parallel, 0
            // perpendicular.
            double align_c1 = Math.Abs(Math.Cos(rad_c1) * Math.Cos(rad_course) + Math.Sin(rad_c1) * Math.Sin(rad_course));
            double align_c2 = Math.Abs(Math.Cos(rad_c2) * Math.Cos(rad_course) + Math.Sin(rad_c2) * Math.Sin(rad_course));

            // Keeps the centre lying on the turn side of the course; when both or neither do,
            // keeps the centre less aligned with the course, so it lies closer to abeam.
            // azi_c1 and azi_c2 are back azimuths (centre to origin): a centre right of the course
            // gives a negative sine.
            bool want_right = direction != FlightPlan.Leg.TurnDir.Left;
            bool c1_side = (Math.Sin(rad_c1 - rad_course) < 0.0) == want_right;
            bool c2_side = (Math.Sin(rad_c2 - rad_course) < 0.0) == want_right;
            if (c1_side != c2_side ? c2_side : align_c2 < align_c1)
            {
                latitude_c1 = latitude_c2;
                longitude_c1 = longitude_c2;
            }

            latcenter = new FlightPlan.GPSCoords(latitude_c1, true);
            loncenter = new FlightPlan.GPSCoords(longitude_c1, false);
        }
    }
}
