/*
 * Solves geodesic problems on the ellipsoid given by EQURAD and iFLATTENING, with angles in
 * degrees and distances in meters. geo_direct_wgs_84 finds where a start point, azimuth and
 * distance lead, and geo_inverse_wgs_84 finds the azimuths and distance between two points. Each
 * reports its second azimuth as the bearing from the far point back toward the start, refines an
 * arc or longitude in a loop, and recasts special cases as calls to itself. M0 supplies the
 * quarter-meridian factor to both and to FCSGCalc.
 */
using System;

namespace AP04_Gateway
{
    public static class Geodesy
    {
        /* 
         * Ellipsoid model constants (actual values here are for WGS84) 
         */
        private const double EQURAD =   6378137;
        private const double iFLATTENING = 298.257223563;


        /*
         * Misc. useful constants
         */
        private const double SGD_PI = 3.14159265358979323846;
        private const double GEOD_INV_PI = 3.14159265358979323846;


        /// <summary>
        /// Returns π/2·(1 − e2/4 − 3e2²/64 − 5e2³/256), a truncated series in the squared
        /// eccentricity e2 = f(2 − f). Multiplied by the major radius it gives the quarter-meridian
        /// length, so 2·a·M0 is the distance from pole to pole.
        /// </summary>
        internal static double M0(double e2) // e2 = (e^2) 
        {
            return ((SGD_PI / 2) * (1.0 - e2 * (0.25 + e2 * (0.046875 + e2 * 0.01953125))));
        }




        /// <summary>
        /// Returns 0 on every path. lon2 is wrapped once into −180..180 and az2 lies in 0 up to
        /// 360.
        /// </summary>
        public static int geo_direct_wgs_84(
            double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2)
        {

            /*
             * Input parameters 
             */
            // alt : height in meters above ellipsoid 
            // lat1 : latitude ("north positive) 
            // lon1 : longitude (east positive) 
            // az1 : heading in degrees 
            // s : distance in meters

            /* 
             * Output parameters
             */
            // lat2 : latitude 
            // lon2 : longitude 
            // az2 : heading in degrees

            double GeodesicMajorRadius;
            double GeodesicFlattening;

            GeodesicMajorRadius = EQURAD;
            GeodesicFlattening = iFLATTENING;

            double D2R = 0.0174532925199432957692222221;
            double Eps = 0.0000000001;

            double f = ((GeodesicFlattening > 0.0) ? (1.0 / GeodesicFlattening) : 0.0);
            double r = (1.0 - f) * GeodesicMajorRadius;
            double e2 = f * (2.0 - f);

            double phi1 = lat1 * D2R;
            double sinPhi1 = Math.Sin(phi1);
            double cosPhi1 = Math.Cos(phi1);

            double alpha1 = az1 * D2R;
            double sinAlpha1 = Math.Sin(alpha1);
            double cosAlpha1 = Math.Cos(alpha1);
            double a1;

/* 
 * course inversion treats very short paths as a special case.
 */

            if (Math.Abs(s) < 0.01)
            // A "really" short arc should be solved locally for most purposes. 
            {
                // Example: az1 = 270 gives az2 = 450 − 360 = 90.
                lat2 = lat1;
                lon2 = lon1;
                az2 = 180.0 + az1;

                if (az2 > 360.0) az2 = az2 - 360.0;
                    



                return 0;
            }
            else if (cosPhi1 != 0.0)
            {
                // sqrt(1 − e2) equals 1 − f, so U1 is the tangent of the reduced latitude. sigma1
                // is the arc from the equator crossing to the start.
                double U1 = Math.Sqrt(1.0 - e2) * sinPhi1 / cosPhi1;
                double sigma1 = Math.Atan2(U1, cosAlpha1);

                double cosU1 = 1.0 / Math.Sqrt(1.0 + U1 * U1);
                double sinU1 = U1 * cosU1;
                double sinAlpha = cosU1 * sinAlpha1;

                // U is cos²α of the geodesic at the equator. K = U·e2/(1 − e2) feeds the A and B
                // series that scale and correct the arc length.
                double U = 1.0 - sinAlpha * sinAlpha;

                double K = U * e2 / (1.0 - e2);
                double A = 1.0 + K * (4096.0 + K * (-768.0 + K * (320.0 - 175.0 * K))) / 16384.0;
                double B = K * (256.0 + K * (-128.0 + K * (74.0 - 47.0 * K))) / 1024.0;

                double C;
                // sigma starts as the plain arc s/(b·A) and is corrected until a pass moves it by
                // at most Eps.
                double sigma = s / (r * A), T = sigma;
                double sinT, cosT, cos2SigmaM;

                do
                {
                    cos2SigmaM = Math.Cos(2.0 * sigma1 + sigma);
                    sinT = Math.Sin(sigma);
                    cosT = Math.Cos(sigma);

                    T = sigma;
                    sigma = s / (r * A) + B * sinT * (cos2SigmaM + B / 4.0
                    * (cosT * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)
                    - B * cos2SigmaM * (-3.0 + 4.0 * sinT * sinT)
                    * (-3.0 + 4.0 * cos2SigmaM * cos2SigmaM) / 6.0));
                }
                while (Math.Abs(sigma - T) > Eps);

                double X = sinU1 * sinT - cosU1 * cosT * cosAlpha1;
                // Scaling Y by 1 − f makes the atan2 below give geodetic rather than reduced
                // latitude.
                double Y = (1.0 - f) * Math.Sqrt(sinAlpha * sinAlpha + X * X);
                double Z = sinU1 * cosT + cosU1 * sinT * cosAlpha1;

                lat2 = Math.Atan2(Z, Y) / D2R;

                Z = sinT * sinAlpha1;
                Y = cosU1 * cosT - sinU1 * sinT * cosAlpha1;
                double G = Math.Atan2(Z, Y);

                C = f * U * (4.0 + f * (4.0 - 3.0 * U)) / 16.0;

                // G is the longitude change on the auxiliary sphere, and L subtracts the ellipsoid
                // correction weighted by C.
                double L = G - (1.0 - C) * f * sinAlpha
                * (sigma + C * sinT * (cos2SigmaM + C * cosT
                * (-1.0 + 2.0 * cos2SigmaM * cos2SigmaM)));

                lon2 = (lon1 * D2R + L) / D2R;

                // Example: lon1 = 179 and a 3° change give 182, which is stored as −178.
                if (lon2 > 180.0) lon2 = lon2 - 360.0;
                if (lon2 < -180.0) lon2 = lon2 + 360.0;

                // atan2(−sin α, X) is the forward azimuth at the end point turned by 180°.
                az2 = Math.Atan2(-sinAlpha, X) / D2R;
                if (Math.Abs(az2) < Eps) az2 = 0.0;
                if (az2 < 0) az2 = az2 + 360.0;

                return 0;
            }
            else
            {
                // When cosPhi1 is exactly 0, the walk is recast as starting on the equator at
                // lon1. It heads north if lat1 ≥ 0 and south otherwise, covering the quarter
                // meridian minus s. Example: s = 1,000,000 m becomes a run of about 9,002 km.
                double ss = GeodesicMajorRadius * M0(e2) - s;

                a1 = (lat1 < 0.0) ? 180.0 : 0.0;

                double aux = 0;

                return geo_direct_wgs_84(alt, aux, lon1, a1, ss,
                                            out lat2, out lon2, out az2);
            }
        }

        /// <summary>
        /// Checks the cases in this order: coincident points or both at one pole, point 1 at a
        /// pole, point 2 at a pole, exact antipodes, then the general solve. Returns 0, or 52 when
        /// the loop does not settle, in which case all outputs stay 0.
        /// </summary>
        public static int geo_inverse_wgs_84(double alt, double lat1, double lon1, double lat2, double lon2, out double az1,
                               out double az2, out double s)
        {
            double GeodesicMajorRadius;
            double GeodesicFlattening;

            GeodesicMajorRadius = EQURAD;
            GeodesicFlattening = iFLATTENING;

            int iter = 0;
            double EPS = 0.0000000001;

            double D2R = 0.0174532925199432957692222221;

            double f = ((GeodesicFlattening > 0.0) ? (1.0 / GeodesicFlattening) : 0);
            double r = (1.0 - f) * GeodesicMajorRadius;
            double phi1 = lat1 * D2R;
            double lam1 = lon1 * D2R;
            double sinphi1 = Math.Sin(phi1);
            double cosphi1 = Math.Cos(phi1);
            double phi2 = lat2 * D2R;
            double lam2 = lon2 * D2R;
            double sinphi2 = Math.Sin(phi2);
            double cosphi2 = Math.Cos(phi2);


            s = 0.0;
            az1 = 0.0;
            az2 = 0.0;

            if ((Math.Abs(lat1 - lat2) < EPS) && ((Math.Abs(lon1 - lon2) < EPS) || (Math.Abs(Math.Abs(lat1) - 90.0) < EPS)))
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
                    s = 2 * GeodesicMajorRadius * M0(f * (2 - f));
                    az1 = lat1 > 0 ? 180.0 : 0.0;
                    az2 = lat1 > 0 ? 0.0 : 180.0;
                    return 0;
                }
                // Swapping the endpoints routes the call into the point-2-at-pole branch; swapping
                // the azimuths back restores the original direction.
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);

                double temp = az1;
                az1 = az2;
                az2 = temp;

                return 0;
            }
            else if (Math.Abs(cosphi2) < EPS) // lat 90
            {
                double c = lon1 + 180.0;

                // Measures to the same latitude 180° of longitude away, a path across a pole, and
                // returns half of it. For example, lat1 = 45, lon1 = 10 measures to 45, 190.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, c, out az1, out az2, out s);

                s = s / 2;
                az2 = az1 + 180.0;

                if (az2 > 360.0) az2 = az2 - 360.0;

                return 0;
            }
            else if ((Math.Abs(Math.Abs(lon1 - lon2) - 180.0) < EPS) && (Math.Abs(lat1 + lat2) < EPS))
            {
                double s1;
                double s2;

                if (Math.Abs(lat1) < EPS)
                {
                    // Both on the equator: the shortest path runs along a meridian over a pole.
                    s = 2 * GeodesicMajorRadius * M0(f * (2 - f));
                    return 0;
                }

                // s is the leg from point 1 to (lat1, lon2) plus the leg along the lon2 meridian
                // from point 2 to lat1. az1 and az2 both come from the second leg.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out s1);
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out s2);

                az2 = az1;

                s = s1 + s2;

                return 0;
            }
            else
            {
                // The general solve iterates y, the longitude on the auxiliary sphere, starting
                // from dlon. In the loop, d is sin σ, c is cos σ, x is the arc σ, sa is sin α, c2a
                // is cos²α, cz is cos 2σm and e is the correction factor.
                double dlon = lam2 - lam1;
                double y = dlon;
                double x;
                double tu1, tu2, cu1, su1, cu2, su2, sy, cy;
                double d, c, e, cz, sa, c2a, u2;

                tu1 = (1.0 - f) * Math.Sin(phi1) / cosphi1;
                cu1 = 1.0 / Math.Sqrt(1.0 + tu1*tu1);
                su1 = tu1 * cu1;

                tu2 = (1.0 - f) * sinphi2 / cosphi2;
                cu2 = 1.0 / Math.Sqrt(1.0 + tu2*tu2);
                su2 = tu2 * cu2;

                double tmp;

                do
                {
                    sy = Math.Sin(y);
                    cy = Math.Cos(y);

                    d = Math.Sqrt(cu2 * cu2 * sy * sy + (cu1*su2 - su1*cu2*cy) * (cu1*su2 - su1*cu2*cy));
                    c = su1*su2 + cu1*cu2*cy;

                    x = Math.Atan2(d,c);

                    sa = cu1 * cu2 * sy / d;
                    c2a = 1.0 - sa * sa;
                    cz = (su1 != 0.0 && su2 != 0.0) ? c - 2.0 * su1 * su2 / c2a : c;

                    e = f * c2a * (4.0 + f * (4.0 - 3.0 * c2a)) / 16.0;

                    tmp = y;

                    y = dlon + (1 - e) * f * sa * (x + e * d * (cz + e * c * (-1 + 2 * cz * cz)));

                    // Gives up once more than 50 passes have run; the count is returned with the
                    // outputs still 0.
                    if (iter++ > 50)
                    {
                        return iter;
                    }
                }
                while ((Math.Abs(tmp - y)) > EPS);


                u2 = c2a * (GeodesicMajorRadius * GeodesicMajorRadius - r * r) / (r * r);

                double aa1 = -cu1 * sy;
                double bb1 = su1 * cu2 - cu1 * su2 * cy;
                

                az2 = Math.Atan2(aa1, bb1) / D2R;

                // Near-zero azimuths become exactly 0 so they are not wrapped to almost 360.
                if (Math.Abs(az2) < EPS) az2 = 0.0;

                if (az2 < 0) az2 = az2 + 360;

                aa1 = cu2 * sy;
                bb1 = cu1 * su2 - su1 * cu2 * cy;

                az1 = Math.Atan2(aa1, bb1) / D2R;

                if (Math.Abs(az1) < EPS) az1 = 0.0;
                if (az1 < 0) az1 = az1 + 360;

                // A and B are series in u2 = cos²α·(a² − b²)/b², and s is b·A times the arc minus
                // its correction.
                double A = 1.0 + u2 * (4096.0 + u2 * (-768 + u2 * (320 - 175 * u2))) / 16384;
                double B = u2 * (256.0 + u2 * (-128 + u2 * (74 - 47 * u2))) / 1024.0;

                s = r * A * (x - B * d * (cz + B / 4.0 * (c * (-1.0 + 2.0 * cz * cz) -
                    B * cz * (-3.0 + 4.0 * d * d) * (-3.0 + 4.0 * cz * cz)
                    / 6.0)));

                return 0;


            }
        }
    }
}
