/*
 * Turns a flight-plan leg into the waypoints to fly, and holds turn geometry helpers for the
 * generators. ComputeWaypoints reads the origin waypoint in the FlightData. When that waypoint is
 * a fly-over point, it clears the flag and inserts one extra point placed from the turn radius and
 * a fixed 30° angle. The leg destination is then always appended, and origin is rewritten to the
 * destination and the direct course, so the next leg starts from there. TurnComputation derives
 * turn radius, the angle beta and fly-by distances from the bank angle and roll time held in the
 * WpGenParameters singleton.
 */
using System;
using System.Collections.Generic;

using FlightPlan;
using Utils;

namespace FPManager
{
    class FODF_TFLegWpGen : LegWpGen
    {

        public FODF_TFLegWpGen(FlightPlan.Leg l)
            : base(l)
        {

        }

        /// <summary>
        /// Returns [turn point, destination] for a fly-over origin and [destination] otherwise;
        /// origin is changed in place through the ref parameter, while context is left untouched.
        /// </summary>
        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin)
        {
            FlightPlan.Waypoint fy = origin.WP;
            FlightPlan.Waypoint tb = Leg.destination;
            List<Waypoint> ret = new List<Waypoint>();

            if (fy.flyOver)
            {
                // Bank angle comes from the shared parameters. Turn radius is then r =
                // speed²/(9.8·tan(bank)): with speed 100 and TurnAngle 45°, tan is 1 and r ≈
                // 1020.4. A TurnAngle of 0 makes tan 0 and r infinite.
                double bank_angle = Angles.DegToRad(WpGenParameters.Instance.TurnAngle);
                double airspeed = fy.speed.Value;
                double max_pitch_angle = Angles.DegToRad(30);

                double az_mf_fy_tb, rumb_mf_fy_tb, dist_mf_fy_tb;

                origin.WP.flyOver = false;  //Turn off flyOver

                double course = origin.Course;
                Utils.Geodesy.geo_inverse_wgs_84(0.0, fy.latitude.AsDouble(), fy.longitude.AsDouble(), tb.latitude.AsDouble(), tb.longitude.AsDouble(), out az_mf_fy_tb, out rumb_mf_fy_tb, out dist_mf_fy_tb);

                // beta is the angle between the current course and the azimuth to the destination,
                // in radians. It is the plain difference when that is at most 180°; otherwise each
                // signed difference is retried through Angles.Normalize.
                double beta_angle = Angles.DegToRad(Math.Abs(course - az_mf_fy_tb));
                if (beta_angle > Math.PI) beta_angle = Angles.DegToRad(Angles.Normalize(course - az_mf_fy_tb));
                if (beta_angle > Math.PI) beta_angle = Angles.DegToRad(Angles.Normalize(az_mf_fy_tb - course));

                double r = Math.Pow(airspeed, 2) / (9.8 * Math.Tan(bank_angle));
                // x and y are offsets built from r, beta and the fixed 30° angle; the fifth term
                // is split between them by the cosine and sine of that angle.
                double first_component = Math.Abs(r * Math.Sin(beta_angle));
                double second_component = Math.Abs(r * (Math.Cos(beta_angle)) * Math.Tan(max_pitch_angle));
                double third_component = Math.Abs(r * Math.Sin(max_pitch_angle) * (1 - Math.Cos(beta_angle) / Math.Cos(max_pitch_angle)));
                double fourth_component = Math.Abs(r * Math.Pow(Math.Cos(max_pitch_angle), 2) * (1 - (Math.Cos(beta_angle) / Math.Cos(max_pitch_angle))) / Math.Sin(max_pitch_angle));
                double fifth_component = Math.Abs(r * Math.Tan(max_pitch_angle / 2));

                double x = (first_component + second_component + third_component + fourth_component - (fifth_component * Math.Cos(max_pitch_angle)));
                double y = (fifth_component * Math.Sin(max_pitch_angle));

                // When the fifth term's cosine share reaches the fourth term, all five terms add
                // into x and y becomes zero, so theta below equals the azimuth to the destination.
                if (((fifth_component * Math.Cos(max_pitch_angle)) >= fourth_component))
                {
                    x = (first_component + second_component + third_component + fourth_component + fifth_component);
                    y = 0;
                }
                ///// FIND THETA////

                double AA = Math.Sqrt((Math.Pow(x, 2) + Math.Pow(y, 2)));

                // positive_sep picks the side of the offset. It is true when course exceeds the
                // azimuth by less than 180° or falls below it by more than 180°. In every other
                // case, including a difference of exactly 0 or 180°, it stays false. For example,
                // course 90 with azimuth 120 gives false.
                bool positive_sep = false;
                if ((course < az_mf_fy_tb) && (Angles.DegToRad(Math.Abs(course - az_mf_fy_tb)) < Math.PI)) { positive_sep = false; }
                if ((course < az_mf_fy_tb) && (Angles.DegToRad(Math.Abs(course - az_mf_fy_tb)) > Math.PI)) { positive_sep = true; }
                if ((course > az_mf_fy_tb) && (Angles.DegToRad(Math.Abs(course - az_mf_fy_tb)) < Math.PI)) { positive_sep = true; }
                if ((course > az_mf_fy_tb) && (Angles.DegToRad(Math.Abs(course - az_mf_fy_tb)) > Math.PI)) { positive_sep = false; }

                double theta_angle;

                // theta moves the azimuth by atan(y/x) in degrees, subtracting when positive_sep
                // is false and adding when true, then normalizes the result.
                if (!positive_sep) { theta_angle = Angles.Normalize((az_mf_fy_tb - Angles.RadToDeg(Math.Atan(y / x)))); }
                else { theta_angle = Angles.Normalize((az_mf_fy_tb + Angles.RadToDeg(Math.Atan(y / x)))); }
                double delta_lat, delta_long, rumb_df_fy_tb;
                // A direct geodesic from the fly-over point along theta for the length AA =
                // sqrt(x²+y²) gives the new point's coordinates.
                Utils.Geodesy.geo_direct_wgs_84(0.0, fy.latitude.AsDouble(), fy.longitude.AsDouble(), theta_angle, AA, out delta_lat, out delta_long, out rumb_df_fy_tb);
                // The new point belongs to this leg and is listed before the destination.
                FlightPlan.Waypoint d = new Waypoint(null, null, new GPSCoords(delta_lat, true), new GPSCoords(delta_long, false), true, Leg);
                ret.Add(d);
            }

            double resulting_course = 0.0;
            double resulting_distance = 0.0;
            // Calculate the final direct distance and the resulting course.
            fy.Distance(tb, out resulting_course, out resulting_distance);
            ret.Add(tb);
            // Adjust the DF/FO to the correct position; a destination without altitude or speed
            // leaves the origin with those of the fly-over point, which the next sub-leg reads.
            Waypoint end = new Waypoint(tb);
            if (!end.hasTargetAlt) end.altitude = fy.altitude;
            if (!end.hasTargetSpeed) end.speed = fy.speed;
            origin.Uptade(end, FlightData.LegType.Track);
            // Adjust the resulting course, but don't change the context since we
            // can't fly course that we don't have the angle for.
            origin.Course = resulting_course;
            return ret;
        }
    }

    public static class TurnComputation
    {
        /// <summary>
        /// Class-wide logger that reports an unsolvable beta and a zero fly-by distance.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        // Compute, out of the incoming and outgoing courses, the proper value of beta, which is the turn angle.
        public static double ComputeBeta(FlightPlan.Waypoint orig, FlightPlan.Waypoint dest, double incoming_az)
        {
            // Uses the same radius formula as above. alpha is the heading difference, in radians,
            // between the incoming azimuth and the orig-to-dest azimuth, and the geodesic distance
            // between the two points becomes L.
            double bank_angle = Angles.DegToRad(WpGenParameters.Instance.TurnAngle);
            double airspeed = orig.speed.Value;

            double az_mf_fy_tb, rumb_mf_fy_tb, dist_mf_fy_tb;
            Utils.Geodesy.geo_inverse_wgs_84(0.0, orig.latitude.AsDouble(), orig.longitude.AsDouble(), dest.latitude.AsDouble(), dest.longitude.AsDouble(), out az_mf_fy_tb, out rumb_mf_fy_tb, out dist_mf_fy_tb);

            double alpha = Angles.DegToRad(Math.Abs(az_mf_fy_tb - incoming_az));
            if (alpha > Math.PI) alpha = Angles.DegToRad(Angles.Normalize(incoming_az - az_mf_fy_tb));
            if (alpha > Math.PI) alpha = Angles.DegToRad(Angles.Normalize(az_mf_fy_tb - incoming_az));
            
            double r = Math.Pow(airspeed, 2) / (9.8 * Math.Tan(bank_angle));

            return InternalComputeBeta(dist_mf_fy_tb, alpha, r);
        }

        /// <summary>
        /// Works in a plane with the fly-over point at (|R·sin α|, −R·cos α) and the destination at
        /// (L, 0). a, b and c are the quadratic coefficients for the y of the tangent point. The
        /// result is atan(y/(L − x)) in radians, taken from the root with +sqrt.
        /// </summary>
        private static double InternalComputeBeta(double L, double alpha, double R)
        {
            double xFy = Math.Abs(R * Math.Sin(alpha));
            double yFy = -R * (Math.Cos(alpha));
            double xTb = L;
            double yTb = 0.0;

            double a = Math.Pow(xFy, 2) + Math.Pow(yFy, 2) + Math.Pow(xTb, 2) + Math.Pow(yTb, 2) - (2 * xFy * xTb) - (2 * yFy * yTb);
            double b = (-2 * yTb * Math.Pow(R, 2)) - (2 * yFy * Math.Pow(xFy, 2)) - (2 * yFy * Math.Pow(xTb, 2)) - (2 * Math.Pow(yFy, 3)) + (4 * yFy * xFy * xTb) - (2 * yFy * Math.Pow(yTb, 2)) + (2 * yFy * Math.Pow(R, 2)) + (4 * yTb * Math.Pow(yFy, 2));
            double c = Math.Pow(yFy, 4) + Math.Pow(R, 4) + (Math.Pow(xTb, 2) * Math.Pow(yFy, 2)) - (Math.Pow(xTb, 2) * Math.Pow(R, 2)) - (2 * Math.Pow(yFy, 2) * Math.Pow(R, 2)) - (2 * Math.Pow(yFy, 2) * xFy * xTb) + (2 * Math.Pow(R, 2) * yFy * yTb) + (2 * Math.Pow(R, 2) * xFy * xTb) + (Math.Pow(xFy, 2) * Math.Pow(yFy, 2)) + (Math.Pow(yFy, 2) * Math.Pow(yTb, 2)) - (Math.Pow(xFy, 2) * Math.Pow(R, 2)) - (2 * Math.Pow(yFy, 3) * yTb);

            // A negative discriminant is only logged; Math.Sqrt then yields NaN, which carries
            // into the returned value.
            if (Math.Pow(b, 2) - (4 * a * c) < 0)
                log.Error("Beta computation will result in NaN. Flight plan contains unflyable turn.");

            double yTc_a = (-b + Math.Sqrt(Math.Pow(b, 2) - (4 * a * c))) / (2 * a);
            double yTc_b = (-b - Math.Sqrt(Math.Pow(b, 2) - (4 * a * c))) / (2 * a);

            double xTc_a = ((-1 / (xFy - xTb)) * ((yTc_a * yFy) - (yTc_a * yTb) - Math.Pow(xFy, 2) - Math.Pow(yFy, 2) + Math.Pow(R, 2) + (yFy * yTb) + (xFy * xTb)));
            double xTc_b = ((-1 / (xFy - xTb)) * ((yTc_b * yFy) - (yTc_b * yTb) - Math.Pow(xFy, 2) - Math.Pow(yFy, 2) + Math.Pow(R, 2) + (yFy * yTb) + (xFy * xTb)));

            double AA = Math.Atan(yTc_a / (xTb - xTc_a));
            return AA;
        }

        /// <summary>
        /// Computes Fb = speed²·tan((alpha+beta)/2)/(9.8·tan(bank)) + RollFactor·speed. A supplied
        /// beta is in degrees and gets converted; a null beta comes from ComputeBeta, which already
        /// returns radians.
        /// </summary>
        private static double ComputeDistanceGeneric(double course, double airspeed, FlightPlan.Waypoint wp1, FlightPlan.Waypoint wp2, double? beta)
        {
            double bank_angle = Angles.DegToRad(WpGenParameters.Instance.TurnAngle);
            double delta_t = WpGenParameters.Instance.RollFactor;

            if (!beta.HasValue)
                beta = ComputeBeta(wp1, wp2, course);
            else
                beta = Angles.DegToRad(beta.Value);


            double az, rumb, dist;
            Utils.Geodesy.geo_inverse_wgs_84(0.0, wp1.latitude.AsDouble(), wp1.longitude.AsDouble(), wp2.latitude.AsDouble(), wp2.longitude.AsDouble(), out az, out rumb, out dist);

            double alpha = Angles.DegToRad(Math.Abs(course - az));
            if (alpha > Math.PI) alpha = Angles.DegToRad(Angles.Normalize(course - az));
            if (alpha > Math.PI) alpha = Angles.DegToRad(Angles.Normalize(az - course));

            // With speed 100, TurnAngle 45°, RollFactor 2, alpha 90° and beta 0: 10000·tan 45°/9.8
            // + 200 ≈ 1220.4.
            double Fb =
                (Math.Pow(airspeed, 2) *
                Math.Tan((alpha + beta.Value) / 2)) /
                (9.8 * Math.Tan(bank_angle)) +
                (delta_t * airspeed);
            if (Fb == 0.0) log.Warn("Fly-by distance is 0!");
            return Fb;
        }
        // From "Computation of RNAV Leg Distances on Turns"
        public static double ComputeFlybyDistance(double course, double airspeed, FlightPlan.Waypoint wp1, FlightPlan.Waypoint wp2)
        {
            // Beta 0 leaves only alpha in the tangent term: speed²·tan(alpha/2)/(9.8·tan(bank))
            // plus the roll term.
            return ComputeDistanceGeneric(course, airspeed, wp1, wp2, 0.0);
        }

        // From "Implementation of Flyover and Fly-by Turn Performance Constraints"
        public static double ComputeFlybyDisplacement(double course, double airspeed, FlightPlan.Waypoint wp1, FlightPlan.Waypoint wp2, bool knownBeta)
        {
           // knownBeta fixes beta at 30°; otherwise beta is derived from the two waypoints and the
           // course.
           if (knownBeta)
                return ComputeDistanceGeneric(course, airspeed, wp1, wp2, 30.0);
           else
                return ComputeDistanceGeneric(course, airspeed, wp1, wp2, null);
        }


    }
}
