using System;

namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// Class that holds geodesy calculations and constants.
    /// </summary>
    public static class Geodesy
    {
        /// <summary>
        /// Equatorial radius in meters.
        /// </summary>
        private const double EQURAD = 6378137.0;
        
        /// <summary>
        /// Inverse flattening.
        /// </summary>
        private const double iFLATTENING = 298.257223563;
        
        /// <summary>
        /// Value of PI.
        /// </summary>
        private const double SGD_PI = 3.141592653589793;

        /// <summary>
        /// This calculates the length of a quarter meridian divided by the equatorial radius.
        /// </summary>
        /// <param name="e2">Eccentricity squared.</param>
        /// <returns>Length of the quarter meridian in units of the equatorial radius.</returns>
        private static double M0(double e2)
        {
            // Series in the eccentricity squared: pi/2 * (1 - e2/4 - 3e2²/64 - 5e2³/256). For
            // WGS-84, e2 ≈ 0.00669 gives about 1.56817, or about 10,001,960 m times the equatorial
            // radius.
            return (3.1415926535897932384626433832795 * (1.0 - e2 * (0.25 + e2 * (0.046875 + e2 * 0.01953125))) / 2.0);
        }

        /// <summary>
        /// Function that, given an initial position in lat and lon,
        /// calculates the positions of the waypoints.
        /// </summary>
        /// <param name="alt">Altitude in meters.</param>
        /// <param name="lat1">Latitude of point 1, decimal degrees.</param>
        /// <param name="lon1">Longitude of point 1, decimal degrees.</param>
        /// <param name="az1">Heading.</param>
        /// <param name="s">Distance in meters between point 1 and 2.</param>
        /// <param name="lat2">Calculated latitude, decimal degrees.</param>
        /// <param name="lon2">Calculated longitude, decimal degrees.</param>
        /// <param name="az2">Calculated heading.</param>
        /// <returns>0, if everything is fine.</returns>
        public static int geo_direct_wgs_84(double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2)
        {
            // Solves the direct problem iteratively. Angles are degrees, az2 comes back as the
            // reverse azimuth, lon2 is wrapped once into [-180, 180]. Every path returns 0.
            double a, r, eps, degToRad, lonrad, temp;
            double u, v, w, x;
            double y, z, D, U, b, c;
            double d, ff, coslat, alpha;
            double sinaz, cosaz, df, cd, p, sd, cos2sig, prev;
            double sinal;

            a = EQURAD;//equatorial radius
            d = iFLATTENING;//inverse flattening

            degToRad = 0.017453292519943295 ;//degrees to radians
            eps = 1e-10 ;//epsilon

            //calculate the flattening
            if (d>0.0)
                ff = 1.0/d;
            else
                ff =0;
 
            // Semi-minor axis, about 6,356,752.3 m. In the loop branch b and c are later
            // overwritten, so they hold these values only up to that point.
            b = a * (1.0 - ff);
 
            //intermediate term
            //this is the eccentricity squared
            c = ff * (2.0-ff);

            //convert input latitude to radians
            alpha = lat1 * degToRad;

            //convert input longitude to radians
            lonrad = lon1 * degToRad;
            sinal = Math.Sin(alpha);
            coslat = Math.Cos(alpha);
            az2 = az1 * degToRad;
            sinaz = Math.Sin(az2);
            cosaz = Math.Cos(az2);

            // Under 1 cm the iteration is skipped: the start point comes back with az1 turned by
            // 180 degrees, e.g. 270 gives 90.
            if (Math.Abs(s) < 0.01)
            {
                //effectively no move, avoid round off errors
                lat2 = lat1;
                lon2 = lon1;
                az2 = 180.0 + az1;
                
                if (az2 > 360)
                    az2 = az2 - 360.0;
                
                return 0;
            }
            else
            {
                //if coslat is non-zero
                if (coslat != 0.0)
                {
                    //origin not at pole
                    //intermediate terms
                    r = (Math.Sqrt(1.0-c) * sinal)/coslat;
                    // r is the tangent of the reduced latitude, since sqrt(1 - e2) = 1 - f. w is
                    // the angular distance from the equator crossing to point 1; u and v are the
                    // cosine and sine of the reduced latitude.
                    w = Math.Atan2(r,cosaz);
                    u = 1.0/(Math.Sqrt(1.0+ r*r));
                    v = r * u;

                    //y is the sin of the azimuth of the geodesic
                    y = u*sinaz;
                    // x is the squared cosine of the geodesic's equatorial azimuth; z scales it by
                    // e2 / (1 - e2) for the series coefficients U and D.
                    x = 1.0-y*y;
                    z = x*c/(1.0-c);
                    U = 1.0+z*(4096.0+z*(-768.0+z*(320.0-175.0*z)))/16384.0;
                    D = (z*(256.0+z*(-128.0+z*(74.0-47.0*z))))/1024.0;
                    cd = 0.0;
                    p = s/(b*U);
                    df = p;
                
                    do
                    {
                        cos2sig = Math.Cos(2.0* w + df);
                        sd = Math.Sin(df);
                        cd = Math.Cos(df);
                        prev = df;
                        df = p + D*sd*(cos2sig+D*(cd*(-1.0+ 2.0*cos2sig*cos2sig) - D*cos2sig*(-3.0 + 4.0*sd*sd)*(-3.0 +4.0 * cos2sig* cos2sig)/6.0)/4.0);
                    } while (Math.Abs(df-prev) > eps);

                    // From here b and c are scratch terms, no longer the semi-minor axis and
                    // eccentricity squared.
                    temp =  v * sd - u * cd*cosaz;
                    b = (1.0 - ff)*Math.Sqrt(y*y + temp*temp);
                    c =  v * cd + u*sd*cosaz;
                    lat2 = Math.Atan2(c,b)/degToRad;
                    c = sd*sinaz;
                    b = u*cd - v * sd*cosaz;
                    w = Math.Atan2(c,b);

                    // c becomes the longitude correction coefficient and D the longitude
                    // difference on the ellipsoid.
                    c = ff*x*(4.0+ff*(4.0-3.0*x))/16.0;
                    D = w -(1.0-c)* ff *y*(df + c*sd*(cos2sig + c*cd*(-1.0 + 2.0*cos2sig*cos2sig)));

                    lon2 = (lonrad + D)/degToRad;
                    // One wrap is enough when lon1 is within [-180, 180]; e.g. 175 plus 10 becomes
                    // -175.
                    if (lon2 > 180)
                        lon2 = lon2 - 360;
                    
                    if (lon2 <-180)
                        lon2 =lon2 + 360;

                    //return the reverse azimuth
                    az2 =  Math.Atan2(-y,temp)/degToRad;

                    // Snaps rounding noise to zero so a value like -1e-12 does not become 360
                    // below.
                    if (Math.Abs(az2) < eps)
                        az2 = 0;

                    if (az2 < 0.0)
                        //convert to positive azimuth
                        az2 = az2 +360.0;

                    return 0;
                }
                else
                {
                    // Reached only when coslat is exactly zero. The path is retraced from the
                    // equator on meridian lon1 toward that pole, over the quarter meridian minus
                    // s; c still holds e2 here. E.g. s = 1,000,000 m restarts with about 9,001,960
                    // m.
                    double new_s;
                    double new_az;

                    //the special case of the origin at the pole (from FG)
                    new_s = a * M0 (c) - s;
                    new_az = alpha < 0 ? 180 : 0;
                    // retrace 
                    return geo_direct_wgs_84 ( alt, 0, lon1, new_az, new_s, out lat2, out lon2, out az2);
                }
            }
        }

        /// <summary>
        /// If the initial point and the destination are known,
        /// this function is used to calculate the headings and
        /// the distance between them.
        /// </summary>
        /// <param name="alt">Altitude in meters.</param>
        /// <param name="lat1">Latitude of point 1, decimal degrees.</param>
        /// <param name="lon1">Longitude of point 1, decimal degrees.</param>
        /// <param name="lat2">Latitude of point 2, decimal degrees.</param>
        /// <param name="lon2">Longitude of point 2, decimal degrees.</param>
        /// <param name="az1">Heading.</param>
        /// <param name="az2">Heading.</param>
        /// <param name="s">Distance between 2 points in meters.</param>
        /// <returns>0, if everything goes ok.</returns>
        public static int geo_inverse_wgs_84 (double alt, double lat1, double lon1, double lat2, double lon2, out double az1, out double az2, out double s)
        {
            // Solves the inverse problem in degrees and metres. Returns 0, or a nonzero count when
            // the longitude series does not converge; az1 is the forward azimuth at point 1, az2
            // points from point 2 back to point 1.
            double a, d, b, r, il_f, degToRad, dl, rd, delta_lon;
            double lat1_rad, lon1_rad, lat2_rad, lon2_rad;
            double tan_lat1, tan_lat2, r_sinlat1, r_sinlat2, cos_u1, cos_u2;
            double c_az, d_lat, theta, coef_a, coef_b;
            double sin_lat1, cos_lat1, sin_lat2, cos_lat2, sin_delta_lon, cos_delta_lon, sin_theta, cos_theta;
            double f1, f2, f3, f4;
            int iterations;
            
            a = EQURAD;//equatorial radius

            d = iFLATTENING;//inverse flattening
 
            iterations = 0;
            degToRad = 0.017453292519943295;//degrees to radians
            // Shared tolerance: degrees in the coincidence test, radians in the iteration.
            r = 1e-10 ;//epsilon

            //Calculate the flattening
            if (d>0.0)
                il_f = 1.0/d;
            else
                il_f =0.0;
            
            //semi minor axis
            b = a * (1.0-il_f);
            
            //convert the input latitude and longitude to radians.
            lat1_rad = lat1 * degToRad;
            lon1_rad = lon1 * degToRad;
            sin_lat1 = Math.Sin(lat1_rad);
            cos_lat1 = Math.Cos(lat1_rad);
            lat2_rad = lat2 * degToRad;
            lon2_rad = lon2 * degToRad;
            sin_lat2 = Math.Sin(lat2_rad);
            cos_lat2 = Math.Cos(lat2_rad);
            // These zeros are also what a caller sees after the nonzero early return.
            s = 0.0;
            az1=0.0;
            az2 =0.0;

            if (Math.Abs(lat1-lat2) < r && (Math.Abs(lon1 -lon2) < r || Math.Abs(Math.Abs(lat1) -90)< r))
            {
                az1 = 0;
                az2 = 0;
                s = 0;
            }
            else if (Math.Abs(cos_lat1) < r && Math.Abs(cos_lat2) < r)
            {
                // Pole to the other pole: half a meridian.
                s = 2.0 * a * M0(il_f * (2.0 - il_f));
                az1 = lat1 > 0 ? 180.0 : 0.0;
                az2 = lat1 > 0 ? 0.0 : 180.0;
            }
            else if( Math.Abs(cos_lat1) < r)
            {
                //if the initial point is a pole then
                //swap ends around
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);
                // il_f serves only as a swap temporary; nothing later in this branch needs the
                // flattening.
                il_f = az1;
                az1 = az2;
                az2 = il_f;
            }
            else if (Math.Abs(cos_lat2) < r)
            {
                //if the terminating point is a pole then
                //fiddle with end points
                //Aim for the last bearing at the destination
                double lon = lon1 + 180.0;
                // Measures to the point on the same latitude 180 degrees of longitude away and
                // halves that distance; az2 is the forward azimuth plus 180, wrapped once.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon, out az1, out az2, out s);
                s = s/2.0;
                az2 = az1 + 180.0;
                if (az2 > 360)
                    az2 = az2 - 360.0;
            }
            else if (Math.Abs(Math.Abs(lon1 -lon2) - 180.0) < r && Math.Abs(lat1) < r && Math.Abs(lat2) < r)
            {
                // Both on the equator: the shortest path runs along a meridian over a pole.
                s = 2.0 * a * M0(il_f * (2.0 - il_f));
            }
            else if (Math.Abs(Math.Abs(lon1 -lon2) - 180.0) < r && Math.Abs(lat1 + lat2) < r)
            {
                //Antipodal points
                double ss;
                // Split into two legs: along lat1 to lon2, then along meridian lon2 from point 2
                // to lat1. Both azimuths come from the second leg.
                geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out ss);
                double ssx;
                geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out ssx);
                az2 = az1;
                s = ss + ssx;
            }
            else
            {
                //Doing a regular run
                dl = lon2_rad - lon1_rad;
                delta_lon = dl;
                // Reduced latitude: tan U = (1 - f) tan(lat); cos_u and r_sinlat hold its cosine
                // and sine.
                tan_lat1 = (1.0-il_f) * sin_lat1 / cos_lat1;

                //Evaluate the reduced latitude of point 1
                cos_u1 = 1/Math.Sqrt(1.0+tan_lat1*tan_lat1);
                r_sinlat1= tan_lat1 * cos_u1;

                //Evaluate the reduced latitude of point 2
                tan_lat2 = (1.0-il_f) * sin_lat2 / cos_lat2;
                cos_u2 = 1/Math.Sqrt(1.0+tan_lat2*tan_lat2);
                r_sinlat2 = tan_lat2*cos_u2;
                
                // evaluate delta_lon by azimuth series
                do
                {
                    sin_delta_lon = Math.Sin(delta_lon);
                    cos_delta_lon = Math.Cos(delta_lon);
                    sin_theta = Math.Sqrt(cos_u2*cos_u2*sin_delta_lon*sin_delta_lon + (cos_u1 * r_sinlat2 - r_sinlat1 * cos_u2 * cos_delta_lon)* (cos_u1*r_sinlat2 - r_sinlat1 * cos_u2 * cos_delta_lon));
                    cos_theta = r_sinlat1 * r_sinlat2 + cos_u1 * cos_u2 * cos_delta_lon ;
                    theta = Math.Atan2(sin_theta,cos_theta);
                    // f4 is the sine of the equatorial azimuth, f3 its squared cosine, f2 the
                    // cosine of twice the midpoint angular distance, f1 the longitude correction
                    // coefficient.
                    f4 = cos_u1 * cos_u2 * sin_delta_lon/sin_theta;
                    f3 = 1.0-f4*f4;
                    // Drops the 2 sinU1 sinU2 / f3 term when it is zero anyway, avoiding 0 / 0
                    // when both points lie on the equator and f3 is zero.
                    f2 = 
                        (r_sinlat1 != 0.0 && r_sinlat2 != 0.0) 
                        ? cos_theta- 2.0* r_sinlat1*r_sinlat2/f3
                        : cos_theta;
                    f1 = il_f * f3 * (4.0 + il_f *(4.0-3.0*f3))/16.0;
                    rd = delta_lon;
                    delta_lon = 
                        dl +(1.0-f1)
                        * il_f * f4*(theta + f1*sin_theta*(f2 + f1*cos_theta*(-1.0 + 2.0 * f2 *f2)));
                    // Gives up once more than 50 passes have run, returning 52 with every output
                    // still zero.
                    if (iterations++ > 50 )
                    {
                        return iterations;
                    }
                }
                while (Math.Abs(rd-delta_lon) > r) ;

                // evaluate terms for the bearing
                f3 = f3*(((a*a)-(b*b))/(b*b));
                c_az =-(cos_u1*sin_delta_lon);
                d_lat = r_sinlat1 * cos_u2 - cos_u1 * r_sinlat2 * cos_delta_lon ;
                az2 = Math.Atan2(c_az,d_lat)/ degToRad;
                if (Math.Abs(az2) < r)
                    az2 = 0;
                
                if ( az2 <0.0 )
                    az2 = az2 + 360.0;
                
                c_az = cos_u2 * sin_delta_lon;
                d_lat = cos_u1 * r_sinlat2 - r_sinlat1 * cos_u2 * cos_delta_lon ;
                az1 = Math.Atan2(c_az,d_lat)/degToRad;
                
                if (Math.Abs(az1) < r)
                    az1 = 0;
                
                if (az1 < 0.0)
                    az1 = az1 + 360.0;
                
                //Evaluate A
                coef_a = 1.0+f3*(4096.0+f3*(-768.0+f3*(320.0- 175.0*f3)))/16384.0;
                
                //Evaluate B
                coef_b = f3*(256.0+f3*(-128.0+f3*(74.0-47.0*f3)))/1024.0;

                //Evaluate the distance
                s = b * coef_a*(theta - coef_b * sin_theta *(f2 + coef_b * (cos_theta * (-1.0 + 2.0 *f2 *f2) - coef_b * f2 * (-3.0  + 4.0 * sin_theta * sin_theta ) * (-3.0+4.0*f2 * f2)/6.0)/4.0));
            }

            return 0;
        }
    }
}
