/*
 * Computes course and distance between two positions and parses hemisphere-prefixed coordinate
 * text. CourseAndDistance works on a sphere from radian inputs and turns the central angle into
 * meters through the nautical mile. SGCourseAndDistance takes degrees and passes them to
 * geo_inverse_wgs_84, an iterative ellipsoid solver whose pole and antipode cases call itself and
 * borrow Geodesy.M0. StringToGPSCoord turns text such as "S 33 52" into signed decimal degrees.
 * Each method reads only its arguments and constants, so calls need no particular order.
 */
using System;

namespace AP04_Gateway
{
    class FCSGCalc
    {
        private UnitConverter convert = new UnitConverter();

        private const double EQURAD = 6378137;
        private const double iFLATTENING = 298.257223563;

        private const double SGD_PI = 3.14159265358979323846;
        private const double GEOD_INV_PI = 3.14159265358979323846;

        public FCSGCalc()
        {
        }

        /// <summary>
        /// Pins v into -1..1 before Math.Acos, which returns NaN outside that range; rounding can
        /// push a computed cosine just past 1.
        /// </summary>
        private static double ClampUnit(double v)
        {
            return Math.Max(-1.0, Math.Min(1.0, v));
        }


        /// <summary>
        /// Takes both positions in radians. course comes back in degrees, 0 up to 360 clockwise
        /// from north, and dist comes back in meters.
        /// </summary>
        public void CourseAndDistance(double cur_lat_rad, double cur_lon_rad, double target_lat, double target_lon, out double course, out double dist)
        {
            // The spherical law of cosines gives the central angle. For coincident points angle is
            // 0 and course is reported as 0.
            double angle = Math.Acos(ClampUnit(Math.Sin(cur_lat_rad) * Math.Sin(target_lat) + Math.Cos(cur_lat_rad) * Math.Cos(target_lat) * Math.Cos(cur_lon_rad - target_lon)));
            // Despite its name this is the angle in arcminutes (radians × 10800 / π). For example,
            // 0.01 rad gives about 34.38, and at 1852 m per arcminute dist is about 63,667 m.
            double angle_deg = angle * 180.0 * 60.0 / SGD_PI;

            dist = angle_deg * 1852.0;

            if (angle == 0.0)
            {
                course = 0.0;
                return;
            }

            double dif_lon = target_lon - cur_lon_rad;
            double temp = Math.Sin(dif_lon);

            double a;

            // The sign of the longitude difference picks the half circle. A non-negative sine (target
            // to the east) keeps the Acos result in 0..180 degrees; otherwise it is mirrored into 180..360.
            // 57.29577951308232 is 180/π.
            if (temp >= 0.0)
            {
                // Solves the spherical cosine rule for the angle at the current position. Example:
                // start at latitude 0, longitude 0, with the target at latitude 0 and 1 rad east;
                // the numerator is 0, so Acos gives 90°.
                a = Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(angle)) / (Math.Sin(angle) * Math.Cos(cur_lat_rad))));
                course = a * 57.29577951308232;
            }
            else
            {
                // A westward target whose Acos angle is 90° therefore reports 270°.
                a = 2 * Math.PI - Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(angle)) / (Math.Sin(angle) * Math.Cos(cur_lat_rad))));
                course = a * 57.29577951308232;
            }
        }

        /// <summary>
        /// Expects "H D M", where H is one of N, S, E or W, D is one to three characters of degrees
        /// and M is one or two characters of minutes. Returns 0 and puts polarity × (D + M/60) in
        /// val, or returns -1 with val left at 0.
        /// </summary>
        public int StringToGPSCoord(string s, out double val)
        {
            val = 0.0;

            // A string is rejected here when its first character is none of N, S, E, W or
            // its second is not a space. Only N and E give positive polarity. Strings shorter than
            // two characters throw rather than return -1.
            if ((s[0] != 'N' && s[0] != 'S' && s[0] != 'E' && s[0] != 'W') || s[1] != ' ')
            {
                return -1;
            }
            else
            {
                int polarity = ((s[0] == 'N' || s[0] == 'E') ? 1 : -1);
                s = s.Substring(2);

                // Without a second space k is -1 and the string is rejected.
                int k = s.IndexOf(' ');

                if (k < 0 || k > 3)
                {
                    return -1;
                }
                else
                {
                    string str = s.Substring(0, k);

                    double first;

                    try
                    {
                        first = Convert.ToDouble(str);
                    }
                    catch (InvalidCastException)
                    {
                        return -1;
                    }
                    catch (FormatException)
                    {
                        return -1;
                    }
                    s = s.Substring(k + 1);

                    if (s.Length > 2)
                    {
                        return -1;
                    }
                    else
                    {
                        str = s.Substring(0, s.Length);

                        double last;

                        try
                        {
                            last = Convert.ToDouble(str);
                        }
                        catch (InvalidCastException)
                        {
                            return -1;
                        }
                        catch (FormatException)
                        {
                            return -1;
                        }

                        // Example: "W 122 15" gives -1 × (122 + 15/60) = -122.25.
                        val = polarity * (first + last / 60.0);

                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Takes degrees and returns the forward azimuth as course and the geodesic length in
        /// meters as dist. The back azimuth and the solver's return code are discarded, so a solve
        /// that gives up yields 0 for both.
        /// </summary>
        public void SGCourseAndDistance(double cur_lat, double cur_lon, double cur_alt, double target_lat, double target_lon,
                               out double course, out double dist)
        {
            double res;

            geo_inverse_wgs_84(cur_alt, cur_lat, cur_lon, target_lat, target_lon, out course, out res, out dist);
        }

        /// <summary>
        /// Uses the same conventions as Geodesy.geo_inverse_wgs_84: inputs are in degrees, az2 is
        /// the bearing from point 2 back to point 1, and the return is 0 on success or the pass
        /// count when the loop gives up.
        /// </summary>
        public int geo_inverse_wgs_84(double alt, double lat1, double lon1, double lat2, double lon2, out double az1,
                               out double az2, out double s)
        {
            double GeodesicMajorRadius;
            double GeodesicFlattening;

            double tu1, tu2, cu1, su1, cu2, x, sx, cx, sy, cy, y;
            double sa, c2a, cz, e, c, u2;
            double EPS = 0.0000000001;

            int iter;

            iter = 0;

            GeodesicMajorRadius = EQURAD;
            GeodesicFlattening = iFLATTENING;

            double glat1 = lat1;
            double glon1 = lon1;
            double glat2 = lat2;
            double glon2 = lon2;

            double D2R = 0.017453292519943295;

            double f = ((GeodesicFlattening > 0.0) ? (1.0 / GeodesicFlattening) : 0);
            double r = (1.0 - f) * GeodesicMajorRadius;
            double phi1 = glat1 * D2R;
            double lam1 = glon1 * D2R;
            double sinphi1 = Math.Sin(phi1);
            double cosphi1 = Math.Cos(phi1);
            double phi2 = glat2 * D2R;
            double lam2 = glon2 * D2R;
            double sinphi2 = Math.Sin(phi2);
            double cosphi2 = Math.Cos(phi2);

            s = az1 = az2 = 0.0;

            // Coincident points, or two points at the same pole, return zeros.
            if ((Math.Abs(glat1 - glat2) < EPS) && ((Math.Abs(glon1 - glon2) < EPS) || (Math.Abs(Math.Abs(glat1) - 90.0) < EPS)))
            {
                az1 = 0.0;
                az2 = 0.0;
                s = 0.0;

                return 0;
            }
            else if (Math.Abs(cosphi1) < EPS)
            {
                if (Math.Abs(cosphi2) < EPS)
                {
                    // Pole to the other pole: half a meridian.
                    s = 2 * GeodesicMajorRadius * Geodesy.M0(f * (2 - f));
                    az1 = glat1 > 0 ? 180.0 : 0.0;
                    az2 = glat1 > 0 ? 0.0 : 180.0;
                    return 0;
                }
                // Swapping the endpoints sends the call into the point-2-at-pole branch; swapping
                // the azimuths back restores the original direction.
                geo_inverse_wgs_84(alt, glat2, glon2, glat1, glon1, out az1, out az2, out s);

                double temp = az1;
                az1 = az2;
                az2 = temp;

                return 0;
            }
            else if (Math.Abs(cosphi2) < EPS) // lat 90
            {
                c = glon1 + 180.0;

                // Measures to the point at the same latitude 180° of longitude away, a path across
                // a pole, and keeps half of it. For example, 45° N 10° E is measured to 45° N 190°
                // E.
                geo_inverse_wgs_84(alt, glat1, glon1, glat1, c, out az1, out az2, out s);

                s = s / 2;
                az2 = az1 + 180.0;

                if (az2 > 360.0) az2 = az2 - 360.0;

                return 0;
            }
            else if ((Math.Abs(Math.Abs(glon1 - glon2) - 180.0) < EPS) && (Math.Abs(glat1 + glat2) < EPS))
            {
                double s1;
                double s2;

                if (Math.Abs(glat1) < EPS)
                {
                    // Both on the equator: the shortest path runs along a meridian over a pole.
                    s = 2 * GeodesicMajorRadius * Geodesy.M0(f * (2 - f));
                    return 0;
                }

                geo_inverse_wgs_84(alt, glat1, glon1, glat1, glon2, out az1, out az2, out s1);
                // Exact antipodes off the equator: s adds the leg from point 1 to (lat1, lon2) and
                // the leg along the lon2 meridian from point 2 to lat1. Both azimuths come from
                // the second leg.
                geo_inverse_wgs_84(alt, glat2, glon2, glat1, glon2, out az1, out az2, out s2);

                az2 = az1;

                s = s1 + s2;

                return 0;
            }
            else
            {
                double dlon = lam2 - lam1;
                y = dlon;

                tu1 = (1.0 - f) * Math.Sin(phi1) / cosphi1;
                cu1 = 1.0 / Math.Sqrt(1.0 + tu1 * tu1);
                su1 = tu1 * cu1;

                tu2 = (1.0 - f) * sinphi2 / cosphi2;
                cu2 = 1.0 / Math.Sqrt(1.0 + tu2 * tu2);

                double su2 = tu2 * cu2;

                double tmp;

                // Refines y, the longitude on the auxiliary sphere. In the loop, x is sin σ, cx is
                // cos σ, sx is the arc σ, sa is sin α, c2a is cos²α and cz is cos 2σm.
                do
                {
                    sy = Math.Sin(y);
                    cy = Math.Cos(y);

                    x = Math.Sqrt(cu2 * cu2 * sy * sy + (cu1 * su2 - su1 * cu2 * cy) * (cu1 * su2 - su1 * cu2 * cy));
                    cx = su1 * su2 + cu1 * cu2 * cy;

                    sx = Math.Atan2(x, cx);

                    sa = cu1 * cu2 * sy / x;
                    c2a = 1.0 - sa * sa;
                    cz = (su1 != 0.0 && su2 != 0.0) ? cx - 2.0 * su1 * su2 / c2a : cx;

                    e = f * c2a * (4.0 + f * (4.0 - 3.0 * c2a)) / 16.0;

                    tmp = y;

                    y = dlon + (1 - e) * f * sa * (sx + e * x * (cz + e * cx * (-1 + 2 * cz * cz)));

                    // Gives up once more than 50 passes have run; the count is returned with az1,
                    // az2 and s still 0.
                    if (iter++ > 50)
                    {
                        // iter is compared before it is incremented from 0, so the 52nd pass
                        // returns 52.
                        return iter;
                    }
                }
                while (Math.Abs(tmp - y) > EPS);

                u2 = c2a * (GeodesicMajorRadius * GeodesicMajorRadius - r * r) / (r * r);

                double aa1 = -cu1 * sy;
                double bb1 = su1 * cu2 - cu1 * su2 * cy;

                az2 = Math.Atan2(aa1, bb1) / D2R;

                // Snapping near-zero angles to 0 keeps a tiny negative value from wrapping to
                // almost 360.
                if (Math.Abs(az2) < EPS) az2 = 0.0;

                if (az2 < 0) az2 = az2 + 360;

                aa1 = cu2 * sy;
                bb1 = cu1 * su2 - su1 * cu2 * cy;

                az1 = Math.Atan2(aa1, bb1) / D2R;

                if (Math.Abs(az1) < EPS) az1 = 0.0;
                if (az1 < 0) az1 = az1 + 360;

                // c and cu1 are reused here as the distance series coefficients. cu1's earlier
                // value is no longer read because both azimuths were computed above, so these
                // lines must stay after them.
                c = 1.0 + u2 * (4096.0 + u2 * (-768 + u2 * (320 - 175 * u2))) / 16384;
                cu1 = u2 * (256.0 + u2 * (-128 + u2 * (74 - 47 * u2))) / 1024.0;

                s = r * c * (sx - cu1 * x * (cz + cu1 / 4.0 * (cx * (-1.0 + 2.0 * cz * cz) -
                    cu1 * cz * (-3.0 + 4.0 * x * x) * (-3.0 + 4.0 * cz * cz)
                    / 6.0)));

                return 0;
            }
        }
    }
}
