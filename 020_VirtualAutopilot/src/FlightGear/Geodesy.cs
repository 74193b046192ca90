/*
 * Solves the two basic geodesic problems on the WGS-84 ellipsoid with iterative series on an
 * auxiliary sphere. geo_direct_wgs_84 turns a start point, an azimuth and a distance in metres
 * into an end point and a back azimuth. geo_inverse_wgs_84 turns two points into forward and back
 * azimuths and a distance. Angles go in and come out in degrees and are converted with d2r
 * (pi/180). M0 supplies the quarter-meridian factor used in the pole cases, and each method calls
 * itself to reduce pole and opposite-meridian cases to the general one.
 */
using System;

namespace VirtualAutopilot.FlightGear
{
    public static class Geodesy
    {
        private const double EQURAD = 6378137.0; //Definition of the WGS-84 radius.
        private const double iFLATTENING = 298.257223563; // 1/flattening ratio WGS_84
        private const double SGD_PI = 3.14159265358979323846; // Value of pi
        private const double GEOD_INV_PI = 3.14159265358979323846; //Value of pi

        /// <summary>
        /// Returns pi/2 times a series in e2, so a * M0(e2) is the meridian arc from the equator to
        /// a pole. With the WGS-84 e2 of about 0.00669438 the factor is about 0.9983243 and the arc
        /// about 10,001,966 m.
        /// </summary>
        internal static double M0(double e2)
        {
            return (SGD_PI * (1 - e2 * (0.25 + e2 * (0.046875 + e2 * 0.01953125))) / 2);
        }

        //Solve given a point, azimuth and distances find the lat/lon of the second point, also return the reverse azimuth (180+azimuth).
        public static int geo_direct_wgs_84(double alt, double lat1, double lon1, double az1, double s,
            out double lat2, out double lon2, out double az2)
        {
            double a = EQURAD;
            double f = iFLATTENING;
            double d2r = 0.017453292519943295;
            double tol = 0.0000000001; // Tolerance for iteration
            double r = (f > 0.0) ? 1.0 / f : 0;    // r == flattening.
            // Gives about 6,356,752.3 m.
            double b = a * (1 - r);                  // b == polar radius.
            // First eccentricity squared, 2r - r², about 0.00669438.
            double e2 = r * (2 - r);

            // Convert from degrees to radians.
            double glat1 = lat1 * d2r;
            double glon1 = lon1 * d2r;
            double sf = Math.Sin(glat1);
            double cf = Math.Cos(glat1);

            double faz = az1 * d2r;
            double sa = Math.Sin(faz);
            double ca = Math.Cos(faz);

            // If s is basically 0, set lat2, lon2, and az2.
            if (Math.Abs(s) < 0.01)
            {
                lat2 = lat1;
                lon2 = lon1;
                // A zero-length move reports the reverse heading; e.g. az1 = 270 gives 450, which
                // is reduced to 90.
                az2 = 180 + az1;
                if (az2 > 360.0) az2 -= 360.0;
                return 0;
            }

            // Any start whose latitude cosine is not exactly zero goes through the series; only an
            // exact zero takes the pole branch below.
            if (cf != 0.0)
            {
                double tu = Math.Sqrt(1 - e2) * sf / cf;  // tan of the reduced latitude
                // sig1 is the arc on the auxiliary sphere from the line's equator crossing to the
                // start point.
                double sig1 = Math.Atan2(tu, ca);
                double cu = 1 / Math.Sqrt(1 + tu * tu);
                double su = tu * cu;

                // si is the sine of the line's azimuth at its equator crossing, which is the same
                // at every point of the line.
                double si = cu * sa;

                double csa = 1 - si * si;          // Square of cosine alpha.
                double e_2 = csa * e2 / (1 - e2);  // eps_squared
                // c and d are the series coefficients for the distance and for the sigma
                // correction, both built from e_2.
                double c = 1 + e_2 * (4096.0 + e_2 * (-768.0 + e_2 * (320.0 - 175.0 * e_2))) / 16384.0;
                double d = e_2 * (256.0 + e_2 * (-128.0 + e_2 * (74.0 - 47.0 * e_2))) / 1024.0;
                // s0 is the first guess of the arc on the auxiliary sphere: distance divided by
                // polar radius and c. For example, 100,000 m gives roughly 0.0157 rad.
                double s0 = s / (b * c);
                double ss = s0;  // sigma
                double co2, ss2, cs2, s1;

                // Each pass recomputes sigma from the previous one until two passes differ by no
                // more than 1e-10 rad. Unlike the inverse method, no pass limit applies here.
                do
                { // Iterate to find accurate sigma...
                    co2 = Math.Cos(2.0 * sig1 + ss);
                    ss2 = Math.Sin(ss);
                    cs2 = Math.Cos(ss);
                    s1 = ss;

                    ss = s0 + d * ss2 * (co2 + d * (cs2 * (-1.0 + 2.0 * co2 * co2) - d * co2 * (-3.0 + 4.0 * ss2 * ss2) * (-3.0 + 4.0 * co2 * co2) / 6.0) / 4.0);

                } while (Math.Abs(ss - s1) > tol);

                // s2, y and t give the end latitude from the converged sigma; the factor (1 - r)
                // turns the reduced latitude back into a geodetic one.
                double s2 = su * ss2 - cu * cs2 * ca;
                double t = (1 - r) * Math.Sqrt(si * si + s2 * s2);
                double y = su * cs2 + cu * ss2 * ca;
                lat2 = Math.Atan2(y, t) / d2r;  // Lat2 value
                y = ss2 * sa;
                t = cu * cs2 - su * ss2 * ca;
                // lam is the longitude change on the auxiliary sphere; omega adds the flattening
                // correction to get the change on the ellipsoid.
                double lam = Math.Atan2(y, t);
                double cc = r * csa * (4.0 + r * (4.0 - 3.0 * csa)) / 16.0;   // C...
                double omega = lam - (1.0 - cc) * r * si * (ss + cc * ss2 * (co2 + cc * cs2 * (-1.0 + 2.0 * co2 * co2)));

                lon2 = (glon1 + omega) / d2r;
                // One step of wrapping brings lon2 back into [-180, 180]; e.g. 190 becomes -170.
                if (lon2 > 180) lon2 -= 360;
                if (lon2 < -180) lon2 += 360;
                // az2 points from the end back toward the start. Heading due north (az1 = 0), si
                // is 0 and s2 is negative, so Atan2(-0.0, negative) gives -180, which is stored as
                // 180.
                az2 = Math.Atan2(-si, s2) / d2r;
                if (Math.Abs(az2) < tol) az2 = 0.0;
                if (az2 < 0.0) az2 += 360.0;

                return 0;
            }
            else
            {
                // An exact pole start is restated as a trip from the equator at lon1 toward that
                // pole (heading 0 for north, 180 for south). Its length is a quarter meridian
                // minus s, so it ends s metres from the pole along meridian lon1, and that call
                // supplies all the outputs.
                double fm = a * M0(e2) - s;
                double falf = glat1 < 0 ? 180.0 : 0.0;
                double flat = 0;
                return geo_direct_wgs_84(alt, flat, lon1, falf, fm, out lat2, out lon2, out az2);
            }
        }

        /// <summary>
        /// Returns 0 when it produced a result, and the pass count when the main loop fails to
        /// converge. The outputs start at 0, so a failure leaves azimuths and distance at 0.
        /// </summary>
        public static int geo_inverse_wgs_84(double alt, double lat1, double lon1, double lat2, double lon2,
            out double az1, out double az2, out double s)
        {
            double a = EQURAD;
            double f = iFLATTENING;
            int iter = 0;
            double d2r = 0.017453292519943295;
            double tol = 0.0000000001; // Tolerance for iteration loops.

            double r = (f > 0.0) ? 1.0 / f : 0;    // r == flattening.
            double b = a * (1 - r);

            // Convert degrees to radians...
            double glat1 = lat1 * d2r;
            double glon1 = lon1 * d2r;
            double sf = Math.Sin(glat1);
            double cf = Math.Cos(glat1);
            double glat2 = lat2 * d2r;
            double glon2 = lon2 * d2r;
            double sg = Math.Sin(glat2);
            double cg = Math.Cos(glat2);
            s = 0.0;
            az1 = 0.0;
            az2 = 0.0;

            // Exceptional cases...

            // points are the same (quick check).
            if (Math.Abs(lat1 - lat2) < tol && (Math.Abs(lon1 - lon2) < tol || Math.Abs(Math.Abs(lat1) - 90) < tol))
            {
                // Equal latitudes at a pole count as the same point whatever the longitudes are,
                // since every meridian meets there.
                az1 = 0.0;
                az2 = 0.0;
                s = 0.0;
                return 0;
            }
            // lat1 is at a pole.
            else if (Math.Abs(cf) < tol)
            {
                // Pole tests use a cosine below 1e-10. Two poles reaching here must be opposite
                // ones, because the same pole returned above, so the answer is the half meridian,
                // about 20,003,931 m, heading south from the north pole or north from the south
                // pole.
                if (Math.Abs(cg) < tol)
                {
                    // Pole to the other pole: half a meridian.
                    s = 2 * a * M0(r * (2 - r));
                    az1 = lat1 > 0 ? 180.0 : 0.0;
                    az2 = lat1 > 0 ? 0.0 : 180.0;
                    return 0;
                }
                // Otherwise the trip is solved from the other point toward the pole, which lands
                // in the lat2-at-pole branch, and the azimuths are swapped back to the caller's
                // order.
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);
                double swap = az1;
                az1 = az2;
                az2 = swap;
                return 0;
            }
            // lat2 is at a pole.
            else if (Math.Abs(cg) < tol)
            {
                // The distance to the pole is taken as half the trip to the point on the same
                // latitude 180° of longitude away. From lon1 = 30 that point is at 210, which the
                // trigonometry handles without wrapping.
                double dlon = lon1 + 180;
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, dlon, out az1, out az2, out s);
                s /= 2;
                // The back azimuth is the forward one turned by 180 and wrapped above 360.
                az2 = az1 + 180;
                if (az2 > 360.0) az2 -= 360.0;
                return 0;
            }
            // lon1 & lon2 = 180 apart along the equator...
            else if (Math.Abs(Math.Abs(lon1 - lon2) - 180) < tol && Math.Abs(lat1 + lat2) < tol)
            {
                // Reached for points with opposite latitudes on opposite meridians.
                double s1, s2;
                if (Math.Abs(lat1) < tol)
                {
                    // Both on the equator: the shortest path runs along a meridian over a pole.
                    s = 2 * a * M0(r * (2 - r));
                    // Azimuths stay at 0 here.
                    return 0;
                }
                // Otherwise the distance is the sum of two legs: from the first point to its own
                // latitude on meridian lon2, then along lon2 from the second point to that
                // latitude. az1 comes from the second call, and az2 is set equal to it.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out s1);
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out s2);
                az2 = az1;
                s = s1 + s2;
                return 0;
            }
            else
            {
                // chi is the longitude difference on the auxiliary sphere, first taken equal to
                // the ellipsoid's dlon.
                double dlon = glon2 - glon1;
                double chi = dlon;
                double sdlon, cdlon, y, sy, cy, sx, e2, ec, c2a, x;
                // d is reused: first the tangent of point 1's reduced latitude (cu, su), then of
                // point 2's (cv, sv).
                double d = (1 - r) * sf / cf;
                double cu = 1 / Math.Sqrt(1 + d * d);
                double su = d * cu;

                d = (1 - r) * sg / cg;
                double cv = 1 / Math.Sqrt(1 + d * d);
                double sv = d * cv;

                do
                { //EVAL > 50, NOT_CONVERGE
                    sdlon = Math.Sin(chi);
                    cdlon = Math.Cos(chi);

                    sy = Math.Sqrt(cv * cv * sdlon * sdlon + (cu * sv - su * cv * cdlon) * (cu * sv - su * cv * cdlon));  // ss
                    cy = su * sv + cu * cv * cdlon;  // cs
                    y = Math.Atan2(sy, cy);  // sigma

                    // e2 here holds cos² alpha from sx, not the eccentricity it holds in the
                    // direct method.
                    sx = cu * cv * sdlon / sy;  // sbet
                    e2 = 1 - sx * sx;           // cbet2
                    // ec is the cosine of twice the midpoint arc; when either reduced-latitude
                    // sine is zero, it falls back to cy.
                    ec = (su != 0 && sv != 0) ? cy - 2.0 * su * sv / e2 : cy;
                    c2a = r * e2 * (4.0 + r * (4.0 - 3.0 * e2)) / 16.0;  // c

                    x = chi; // old chi.
                    // chi gets the flattening correction, and the loop stops once it moves by no
                    // more than 1e-10 rad.
                    chi = dlon + (1.0 - c2a) * r * sx * (y + c2a * sy * (ec + c2a * cy * (-1.0 + 2.0 * ec * ec)));

                    // Gives up once more than 50 passes have run.
                    if (iter++ > 50)
                    {
                        // iter is compared before it is incremented, so the 52nd pass returns 52.
                        return iter;
                    }
                } while (Math.Abs(x - chi) > tol);

                // s_2 is cos² alpha times the second eccentricity squared, (a² - b²) / b², about
                // 0.0067395 times cos² alpha.
                double s_2 = e2 * (a * a - b * b) / (b * b);
                double ldlon = -(cu * sdlon);
                double ndlon = su * cv - cu * sv * cdlon;
                // az2 uses negated terms, giving the azimuth at the second point looking back
                // toward the first. Both azimuths are normalised to [0, 360), with near-zero
                // values forced to 0.
                az2 = Math.Atan2(ldlon, ndlon) / d2r;
                if (Math.Abs(az2) < tol) az2 = 0.0;
                if (az2 < 0.0) az2 += 360.0;
                ldlon = cv * sdlon;
                ndlon = cu * sv - su * cv * cdlon;
                az1 = Math.Atan2(ldlon, ndlon) / d2r;
                if (Math.Abs(az1) < tol) az1 = 0.0;
                if (az1 < 0.0) az1 += 360.0;
                // shs and d are the distance coefficients; s is polar radius times shs times sigma
                // less its correction, in metres.
                double shs = 1.0 + s_2 * (4096.0 + s_2 * (-768.0 + s_2 * (320.0 - 175.0 * s_2))) / 16384.0;
                d = s_2 * (256.0 + s_2 * (-128.0 + s_2 * (74.0 - 47.0 * s_2))) / 1024.0;
                s = b * shs * (y - d * sy * (ec + d * (cy * (-1.0 + 2.0 * ec * ec) - d * ec * (-3.0 + 4.0 * sy * sy) * (-3.0 + 4.0 * ec * ec) / 6.0) / 4.0));

                return 0;
            }
        }
    }
}
