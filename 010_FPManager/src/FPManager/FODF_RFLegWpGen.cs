using System;
using System.Collections.Generic;

using FlightPlan;
using Utils;

using log4net;

namespace FPManager
{
    /// <summary>
    /// Arc leg split into chords for the FO_DF capability, spacing points by the aircraft's turn
    /// radius at the current speed.
    /// </summary>
    class FODF_RFLegWpGen : LegWpGen
    {
        public FODF_RFLegWpGen(Leg l)
            : base(l)
        {
        }

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin)
        {
            RFLeg l = Leg as RFLeg;
            double center_lat = l.clatitude.AsDouble();
            double center_lon = l.clongitude.AsDouble();
            double dest_lat = l.destination.latitude.AsDouble();
            double dest_lon = l.destination.longitude.AsDouble();

            double orig_lat = origin.WP.latitude.AsDouble();
            double orig_lon = origin.WP.longitude.AsDouble();

            double orig_alt = (double)origin.WP.altitude;
            double orig_speed = (double)origin.WP.speed;

            double dest_alt;
            if (l.destination.altitude != null)
                dest_alt = (double)l.destination.altitude;
            else
                dest_alt = orig_alt;

            
            log.DebugFormat("center {0} {1} orig {2} {3} dest {4} {5}",
                   center_lat, center_lon, orig_lat, orig_lon, dest_lat, dest_lon);

            /* compute the azimuths od the starting and ending point in relation to the center */
            double angle,az1,q,d;
            Geodesy.geo_inverse_wgs_84(0, center_lat, center_lon, orig_lat, orig_lon, out az1, out q, out d);
            Geodesy.geo_inverse_wgs_84(0, center_lat, center_lon, dest_lat, dest_lon, out angle, out q, out d);

            //Angle in radians
            double bank_angle = Angles.DegToRad(WpGenParameters.Instance.TurnAngle);

            // Eq. based on center of gravity at turn
            double turn_rad = Math.Pow(orig_speed, 2) / (9.8 * Math.Tan(bank_angle));

            // Left turns count as clockwise here, matching how the azimuths are swept.
            bool clockwise = (l.direction == Leg.TurnDir.Left);

            // Amount in rad
            double sweep = Angles.AbsDistance(az1, angle, clockwise);
            // Amount in m
            double arc_len = Angles.ArcLength(sweep, l.radius);

            /* Draw an arc at a 30 deg bank angle. */
            double desired_bank = 30.0;
            // Chord length is 30° in radians times the turn radius, about 0.52·R; the arc is cut
            // into ceil(arc/chord) pieces.
            double delta_x = Angles.DegToRad(desired_bank) * turn_rad;

            // Number of waypoints based on the smallest linear displacement
            int n = delta_x > 0 ? (int)Math.Ceiling(arc_len / delta_x) : 1;

            // Will give us a dat amount of rad
            double delta_sweep = sweep / n;
            if (clockwise)
                delta_sweep *= -1;

            double current_angle = 0.0;
            az1 = Angles.Normalize(az1);
            // Arcs shorter than one chord get no step, so they fly straight to the destination.
            if (arc_len > delta_x)
            {
                current_angle = Angles.Normalize(az1 + delta_sweep);
                arc_len = Angles.ArcLength(Angles.AbsDistance(current_angle, angle, clockwise), l.radius);
            }

            double _useless;
            List<Waypoint> wps = new List<Waypoint>();
            double alt = orig_alt;
            // Altitude rises or falls evenly over the n pieces; the last step is the destination
            // itself.
            double delta_alt = (dest_alt - orig_alt) / n;

            /* compute the intermediate points */
            for (int i = 0; i < n - 1; i++)
            {
                /* compute the next intermediate points */
                Geodesy.geo_direct_wgs_84(0, center_lat, center_lon,
                                          current_angle, l.radius, out dest_lat, out dest_lon, out _useless);

                alt += delta_alt;
                Waypoint wp = new Waypoint(null, alt, new GPSCoords(dest_lat, true), new GPSCoords(dest_lon, false), true, Leg);
                wps.Add(wp);
                origin.Uptade(wp, FlightData.LegType.Other);
                current_angle = Angles.Normalize(current_angle + delta_sweep);
                arc_len = Angles.ArcLength(Angles.AbsDistance(current_angle, angle, clockwise), l.radius);
            }

            log.DebugFormat("destination {0} {1}", l.destination.latitude.AsDouble(),l.destination.longitude.AsDouble());
            // The leg's own destination object is appended, not a copy, so the arc ends exactly
            // there.
            wps.Add(l.destination);
            // The next sub-leg reads the origin altitude and speed: a destination without them
            // leaves the origin with those of the arc's start.
            Waypoint end = new Waypoint(l.destination);
            if (!end.hasTargetAlt) end.altitude = dest_alt;
            if (!end.hasTargetSpeed) end.speed = orig_speed;
            origin.Uptade(end, FlightData.LegType.Other);

            return wps;
        }
    }
}
