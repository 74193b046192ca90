using System;
using USAL;


namespace VirtualAutopilot.FlightGear
{
    /// <summary>
    /// Class to make a SimGear Calculation
    /// </summary>
    class FCSGCalc
    {
        /// <summary>
        /// Kept as a field but not used by any method of this class.
        /// </summary>
        private UnitConverter convert = new UnitConverter();

        /// <summary>
        /// Constructor
        /// </summary>
        public FCSGCalc()
        {}

        private static double ClampUnit(double v)
        {
            return Math.Max(-1.0, Math.Min(1.0, v));
        }


        /// <summary>
        /// Calculates the course and the distance of the first 2 waypoints
        /// </summary>
        /// <param name="cur_lat_rad"></param>
        /// <param name="cur_lon_rad"></param>
        /// <param name="target_lat"></param>
        /// <param name="target_lon"></param>
        /// <param name="course"></param>
        /// <param name="dist"></param>
        public void CourseAndDistance(double cur_lat_rad, double cur_lon_rad, double target_lat, double target_lon, out double course, out double dist)
        {
            // Spherical law of cosines: a is the central angle in radians between the points, and
            // all four inputs must already be radians.
            double a = Math.Acos(ClampUnit(Math.Sin(cur_lat_rad) * Math.Sin(target_lat) + Math.Cos(cur_lat_rad) * Math.Cos(target_lat) * Math.Cos(cur_lon_rad - target_lon)));
            // One arc-minute of great circle is one nautical mile. Example: a = 0.01 rad is
            // 0.573°, which is 34.38 NM.
            double distNM = a * 180.0 * 60.0 / Math.PI;
            // 1852 m per nautical mile, so dist is in meters. The 34.38 NM example gives about
            // 63,667 m.
            dist = distNM * 1852;

            // Coincident points have no course; it is reported as 0.
            if (a == 0.0)
            {
                course = 0.0;
                return;
            }

            // determine the course to fly
            double target_lon2 = target_lon-cur_lon_rad;
            // The sign of sin(dLon) picks the half-circle: b >= 0 keeps the acos result (0..180°),
            // otherwise it is reflected to 360° − T.
            double b = Math.Sin(target_lon2);
            double T, C;

            if (b >= 0)
            {
                C = Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(a)) / (Math.Sin(a) * Math.Cos(cur_lat_rad))));
                course = C * 180.0 / Math.PI;
            }
            else 
            {
                T = Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(a)) / (Math.Sin(a) * Math.Cos(cur_lat_rad))));
                // 360° is written in radians so the subtraction stays in radians until the final
                // conversion.
                C = 360.0 * Math.PI / 180.0 - T;
                course = C * 180.0 / Math.PI;
            }

        }

        /// <summary>
        /// Converts coordenates in string format to a double format
        /// </summary>
        /// <param name="s"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public int StringToGPSCoord(string s, out double val)
        {
            double cont = 0;
            val = 0;

            // Expected text is a hemisphere letter, a space, degrees, a space and minutes, e.g. "S
            // 41 30". Returns 0 on success and -1 when rejected.
            if ((s[0] != 'N' && s[0] != 'S' && s[0] != 'E' && s[0] != 'W') || s[1] != ' ')
                return -1;

            // N and E give a positive sign, every other letter a negative one.
            if (s[0] == 'N' || s[0] == 'E')
                cont = 1;
            else
                cont = -1;

            // Drops the hemisphere letter and its separating space.
            s = s.Substring(2);

            int ind = s.IndexOf(' ');
            // The degrees field may be at most three characters, enough for 0..180.
            if (ind > 3 || ind < 0)
                return -1;

            string local = s.Substring(0, ind);

            double dec;
            try
            {
                dec = Convert.ToDouble(local);
            }
            catch (FormatException)
            {
                return -1;
            }

            s = s.Substring(ind + 1);
            // The minutes field may be at most two characters.
            if (s.Length > 2)
                return -1;

            local = s.Substring(0, s.Length);

            double mm;
            try
            {
                mm = Convert.ToDouble(local);
            }
            catch (FormatException)
            {
                return -1;
            }


            // Example: "S 41 30" gives -1 × (41 + 30/60) = -41.5 degrees.
            val = cont * (dec + mm / 60);
            return 0;

        }

        /// <summary>
        /// Calculates the course and the distance of the first 2 waypoints
        /// </summary>
        /// <param name="cur_lat"></param>
        /// <param name="cur_lon"></param>
        /// <param name="cur_alt"></param>
        /// <param name="target_lat"></param>
        /// <param name="target_lon"></param>
        /// <param name="course"></param>
        /// <param name="dist"></param>
        public void SGCourseAndDistance(double cur_lat, double cur_lon, double cur_alt, double target_lat, double target_lon, out double course, out double dist)
        {
            double ret;

            // Inputs are degrees and the reverse azimuth is dropped. If the iteration does not
            // converge, course and dist stay 0.
            geo_inverse_wgs_84(cur_alt, cur_lat, cur_lon, target_lat, target_lon, out course, out ret, out dist);
        }

        /// <summary>
        /// Calculates the distance and the azimuth between two lat/lon pairs on the specified ellipse.
        /// 
        ///    lat1, lon1     = first point latitude, longitude in degrees
        ///    lat2, lon2     = second point latitude, longitude in degrees
        ///    az1            = azimuth/heading at first point to second position
        ///    az2            = azimuth/heading at second point reverse azimuth-> back to first position
        ///    s              = distance in meters, both, first and second point.
        /// </summary>
        /// <param name="alt"></param>
        /// <param name="lat1"></param>
        /// <param name="lon1"></param>
        /// <param name="lat2"></param>
        /// <param name="lon2"></param>
        /// <param name="az1"></param>
        /// <param name="az2"></param>
        /// <param name="s"></param>
        /// <returns>0 on success, the iteration count if the iteration did not converge</returns>
        public int geo_inverse_wgs_84( double alt, double lat1,   double lon1,   double lat2,  double lon2, 
                                out double az1, out double az2,  out double s )
        {
            // Iterative inverse solution on the WGS84 ellipsoid. alt is passed through to
            // recursive calls but never enters the result.
            double a = EQURAD;                  // ellipse
            double rf = iFLATTENING;
            int iter = 0;
            double dtr = Math.PI / 180.0;       // degrees to radians
            double testv = 1.0E-10;             // tests
            // A non-positive inverse flattening makes f = 0, which reduces the ellipsoid to a
            // sphere.
            double f = (rf > 0.0 ? 1.0 / rf : 0.0);
            // b = 6378137 × (1 − 1/298.257223563), about 6356752.3 m.
            double b = a * (1.0 - f);           // smaller ellipse's half-axis

            double phi1 = lat1 * dtr, lam1 = lon1 * dtr;
            double sinphi1 = Math.Sin(phi1), cosphi1 = Math.Cos(phi1);
            double phi2 = lat2 * dtr, lam2 = lon2 * dtr;
            double sinphi2 = Math.Sin(phi2), cosphi2 = Math.Cos(phi2);

            az1 = az2 = s = 0.0;

            // The tolerance is 1e-10 degrees. Coincident points and two points at the same pole
            // both return zeros.
            if (Math.Abs(lat1 - lat2) < testv && (Math.Abs(lon1 - lon2) < testv || Math.Abs(Math.Abs(lat1) - 90.0) < testv))
            {
                // same point
                az1 = 0.0;
                az2 = 0.0;
                s = 0.0;
                return 0;
            }
            else if (Math.Abs(cosphi1) < testv)
            {
                if (Math.Abs(cosphi2) < testv)
                {
                    // Pole to the other pole: half a meridian.
                    s = 2 * a * Geodesy.M0(f * (2 - f));
                    az1 = lat1 > 0 ? 180.0 : 0.0;
                    az2 = lat1 > 0 ? 0.0 : 180.0;
                    return 0;
                }
                // first point at a pole: swap the points
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);
                // A start at the south pole is solved from the other end, so the two azimuths swap
                // roles.
                double tmp = az1;
                az1 = az2;
                az2 = tmp;
                return 0;
            }
            else if (Math.Abs(cosphi2) < testv)
            {
                // second point at a pole: half the way around the globe
                double lon_opposite = lon1 + 180.0;
                // The pole lies midway on the path to the same latitude at the opposite longitude,
                // so half that distance is used.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon_opposite, out az1, out az2, out s);
                s = s / 2.0;
                az2 = az1 + 180.0;
                if (az2 > 360.0) az2 -= 360.0;
                return 0;
            }
            else if (Math.Abs(Math.Abs(lon1 - lon2) - 180.0) < testv && Math.Abs(lat1 + lat2) < testv)
            {
                // antipodal points
                double s1, s2;
                if (Math.Abs(lat1) < testv)
                {
                    // Both on the equator: the shortest path runs along a meridian over a pole.
                    s = 2 * a * Geodesy.M0(f * (2 - f));
                    return 0;
                }
                // Antipodal points are split into two legs: along the latitude, then along the
                // meridian. The lengths are summed.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out s1);
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out s2);
                az2 = az1;
                s = s1 + s2;
                return 0;
            }

            double dlam = lam2 - lam1;          // diff on longitude
            double lam = dlam;

            // Reduced latitude: tan U = (1 − f) tan φ. The earlier branches ensure cosphi is not
            // zero here.
            double tu1 = (1.0 - f) * sinphi1 / cosphi1;
            double cu1 = 1.0 / Math.Sqrt(1.0 + tu1 * tu1);
            double su1 = tu1 * cu1;
            double tu2 = (1.0 - f) * sinphi2 / cosphi2;
            double cu2 = 1.0 / Math.Sqrt(1.0 + tu2 * tu2);
            double su2 = tu2 * cu2;

            double sinlam, coslam, sinsig, cossig, sig, sinaz, cos2saz, c2sigm, c, prevlam;
            do
            {
                sinlam = Math.Sin(lam);
                coslam = Math.Cos(lam);
                sinsig = Math.Sqrt(cu2 * cu2 * sinlam * sinlam +
                        (cu1 * su2 - su1 * cu2 * coslam) * (cu1 * su2 - su1 * cu2 * coslam));
                cossig = su1 * su2 + cu1 * cu2 * coslam;
                sig = Math.Atan2(sinsig, cossig);
                sinaz = cu1 * cu2 * sinlam / sinsig;
                cos2saz = 1.0 - sinaz * sinaz;
                // Both points on the equator make cos2saz zero, so the division is skipped.
                if (su1 != 0.0 && su2 != 0.0)
                    c2sigm = cossig - 2.0 * su1 * su2 / cos2saz;
                else
                    c2sigm = cossig;
                c = f * cos2saz * (4.0 + f * (4.0 - 3.0 * cos2saz)) / 16.0;
                prevlam = lam;
                lam = dlam + (1.0 - c) * f * sinaz * (sig + c * sinsig * (c2sigm + c * cossig * (-1.0 + 2.0 * c2sigm * c2sigm)));
                // Gives up once more than 50 passes have run, returning the count with all
                // outputs still 0.
                if (iter++ > 50)
                {
                    return iter;
                }
            } while (Math.Abs(prevlam - lam) > testv);

            double us = cos2saz * (a * a - b * b) / (b * b);

            double rnumer = -(cu1 * sinlam);
            double denom = su1 * cu2 - cu1 * su2 * coslam;
            // Negating both terms of the forward azimuth at point 2 turns it 180°, giving the
            // bearing back to point 1.
            az2 = Math.Atan2(rnumer, denom) / dtr;
            // Tiny values snap to 0 and negatives wrap, so azimuths stay in [0, 360).
            if (Math.Abs(az2) < testv) az2 = 0.0;
            if (az2 < 0.0) az2 += 360.0;

            rnumer = cu2 * sinlam;
            denom = cu1 * su2 - su1 * cu2 * coslam;
            az1 = Math.Atan2(rnumer, denom) / dtr;
            if (Math.Abs(az1) < testv) az1 = 0.0;
            if (az1 < 0.0) az1 += 360.0;

            double ta = 1.0 + us * (4096.0 + us * (-768.0 + us * (320.0 - 175.0 * us))) / 16384.0;
            double tb = us * (256.0 + us * (-128.0 + us * (74.0 - 47.0 * us))) / 1024.0;
            double dsig = tb * sinsig * (c2sigm + tb * (cossig * (-1.0 + 2.0 * c2sigm * c2sigm)
                    - tb * c2sigm * (-3.0 + 4.0 * sinsig * sinsig) * (-3.0 + 4.0 * c2sigm * c2sigm) / 6.0) / 4.0);
            // b is in meters, so s is in meters.
            s = b * ta * (sig - dsig);
            return 0;
        }

        private const double EQURAD = 6378137.0;   // earths semilargeaxis
        private const  double iFLATTENING = 298.257223563;
        private const double SGD_PI = 3.141592653589793;
        private const double GEOD_INV_PI = SGD_PI;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
        (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
