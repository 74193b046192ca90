/*
 * Builds the waypoints for a track-to-fix leg flown from the current flight data. The leg's fix is
 * the end point. A lead distance is computed from the turn radius and from the angle between the
 * present course and the bearing to the fix. One intermediate waypoint is placed that far along
 * the bearing, with its altitude interpolated. Origin is then advanced to the fix, so the next leg
 * generator starts from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using FlightPlan;

namespace FPManager
{
    class FBTF_TFLegWpGen : LegWpGen
    {
        public FBTF_TFLegWpGen(Leg l) : base(l) { }

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin) {
            var POINT1 = origin.WP;
            var POINT2 = new Waypoint(Leg.destination);
            // altitude and speed may not be known at compilation / evaluation time
            if (!POINT2.hasTargetAlt) POINT2.altitude = new double?(POINT1.altitude.Value);
            if (!POINT2.hasTargetSpeed) POINT2.speed = new double?(POINT1.speed.Value);

            // setup turning angle, altitude
            double bankAngle = Angles.DegToRad(WpGenParameters.Instance.TurnAngle),
                   h1 = POINT1.speed.Value,
                   climbAngle = Angles.DegToRad(30.0);
            double azimuth, revAzimuth, distance, tlatitude, tlongitude;
            // distance computations    
            double course = origin.Course;
            Geodesy.geo_inverse_wgs_84(0.0, POINT1.latitude.AsDouble(), POINT1.longitude.AsDouble(),
                                      POINT2.latitude.AsDouble(), POINT2.longitude.AsDouble(),
                                      out azimuth, out revAzimuth, out distance);
            // Angle between the present course and the bearing to the fix, in radians. For
            // example, course 350 and azimuth 10 give 340°, which is above π, so the Normalize
            // fallbacks are tried.
            var tetpar = Angles.DegToRad(Math.Abs(course - azimuth));
            if (tetpar > Math.PI)
                tetpar = Angles.DegToRad(Angles.Normalize(course - azimuth));
            if (tetpar > Math.PI)
                tetpar = Angles.DegToRad(Angles.Normalize(azimuth - course));

            // Level-turn radius v²/(g·tan bank) with g = 9.8; a speed of 100 at a 25° bank gives
            // about 2188.
            double vterm = Math.Pow(h1, 2) / (9.8 * Math.Tan(bankAngle));

            // distances computations according to the original chart
            double d1 = Math.Abs(vterm * Math.Sin(tetpar));
            double d2 = Math.Abs(vterm * Math.Cos(tetpar) * Math.Tan(climbAngle));
            double d3 = Math.Abs(vterm * Math.Sin(climbAngle) * (1 - Math.Cos(tetpar) / Math.Cos(climbAngle)));
            double d4 = Math.Abs(vterm * Math.Pow(Math.Cos(climbAngle), 2) * (1 - Math.Cos(tetpar) / Math.Cos(climbAngle)) / Math.Sin(climbAngle));
            // For tetpar = 90° the four parts are 1, 0, 0.5 and 1.5 times vterm, so the point lies
            // 3·vterm along the bearing.
            double moveDist = d1 + d2 + d3 + d4;
            
            Geodesy.geo_direct_wgs_84(0.0, POINT1.latitude.AsDouble(), POINT1.longitude.AsDouble(),
                                      azimuth, moveDist, out tlatitude, out tlongitude, out revAzimuth);
            
            
            // Altitude changes linearly with the fraction moveDist/distance of the way to the fix.
            double? alt2 = POINT1.altitude + 
                                    moveDist * (POINT2.altitude - POINT1.altitude) / distance;
            Waypoint iwp = new Waypoint(null,alt2,new GPSCoords(tlatitude,true),
                                      new GPSCoords(tlongitude,false),false,Leg);
            
            List<Waypoint> temp_wp_list = new List<Waypoint>();
            temp_wp_list.Add(iwp); // compute first intermediate point in-between
            temp_wp_list.Add(POINT2);

            origin.Uptade(POINT2, FlightData.LegType.Track);
            // The stored course is the start azimuth of the geodesic from the old point, not the
            // bearing on arrival at the fix.
            origin.Course = azimuth;

            log.DebugFormat("Number of generated waypoints for leg {0} is {1}.",Leg.id, temp_wp_list.Count); 
            return temp_wp_list;
        }
    }
}
