/*
 * Generates the waypoints of a holding leg as a chain of track-to-fix and radius-to-fix sub-legs
 * built with LegFactory. ComputeWaypoints first checks an iteration counter kept on top of the
 * Context stack, pushing or incrementing it on a clone. ActualComputation then runs a direct-to
 * leg toward the fix and picks a parallel, teardrop or direct entry from the turn direction and
 * the angle between the current course and the leg course. It then builds that pattern. Each
 * sub-generator receives origin by ref, so the sub-legs must be computed in order, each starting
 * where the previous one left off. GetNext returns this same leg while iterations remain and pops
 * the counter once they end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlightPlan;
using Utils;

namespace FPManager
{
    public class HFLegWpGen : LegWpGen
    {
        public enum Procedure { Parallel, Teardrop, Direct }

        public HFLegWpGen(Leg l)
            : base(l)
        {
            
        }

        /// <summary>
        /// Returns, in degrees, the angle of the internal tangent between two circles of radius r
        /// whose centres are dist apart. A gap within 10 of 2r is treated as touching circles and
        /// gives 90. A smaller gap has no internal tangent and throws.
        /// </summary>
        private double TangentLineSlope(double dist, double r) {
            if (Math.Abs(dist - 2 * r) < 10) return 90.0;
            if (dist < 2 * r) throw new System.Exception(String.Format("d1 < d2 in leg {0}.", Leg.id));
            var deltaD = dist / 2;
            // With m = √(d²−r²) the law of cosines reduces to cos φ = m/d. For example, dist 4000
            // and r 1000 give d 2000, m ≈ 1732 and φ = 30°.
            var m = Math.Sqrt(Math.Abs(Math.Pow(deltaD,2)-Math.Pow(r,2)));
            var angleApart = Math.Pow(r, 2) - Math.Pow(m, 2) - Math.Pow(deltaD, 2);
            var deltaPhi = Math.Acos(angleApart / (-2 * m * deltaD));

            deltaPhi = Angles.RadToDeg(deltaPhi);
            return deltaPhi;
        }

        public Procedure ProcedureType (FlightData origin) {
            var l = Leg as HFLeg;
            var course = origin.Course;
            // For example, a right-hand hold with an angular distance of 200 falls in (180,290)
            // and is entered Parallel, while 300 gives Direct.
            var leg_course = Angles.Distance(l.course, course);
            log.DebugFormat("entry procedure? fp course {0} leg course {1} angular dist {2}", 
                            course, l.course, leg_course);
            if (l.direction == Leg.TurnDir.Right) {
                if (leg_course > 110.0 && leg_course <= 180.0) return Procedure.Teardrop;
                else if (leg_course > 180.0 && leg_course < 290.0) return Procedure.Parallel;
                else return Procedure.Direct; 
            } else {
                if (leg_course > 70.0 && leg_course < 180.0) return Procedure.Parallel;
                else if (leg_course >= 180.0 && leg_course <= 250) return Procedure.Teardrop;
                else return Procedure.Direct;
            }
        }

        private List<Waypoint> ComputeParallel(ref Context context, ref FlightData origin) {
            var l = Leg as HFLeg;
            var A = new Waypoint(l.destination);
            if (!A.hasTargetAlt) A.altitude = origin.WP.altitude;
            if (!A.hasTargetSpeed) A.speed = origin.WP.speed;
            // B is the far end of the inbound straight, length − 2·radius back along the
            // reciprocal of the leg course; the first sub-leg flies straight from origin to it.
            var B = new Waypoint(A);
            B.Move(l.course + 180, l.length - 2 * l.radius);
            
            var tf_l = new TFLeg(l.stage, l.id, B, null, null, l.emergency);
            var lwpgen = LegFactory.GetGeneratorLeg(tf_l);
            var waypoints = lwpgen.ComputeWaypoints(ref context, ref origin);

            bool turn_cw = (l.direction == Leg.TurnDir.Right);
            double deltaCourse;

            // F is the turn centre beside B, offset one radius toward the turn side.
            var F = new Waypoint(B);
            if (turn_cw) F.Move(l.course + 90, l.radius);
            else F.Move(l.course - 90, l.radius);
            double tlatitude, tlongitude, talt;
            // The two circle centres lie length − 2·radius apart, so TangentLineSlope throws
            // unless that gap is at least 2·radius − 10. For example, length 6000 and radius 1000
            // give a gap of 4000 and alpha 30°.
            var alpha = TangentLineSlope(l.length - 2 * l.radius, l.radius); 
            if (turn_cw) deltaCourse = l.course + 90 - alpha;
            else deltaCourse = l.course - 90 + alpha;

            
            Geodesy.geo_direct_wgs_84(0.0, F.latitude.AsDouble(), F.longitude.AsDouble(),
                                      deltaCourse, l.radius, out tlatitude, out tlongitude, out talt);
            Waypoint E = new Waypoint(null, null, new GPSCoords(tlatitude,true), 
                                      new GPSCoords(tlongitude,false), A.flyOver, l);
            // The arc around the circle beside B is flown opposite to the hold's turn direction.
            var rf_l = new RFLeg(l.stage, l.id, E, null, null,
                                 l.emergency, F.latitude, F.longitude, Leg.TurnDirInverse(l.direction));
            waypoints.AddRange(LegFactory.GetGeneratorLeg(rf_l).ComputeWaypoints(ref context, ref origin));
            
            // The second circle is centred beside the fix A. Its tangent point ends the straight
            // back toward A, after which an arc in the hold direction ends on A.
            F = new Waypoint(A);
            if (l.direction == Leg.TurnDir.Right) F.Move(l.course + 90, l.radius);
            else F.Move(l.course - 90, l.radius);
            // For a right turn the tangent point lies at course − 90 − alpha from this centre,
            // mirroring the first circle's course + 90 − alpha.
            if (turn_cw) deltaCourse = l.course - 90 - alpha;
            else deltaCourse = l.course + 90 + alpha; 
            Geodesy.geo_direct_wgs_84(0.0, F.latitude.AsDouble(), F.longitude.AsDouble(),
                          deltaCourse, l.radius, out tlatitude, out tlongitude, out talt);           
            B = new Waypoint(null, null, new GPSCoords(tlatitude, true),
                                      new GPSCoords(tlongitude, false), A.flyOver, l);
            tf_l = new TFLeg(l.stage, l.id, B, null, null, l.emergency);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(tf_l).ComputeWaypoints(ref context, ref origin));

            rf_l = new RFLeg(l.stage, l.id, A, null, null,
                                 l.emergency, F.latitude, F.longitude, l.direction);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(rf_l).ComputeWaypoints(ref context, ref origin));

            return waypoints;
        }

        private List<Waypoint> ComputeTeardrop(ref Context context, ref FlightData origin) {
            var l = Leg as HFLeg;
            Waypoint A = new Waypoint(l.destination);
            if (!A.hasTargetAlt) A.altitude = origin.WP.altitude; 
            if (!A.hasTargetSpeed) A.speed = origin.WP.speed;

            bool turn_cw = (l.direction == Leg.TurnDir.Right);
            // Teardrop starts with an arc, opposite to the hold direction, around the circle
            // beside A.
            Waypoint F = new Waypoint(A);
            if (turn_cw) F.Move(l.course + 90, l.radius);
            else F.Move(l.course - 90, l.radius);

            double tlatitude, tlongitude, talt;
            var alpha = TangentLineSlope(l.length - 2 * l.radius, l.radius);
            double deltaCourse;

            if (turn_cw) deltaCourse = l.course - 90 - alpha;
            else deltaCourse = l.course + 90 + alpha; 
            Geodesy.geo_direct_wgs_84(0.0, F.latitude.AsDouble(), F.longitude.AsDouble(),
                                    deltaCourse, l.radius, out tlatitude, out tlongitude, out talt);
            Waypoint C = new Waypoint(null, null, new GPSCoords(tlatitude, true),
                                      new GPSCoords(tlongitude, false), A.flyOver, l);

            var rf_l = new RFLeg(l.stage, l.id, C, null, null, l.emergency, 
                                 F.latitude, F.longitude, Leg.TurnDirInverse(l.direction));
            var legpgen = LegFactory.GetGeneratorLeg(rf_l);
            var waypoints = legpgen.ComputeWaypoints(ref context, ref origin);

            // The first arc's waypoints are already generated, so F can now be shifted to the
            // centre of the far circle.
            F.Move(l.course + 180, l.length - 2 * l.radius);
            
            if (turn_cw) deltaCourse = l.course + 90 - alpha;
            else deltaCourse = l.course - 90 + alpha; 
            Geodesy.geo_direct_wgs_84(0.0, F.latitude.AsDouble(), F.longitude.AsDouble(),
                                      deltaCourse, l.radius, out tlatitude, out tlongitude, out talt);
            Waypoint D = new Waypoint(null, null, new GPSCoords(tlatitude, true),
                                      new GPSCoords(tlongitude, false), A.flyOver, l);

            var tf_l = new TFLeg(l.stage, l.id, D, null, null, l.emergency);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(tf_l).ComputeWaypoints(ref context, ref origin));

            // C is reused as the far end of the inbound straight, where the arc around the far
            // centre ends before the final TF to A.
            C = new Waypoint(A);
            C.Move(l.course + 180, l.length - 2 * l.radius);
            rf_l = new RFLeg(l.stage, l.id, C, null, null,
                                 l.emergency, F.latitude, F.longitude, l.direction);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(rf_l).ComputeWaypoints(ref context, ref origin));

            tf_l = new TFLeg(l.stage, l.id, A, null, null,
                                 l.emergency);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(tf_l).ComputeWaypoints(ref context, ref origin));
            
            return waypoints;
        }

        private List<Waypoint> ComputeDirect(ref Context context, ref FlightData origin) {
            var l = Leg as HFLeg;
            Waypoint A = new Waypoint(l.destination);
            // are destination altitude and speed known?
            if (!A.hasTargetAlt) A.altitude = origin.WP.altitude;
            if (!A.hasTargetSpeed) A.speed = origin.WP.speed;

            Waypoint E = new Waypoint(A);
            Waypoint F = new Waypoint(A);
            // F correspond to turning circle center
            if (l.direction == Leg.TurnDir.Right) {
                F.Move(l.course + 90, l.radius);
                // E, two radii toward the turn side, is the point of the circle around F opposite
                // A; the first arc ends there.
                E.Move(l.course + 90, l.radius * 2);
            } else {
                F.Move(l.course - 90, l.radius);
                E.Move(l.course - 90, l.radius * 2);
            }

            GPSCoords tcenter_lat = F.latitude;
            GPSCoords tcenter_long = F.longitude;
            log.DebugFormat("HF direct procedure, turn center: {0} {1} direction: {2} ", 
                tcenter_lat.AsDouble(), tcenter_long.AsDouble(), l.direction);

            var rf_l = new RFLeg(l.stage, l.id, new Waypoint(E), null, null, 
                                 l.emergency, tcenter_lat, tcenter_long, l.direction);
            List<Waypoint> waypoints = LegFactory.GetGeneratorLeg(rf_l).ComputeWaypoints(ref context, ref origin);
            log.Debug("1) rf " + waypoints.ToString());

            // Moving E back along the reciprocal by length − 2·radius gives the end of the
            // outbound straight.
            E.Move(l.course + 180,l.length - 2 * l.radius);

            var tf_l = new TFLeg(l.stage, l.id, new Waypoint(E), null, null, l.emergency);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(tf_l).ComputeWaypoints(ref context, ref origin));
            log.Debug("2) tf " + waypoints.ToString());

            // the waypoint E next moves to A  and becomes C / S
            E = new Waypoint(A);
            E.Move(l.course + 180, l.length - 2 * l.radius);
            // This turn centre comes from RFLegWpGen.ComputeTurnCenter with the current origin
            // rather than from an offset of A.
            RFLegWpGen.ComputeTurnCenter(origin,E.latitude,E.longitude,l.radius,l.direction,out tcenter_lat,out tcenter_long);
            var rf_l3 = new RFLeg(l.stage, l.id, E, null, null, 
                                 l.emergency, tcenter_lat, tcenter_long, l.direction);

            waypoints.AddRange(LegFactory.GetGeneratorLeg(rf_l3).ComputeWaypoints(ref context, ref origin));
            log.Debug("3) rf " + waypoints.ToString());

            var tf_final_l = new TFLeg(l.stage, l.id, A, null, null,
                     l.emergency);
            waypoints.AddRange(LegFactory.GetGeneratorLeg(tf_final_l).ComputeWaypoints(ref context, ref origin));
            log.Debug("4) tf " + waypoints.ToString());
            
            return waypoints;
        }

        private List<Waypoint> ActualComputation(ref Context context, ref FlightData origin) {
            var l = Leg as HFLeg;
            // we need this here to keep track of fly-over conditions and next leg <-chart as single chart may not be enough
            var df_l = new DFLeg(l.stage, l.id, new Waypoint(Leg.destination), null, null, l.emergency);
           LegFactory.GetGeneratorLeg(df_l).ComputeWaypoints(ref context, ref origin);
            var type = ProcedureType(origin);
            log.Info(String.Format("Procedure: {0}", type));
            switch(type) {
                case Procedure.Parallel:
                    return ComputeParallel(ref context, ref origin);
                case Procedure.Teardrop:
                    return ComputeTeardrop(ref context, ref origin);
                default:
                    return ComputeDirect(ref context, ref origin); // just to be sure
            }
        }

        // a context count is 1 when H pattern is executed for the first time
        // a repeat happens whenever context count is greater than 1
        private bool HasPendingIterations(Context context) {
            var l = Leg as HFLeg;
            int iter_cnt = 0;
            // Count equal to Depth means no counter has been pushed yet, which is reported as -1.
            // Otherwise Pop then Push reads the top counter without removing it.
            if (context.Count == Leg.Depth) iter_cnt = -1;
            else { 
                iter_cnt = context.Pop();
                context.Push(iter_cnt);
            }

            bool bAutoMode = true;

            // A condition with a result overrides the default: zero stops repeating, and non-zero
            // repeats up to the bound.
            if (l.cond != null && l.cond.HasResult()) {
                bAutoMode = (l.cond.GetResult() != 0);
                log.DebugFormat("Result from evaluating condition: repeat {0}", bAutoMode);
            }

            log.DebugFormat("iter_cnt={0} upperBound={1} result={2}", iter_cnt, l.upperBound, bAutoMode && iter_cnt < (l.upperBound - 1));
            // With upperBound 3 the counters seen are -1, 0 and 1 (true) and then 2 (false),
            // giving three iterations; upperBound 1 gives one.
            if (bAutoMode && iter_cnt < (l.upperBound - 1))
                return true; 

            return false;
        }

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin) {
            var l = Leg as HFLeg;
            if (HasPendingIterations(context)) {
                // the very first iteration is the one that starts the sequence and the HF leg
                // we must create separate contexts in-between iterations of the holding procedure
                if (context.Count == l.Depth) { // no SUB legs
                    // Push and Pop act on a clone, and the ref parameter hands that clone back to
                    // the caller.
                    context = context.Clone() as Context;
                    context.Push(0); 
                } else {
                    context = context.Clone() as Context;
                    var cnt = context.Pop();
                    context.Push(++cnt);
                }
                return ActualComputation(ref context, ref origin);
            }
            else return new List<Waypoint>();
        }

        public override Leg GetNext(ref Context context, bool ignore_parent = false) {
            var l = Leg as HFLeg;
            // there are pending iterations so return self without modifying context
            if (HasPendingIterations(context)) {
                // Context is left unchanged here; the counter advances only in ComputeWaypoints.
                return Leg;
            } else {
                // The counter exists only when Count exceeds Depth. It is popped on a clone before
                // the base class finds the following leg.
                if (context.Count > l.Depth) {
                    context = context.Clone() as Context;
                    context.Pop(); // used in any case
                }
            }
            // The caller's ignore_parent is not forwarded; false is always passed.
            return base.GetNext(ref context, false);
        }
    }
}
