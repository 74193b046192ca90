using System;

//-----------------------------------------------------------------------------
//
// .NET Geodesy
//
// This library is used to calculate geodesic in an oblate ellipsoid. Currently only the WGS84 ellipsoids is supported
//
namespace Utils
{
    /// \brief <see cref="Geodesy"/> provides a simple interface to calculate distances and bearings on planet earth.
    static public class Geodesy
    {
        // WGS-84 ellipsoid:
        //   a is the semimajor axis in meters:
        //                              a = 6,378,137.0 meters
        //   ellipsoid flattening parameter:
        //                              1/f = 298.257,223,563
        //
        private const double EQURAD = 6378137.0;
        /// <summary>
        /// Stored as the reciprocal 1/f, not f itself; every use inverts it first through inv_f.
        /// </summary>
        private const double iFLATTENING = 298.257223563;

        // constants used later
        private const double SGD_PI = 3.14159265358979323846;
        /// <summary>
        /// Only declared; nothing in this class reads it.
        /// </summary>
        private const double GEOD_INV_PI = SGD_PI;

        //
        // M0() computes the meridional distance from the equator to poles
        //
        private static double M0(double e2)
        {
            // Series in e2 for the quarter meridian in radians times the semimajor axis;
            // multiplied by a it gives the equator-to-pole distance, about 10,002 km on WGS-84.
            return SGD_PI * (1.0 - e2*(1.0/4.0 + e2*(3.0/64.0 + e2*5.0/256.0))) / 2.0;
        }

        #region Direct
        /**
        geo_direct_wgs_84

        This subroutine computes the geodetic (lat and lon) coordinates of a
        second point , given a lat and lon of a first point, an azimuth and
        distance from first to second.

        @param alt starting altitude on the WGS-84 surface
        @param lat1 latitude of start point in decimal degrees [ -90.0, 90.0 ]
        @param lon1 longitude of start point in decimal degrees [ -180.0, 180.0 ]
        @param az1 forward azimuth from start in decimal degrees [ 0, 360.0 ]
        @param s distance from first to second point in meters [ any positive distance ]
        @param lat2 returned latitude of second point in decimal degrees [ -90.0, 90.0 ]
        @param lon2 returned longitude of second point in decimal degrees [ -180.0, 180.0 ]
        @param az2 returned back azimuth in decimal degrees [ 0, 360.0 ]

        @return Always returns 0
        */
        public static int geo_direct_wgs_84(double alt, double lat1, double lon1, double az1, double s,
            out double lat2, out double lon2, out double az2)
        {
            // The alt parameter never enters the computation; results are on the ellipsoid surface
            // at every altitude.
            double a = EQURAD;
            double f = iFLATTENING;
            double degrees_to_radians = SGD_PI / 180.0;
            double tolerance = 0.0000000001;

            // A non-positive iFLATTENING would turn this into a sphere (inv_f = 0, b = a).
            double inv_f = f > 0.0 ? 1.0/f : 0.0;
            double b = a * (1.0-inv_f);
            // Squared first eccentricity e2 = f(2 - f), about 0.00669438 for WGS-84.
            double f2 = inv_f * (2.0 - inv_f);

            // Inputs are degrees; every trig call below works in radians.
            double lat1_r = lat1*degrees_to_radians;	// start lat in radians
            double lon1_r = lon1*degrees_to_radians;	// start lon in radians
            double sinLat1 = Math.Sin(lat1_r);
            double cosLat1 = Math.Cos(lat1_r);
            double faz_r = az1*degrees_to_radians;	// forward azimuth in radians
            double sinAlpha1 = Math.Sin(faz_r);
            double cosAlpha1 = Math.Cos(faz_r);

            // check for the degenerate case where the distance is (almost) zero
            if ( Math.Abs(s) < 0.01 )
            {
                // Under 1 cm the point is treated as unmoved, so the iteration never runs on a
                // zero arc.
                lat2 = lat1;
                lon2 = lon1;

                // The back azimuth is the reverse of the forward one, e.g. az1 = 90 gives 270.
                az2 = 180.0 + az1;
                // Only values above 360 wrap, so az1 = 180 yields exactly 360, not 0.
                if ( az2 > 360.0 )
                    az2 -= 360.0;

                // Every branch returns 0; callers cannot detect failure from the return value.
                return 0;
            }
            else if ( cosLat1 != 0.0 )
            {
                // Reduced latitude tan(U1) = sqrt(1 - e2) * tan(lat1); the branch guard keeps
                // cosLat1 from being zero here.
                double tanU1 = Math.Sqrt(1.0-f2)*sinLat1/cosLat1;
                // Angular distance on the auxiliary sphere from the equator crossing to the start
                // point.
                double sigma1 = Math.Atan2(tanU1, cosAlpha1);
                double cosU1 = 1.0/Math.Sqrt(1.0+tanU1*tanU1);
                double sinU1 = tanU1*cosU1;
                // sin(alpha) is the azimuth at the equator crossing, constant along the whole
                // geodesic.
                double sinAlpha = cosU1*sinAlpha1;
                double cosSqAlpha = 1.0-sinAlpha*sinAlpha;
                // u^2 = cos^2(alpha) * e'^2, where e'^2 = e2 / (1 - e2) is the second eccentricity
                // squared.
                double uSq = cosSqAlpha*f2/(1.0-f2);
                // A and B are the series coefficients that map the auxiliary-sphere arc onto
                // ellipsoid length.
                double A = 1.0+uSq*(4096.0+
                    uSq*(-768.0+uSq*(320.0-175.0*uSq)))/16384.0;
                double B = uSq*(256.0+
                    uSq*(-128.0+uSq*(74.0-47.0*uSq)))/1024.0;
                // First guess of the arc in radians: the distance divided by b*A.
                double sigma0 = s/(b*A);
                double sigma = sigma0;
                double cos2SigmaM, sinSigma, cosSigma, last_sigma;

                // iteratively determine sigma
                do
                {
                    // Every term is rebuilt from the current sigma each pass, so the order inside
                    // the loop must stay.
                    cos2SigmaM = Math.Cos(2.0*sigma1+sigma);
                    sinSigma = Math.Sin(sigma);
                    cosSigma = Math.Cos(sigma);
                    last_sigma = sigma;
                    sigma = sigma0
                        +B*sinSigma*(cos2SigmaM+B*(cosSigma*(-1.0+2.0*cos2SigmaM*cos2SigmaM)-
                            B*cos2SigmaM*(-3.0+4.0*sinSigma*sinSigma)*(-3.0+4.0*cos2SigmaM*cos2SigmaM)/6.0)/4.0);
                } while ( Math.Abs(sigma-last_sigma) > tolerance );

                // Reused by both the latitude and the back-azimuth formulas below.
                double temp = sinU1*sinSigma - cosU1*cosSigma*cosAlpha1;

                // compute second lat in radians, convert to degrees
                double temp1 = (1.0-inv_f) * Math.Sqrt( sinAlpha*sinAlpha + temp*temp );
                double temp2 = sinU1*cosSigma + cosU1*sinSigma*cosAlpha1;
                // Dividing by degrees_to_radians converts the result back to degrees.
                lat2 = Math.Atan2(temp2,temp1) / degrees_to_radians;

                temp2 = sinSigma*sinAlpha1;
                temp1 = cosU1*cosSigma - sinU1*sinSigma*cosAlpha1;
                double lambda = Math.Atan2(temp2,temp1);
                // C corrects the auxiliary-sphere longitude difference lambda for ellipsoid
                // flattening.
                double C = inv_f*cosSqAlpha*(4.0+inv_f*(4.0-3.0*cosSqAlpha))/16.0;
                double L = lambda - (1.0-C)*inv_f*sinAlpha*(sigma+C*sinSigma*(cos2SigmaM+C*cosSigma*(-1.0+2.0*cos2SigmaM*cos2SigmaM)));

                // compute lon2 in degrees
                lon2 = (lon1_r + L) / degrees_to_radians;

                // A single wrap is enough only while |lon1_r + L| stays within 540 degrees.
                if ( lon2 > 180.0 ) lon2 -= 360.0;
                if ( lon2 < -180.0 ) lon2 += 360.0;

                // Sign flip of sinAlpha makes this the back azimuth, pointing from the end toward
                // the start.
                az2 = Math.Atan2(-sinAlpha,temp) / degrees_to_radians;
                // Tiny negative results are snapped to 0 so they don't wrap to almost 360.
                if ( Math.Abs(az2) < tolerance ) az2 = 0.0;
                if ( az2 < 0.0 ) az2 += 360.0;

                return 0;
            }
            else
            {
                // starting at a pole: restart from the equator
                double dist = a*M0(f2) - s;
                // From a pole, head toward the equator along the start meridian, then walk back
                // the remaining distance.
                double faz = lat1_r < 0.0 ? 180.0 : 0.0;
                double lat = 0.0;
                // The recursion then starts at lat 0, where cosLat1 = 1, so it stops after one
                // level.
                return geo_direct_wgs_84(alt, lat, lon1, faz, dist, out lat2, out lon2, out az2);
            }
        }

        #endregion

        #region Inverse
        /// \brief <see cref="geo_direct_wgs_84"/>
        public static int geo_inverse_wgs_84 (double alt, double lat1, double lon1, double lat2, double lon2,
            out double az1, out double az2, out double s)
        {
            // alt is unused here as well.
            double a = EQURAD;
            double f = iFLATTENING;
            // Counts iterations of the lambda loop; it becomes the return value when convergence
            // fails.
            int int_result = 0;

            //NSWC TR 82-314
            double degrees_to_radians = 0.017453292519943295;
            double tolerance = 0.0000000001;

            double inv_f = f > 0 ? 1.0/f : 0.0;
            double b = a * (1.0-inv_f);

            double lat1_r = lat1*degrees_to_radians;	// lats in radians
            double lon1_r = lon1*degrees_to_radians;	// lons in radians
            double sinLat1 = Math.Sin(lat1_r);
            double cosLat1 = Math.Cos(lat1_r);
            double lat2_r = lat2*degrees_to_radians;
            double lon2_r = lon2*degrees_to_radians;
            double sinLat2 = Math.Sin(lat2_r);
            double cosLat2 = Math.Cos(lat2_r);

            // Outputs are zeroed first so every early return leaves them defined.
            s = 0.0;
            az1 = 0.0;
            az2 = 0.0;

            // check for some special cases which can be handled much easier
            if ((Math.Abs(lat1 - lat2) < tolerance
                &&  Math.Abs(lon1 - lon2) < tolerance)
                || (Math.Abs(Math.Abs(lat1) - 90.0) < tolerance && Math.Abs(lat1 - lat2) < tolerance))
            {
                az1 = 0.0;
                az2 = 0.0;
                s = 0.0;
                return 0;
            }
            else if ( Math.Abs(cosLat1) < tolerance )
            {
                // starting at a pole: solve the reverse problem
                if ( Math.Abs(lat1 + lat2) < tolerance )
                {
                    // pole to pole: along any meridian
                    s = 2.0 * a * M0(inv_f * (2.0 - inv_f));
                    az1 = lat1 > 0.0 ? 180.0 : 0.0;
                    az2 = lat1 > 0.0 ? 0.0 : 180.0;
                    return 0;
                }
                geo_inverse_wgs_84 (alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);
                double temp = az1;
                az1 = az2;
                az2 = temp;
                return 0;
            }
            else if ( Math.Abs(cosLat2) < tolerance )
            {
                // stopping at a pole
                double temp = lon1 + 180.0;
                // Distance to a pole is taken as half the route to the opposite meridian at the
                // same latitude, e.g. lon1 = 10 runs to 190.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, temp, out az1, out az2, out s);
                // Half of that route is the path up to the pole.
                s /= 2.0;
                az2 = az1 + 180.0;
                if ( az2 > 360.0 )
                    az2 -= 360.0;
                return 0;
            }
            else if ( (Math.Abs(Math.Abs(lon1 - lon2) - 180.0) < tolerance) &&
                (Math.Abs(lat1 + lat2) < tolerance) )
            {
                // antipodal points
                if ( Math.Abs(lat1) < tolerance )
                {
                    // both points on the equator: the shortest route runs over a pole
                    s = 2.0 * a * M0(inv_f * (2.0 - inv_f));
                    az1 = 0.0;
                    az2 = 0.0;
                    return 0;
                }
                double p1, p2;
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out p1);
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out p2);
                // az1 here comes from the second call; the first call's azimuths are overwritten.
                az2 = az1;
                s = p1 + p2;
                return 0;
            }
            else
            {
                // converge longitude
                // Inversde Geodesy Problem (Rapp, 1993, page 85-86)
                double L = lon2_r - lon1_r;
                // Starts from the ellipsoid longitude difference and converges to the
                // auxiliary-sphere value.
                double lambda = L;

                // Here the reduced latitude uses (1 - f) * tan(lat), the same as sqrt(1 - e2) in
                // the direct routine.
                double tan_u = (1.0-inv_f)*sinLat1/cosLat1;
                double cosU1 = 1.0/Math.Sqrt(1.0+tan_u*tan_u);
                double sinU1 = tan_u*cosU1;
                tan_u = (1.0-inv_f)*sinLat2/cosLat2;
                double cosU2 = 1.0/Math.Sqrt(1.0+tan_u*tan_u);
                double sinU2 = tan_u*cosU2;

                double sinLambda, cosLambda, sinSigma, cosSigma, sigma,
                    sinAlpha, cosSqAlpha, cos2SigmaM, C, last_lambda;

                // iteratively determine lambda:
                do {
                    sinLambda = Math.Sin(lambda);
                    cosLambda = Math.Cos(lambda);

                    double x = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                    sinSigma = Math.Sqrt(cosU2*cosU2*sinLambda*sinLambda + x*x);
                    cosSigma = sinU1*sinU2 + cosU1*cosU2*cosLambda;
                    sigma = Math.Atan2(sinSigma, cosSigma);

                    // sinSigma is non-zero here because the branches above already handled
                    // coincident points.
                    sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                    cosSqAlpha = 1.0 - sinAlpha*sinAlpha;

                    // When either point is on the equator the 2*sinU1*sinU2 term is zero, so it is
                    // skipped. That also avoids cosSqAlpha = 0 for a geodesic along the equator.
                    if ( sinU1 != 0.0 && sinU2 != 0.0 )
                        cos2SigmaM = cosSigma - 2.0 * sinU1 * sinU2 / cosSqAlpha;
                    else
                        cos2SigmaM = cosSigma;

                    C = inv_f * cosSqAlpha * (4.0 + inv_f * (4.0 - 3.0 * cosSqAlpha)) / 16.0;

                    last_lambda = lambda;
                    lambda = L + (1.0-C)*
                        inv_f*sinAlpha*
                        (sigma+C*sinSigma*(cos2SigmaM+C*cosSigma*(-1.0 + 2.0*cos2SigmaM*cos2SigmaM)));

                    // Gives up once more than 50 passes have run.
                    if ( int_result++ > 50 )
                    {
                        // no convergence
                        return int_result;
                    }

                } while ( Math.Abs(last_lambda - lambda) > tolerance );

                // Same u^2 as the direct routine, written here as (a^2 - b^2) / b^2.
                double uSq = cosSqAlpha * (a * a - b * b) / (b * b);

                // compute az1, az2:
                double p1 = -(cosU1 * sinLambda);
                double p2 = sinU1 * cosU2 - cosU1 * sinU2 * cosLambda;
                // Back azimuth at point 2, pointing toward point 1.
                az2 = Math.Atan2(p1,p2) / degrees_to_radians;
                if ( Math.Abs(az2) < tolerance ) az2 = 0.0;
                if ( az2 < 0.0 ) az2 += 360.0;

                p1 = cosU2 * sinLambda;
                p2 = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                az1 = Math.Atan2(p1,p2) / degrees_to_radians;
                if ( Math.Abs(az1) < tolerance ) az1 = 0.0;
                if ( az1 < 0.0 ) az1 += 360.0;

                // compute distance:
                double A = 1.0+uSq*(4096.0+uSq*(-768.0+uSq*(320.0-175.0*uSq)))/16384.0;
                double B = uSq*(256.0+uSq*(-128.0+uSq*(74.0-47.0*uSq)))/1024.0;
                // s is in meters, on the surface of the ellipsoid.
                s = b*A*(sigma-B*sinSigma*(cos2SigmaM+B*(cosSigma*(-1.0 + 2.0*cos2SigmaM*cos2SigmaM) - 
                    B*cos2SigmaM*(-3.0 + 4.0*sinSigma*sinSigma)*(-3.0 + 4.0*cos2SigmaM*cos2SigmaM)/6.0)/4.0));

                return 0;
            }
        }
        #endregion
    }
}
