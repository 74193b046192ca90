/*
 * Holds the last reached waypoint and the course flown into it, and advances both as new waypoints
 * are emitted. Uptade ignores points within MinWpDist. Otherwise it takes the geodesic azimuth to
 * the new point as the course. For Direct legs it instead offsets that azimuth by a turn angle, on
 * the side given by the current course.
 */
using System;
using System.Reflection;
using Utils;

namespace FPManager
{
	public class FlightData
    {
        public enum LegType { Direct, Track, Other };
        private static readonly log4net.ILog log =
                                log4net.LogManager.GetLogger(System.Reflection.MethodBase.
                                                             GetCurrentMethod().DeclaringType);

        private double course;
        private FlightPlan.Waypoint wp;
        public double Course {
            get {
                return course;
            }
            set {
                course = value;
            }
        }

        public FlightPlan.Waypoint WP {
            get {
                return wp;
            }
            set {
                wp = value;
            }
        }

        public FlightData()
        {
        }

        /// <summary>
        /// Copies the waypoint so a generator can advance the copy without moving the original.
        /// </summary>
        public FlightData(FlightData fd)
        {
            Course = fd.Course;
            WP = new FlightPlan.Waypoint (fd.WP);
        }

        public void Uptade(FlightPlan.Waypoint dest, LegType ltype)
        {
            // A point that is too close changes neither course nor WP, so the next call still
            // measures from the older point.
            if (WP.Distance (dest) > WpGenParameters.Instance.MinWpDist) {
                if (ltype == LegType.Track || ltype == LegType.Other) {
					double geo_dist, reverse;
					Geodesy.geo_inverse_wgs_84 (0, WP.latitude.AsDouble (),
                                                WP.longitude.AsDouble (),
                                                dest.latitude.AsDouble (), dest.longitude.AsDouble (),
                                                out course, out geo_dist, out reverse);
                } else {
					double geo_dist, reverse, unused;
                    // Here the first output, the azimuth from WP to dest, goes into reverse, while
                    // course still holds the incoming course.
                    Geodesy.geo_inverse_wgs_84 (0,
                                                WP.latitude.AsDouble (), WP.longitude.AsDouble (),
                                                dest.latitude.AsDouble (), dest.longitude.AsDouble (),
                                                out reverse, out geo_dist, out unused);
                    /*Course is in degrees*/
                    log.DebugFormat("initial: {0} {1} final {2} {3} speed {4} course {5}", 
                                    WP.latitude.AsDouble (), WP.longitude.AsDouble (),
                                    dest.latitude.AsDouble (), dest.longitude.AsDouble (),
                                    WP.speed, course);

                    double beta = TurnComputation.ComputeBeta (WP, dest, course); // Radians
                    bool clock_wise = false;

                    // The four tests pick the turn side from the difference, wrapping at 180
                    // degrees. Course 10 with bearing 90 differ by 80 and course is smaller, so
                    // not clockwise. Course 350 with bearing 10 differ by 340 and course is
                    // larger, so also not clockwise. Equal values, or a difference of exactly 180,
                    // match no test and leave it false.
                    if ((course < reverse) &&
                        (Angles.DegToRad (Math.Abs (course - reverse)) < Math.PI))
                        clock_wise = false;
                    if ((course < reverse) &&
                        (Angles.DegToRad (Math.Abs (course - reverse)) > Math.PI))
                        clock_wise = true;
                    if ((course > reverse) &&
                        (Angles.DegToRad (Math.Abs (course - reverse)) < Math.PI))
                        clock_wise = true;
                    if ((course > reverse) &&
                        (Angles.DegToRad (Math.Abs (course - reverse)) > Math.PI))
                        clock_wise = false;

                    // The new course is the bearing rotated by beta toward the turn side; for
                    // example, bearing 90 and beta 10 degrees give 100 when the turn is not
                    // clockwise.
                    if (!clock_wise)
                        course = Angles.Normalize (reverse + Angles.RadToDeg (beta));
                    else
                        course = Angles.Normalize (reverse - Angles.RadToDeg (beta));
                }

                // WP now holds the point just reached, so the next call measures from it.
                WP = dest;
            }
        }
    }
}
