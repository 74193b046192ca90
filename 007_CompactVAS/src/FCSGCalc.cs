/*
 * Geodesic helpers for navigation: a spherical great-circle course and distance, a parser for
 * hemisphere-degrees-minutes text, and an ellipsoidal inverse solution on WGS 84 wrapped by
 * SGCourseAndDistance. The ellipsoidal routine calls itself to reduce pole and antipodal cases to
 * the general iteration. The spherical method takes radians and the WGS 84 methods take degrees;
 * distances come out in metres and courses in degrees.
 */
using System;
using System.Linq;
using USAL;

namespace CompactVAS
{
    class FCSGCalc
    {
       private const double EQURAD = 6378137.0;
       private const double iFLATTENING = 298.257223563;
        const double SGD_PI = 3.141592653589793; // M_PI
       const double GEOD_INV_PI = 3.141592653589793;


        public FCSGCalc()
        {
        
        }

        private static double ClampUnit(double v)
        {
            // Keeps acos arguments inside [-1, 1], since rounding can push a cosine slightly past
            // 1 and Math.Acos would then return NaN.
            return Math.Max(-1.0, Math.Min(1.0, v));
        }

        /// <summary>
        /// Quarter-meridian length over the equatorial radius, as a series in e2.
        /// </summary>
        private static double M0(double e2)
        {
            // With the WGS 84 e2 of about 0.00669 this gives about 1.5682, so 2*a*M0 below is
            // about 20,004 km, the pole-to-pole length.
            return SGD_PI * (1.0 - e2 * (0.25 + e2 * (0.046875 + e2 * 0.01953125))) / 2.0;
        }



        public void CourseAndDistance(double cur_lat_rad, double cur_lon_rad, double target_lat, double target_lon, out double course, out double dist)
        {
            double distance;

               
            distance = Math.Acos(ClampUnit(Math.Sin(cur_lat_rad) * Math.Sin(target_lat) + Math.Cos(cur_lat_rad) * Math.Cos(target_lat) * Math.Cos(cur_lon_rad - target_lon)));
          

         

            // One arc minute is one nautical mile, so 1 degree (0.01745 rad) becomes 60 nm and
            // then 111,120 m.
            double dist_nm = distance * 180.0 * 60.0 / Math.PI;

            dist = dist_nm * 1852;

            // Identical points have no course; it is reported as 0.
            if (distance == 0.0)
            {
                course = 0.0;
                return;
            }



           double dLon = (target_lon - cur_lon_rad);
         
           double y = Math.Sin(dLon);

            // The sign of sin(dLon) chooses between tc1 and 2*pi - tc1.
            if (y >= 0)
            {
                // Course is measured clockwise from north; with sin(dLon) of zero or more the
                // target lies east, and acos gives 0 to 180 degrees directly.
                double tc1 = Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(distance)) / (Math.Sin(distance) * Math.Cos(cur_lat_rad))));


                course = tc1 * 360 / (2 * Math.PI);
            }
            else
            {
                double tc1 = 2 * Math.PI - Math.Acos(ClampUnit((Math.Sin(target_lat) - Math.Sin(cur_lat_rad) * Math.Cos(distance)) / (Math.Sin(distance) * Math.Cos(cur_lat_rad))));

            course = tc1 * 360 / (2 * Math.PI);
          
            }


    
        }







        /// <summary>
        /// Parses text such as "N 41 50": a hemisphere letter, a space, up to three degree
        /// characters, a space, then at most two minute characters. That example gives 41 + 50/60 =
        /// 41.8333, and S or W make the value negative. Returns 0 on success, or -1 with val left
        /// at 0.
        /// </summary>
        public int StringToGPSCoord(String s, out double val)
        {

            val = 0.0;
            if (((s[0] != 'N') && (s[0] != 'S') && (s[0] != 'E') && (s[0] != 'W')) || (s[1] != ' '))
                return -1;

            int sig = ((s[0] == 'N') || (s[0] == 'E')) ? 1 : -1;

            s = s.Substring(2);
            int location = s.IndexOf(' ');
            if (location < 0 || location > 3)
                return -1;
            string substring = s.Substring(0,location);
            
            double p1;
            try
            {
                p1 = Convert.ToDouble(substring);
            }
            catch (FormatException )
            {
                return -1;
            }


            s = s.Substring(location + 1);

            if (s.Length > 2)
                return -1;
            
            substring = s.Substring(0, s.Length);
           
            double p2;

            try
            {
                p2 = Convert.ToDouble(substring);
            }
            catch (FormatException )
            {
                return -1;
            }


            val = sig * (p1 + p2 / 60.0);

            return 0;
        }
  /// <summary>
  /// Takes degrees and returns the initial azimuth from the first point in degrees and the
  /// ellipsoidal distance in metres; the back azimuth is dropped. If the iteration gives up, both
  /// outputs are 0.
  /// </summary>
  public void SGCourseAndDistance(double cur_lat, double cur_lon, double cur_alt, double target_lat, double target_lon, out double course, out double dist)
        {
            double course_back;
            geo_inverse_wgs_84(cur_alt, cur_lat, cur_lon, target_lat, target_lon, out course,  out course_back, out dist);

        }


    /// <summary>
    /// Iterative inverse geodesic on the WGS 84 ellipsoid: reduced latitudes, then a loop on the
    /// auxiliary longitude difference until it changes by at most 1e-10 rad, then a series for the
    /// distance. az1 is the azimuth at point 1 toward point 2, and az2 the azimuth at point 2
    /// pointing back, both in [0, 360).
    /// </summary>
    public int geo_inverse_wgs_84(
                    double alt,
                    double lat1, double lon1, double lat2, double lon2,
                    out double az1, out double az2, out double s)
    {

        double a = EQURAD;
        // b holds the inverse flattening here, so f becomes about 1/298.257 and semiminor about
        // 6,356,752 m.
        double b = iFLATTENING;
        int i = 0;
        double GeodToRad = 0.017453292519943295;
        double MAX_ERR = 1.0e-10;
        double eps = 1.0e-10;

        az1 = 0.0;
        az2 = 0.0;
        s = 0.0;

        /* set up WGS 84 parameters */
        double f;
        if ( b > 0.0 )
            f = 1.0 / b;
        else
            f = 0.0;
        double semiminor = a * (1.0 - f);

        double lat1r = lat1 * GeodToRad;
        double lon1r = lon1 * GeodToRad;
        double sinlat1 = Math.Sin(lat1r);
        double coslat1 = Math.Cos(lat1r);
        double lat2r = lat2 * GeodToRad;
        double lon2r = lon2 * GeodToRad;
        double sinlat2 = Math.Sin(lat2r);
        double coslat2 = Math.Cos(lat2r);

        /* SEE IF WE HAVE FINISHED BEFORE WE EVEN START */
        if (
                (Math.Abs (lat1 - lat2) < MAX_ERR) &&
                ((Math.Abs (lon1 - lon2) < MAX_ERR) ||
                (Math.Abs (Math.Abs (lat1) - 90.0) < MAX_ERR)))
        {
            // Coincident points, or two points at the same pole, give zero distance and zero
            // azimuths.
            az1 = 0.0;
            az2 = 0.0;
            s = 0.0;
            return (0);
        }

        /* first point on a pole: solve from the other point and swap the azimuths */
        if (Math.Abs(coslat1) < MAX_ERR)
        {
            if (Math.Abs(coslat2) < MAX_ERR)
            {
                // Pole to the other pole: half a meridian.
                s = 2 * a * M0(f * (2 - f));
                az1 = lat1 > 0 ? 180.0 : 0.0;
                az2 = lat1 > 0 ? 0.0 : 180.0;
                return 0;
            }
            // Swapping the points moves the pole into the second position, which the next branch
            // handles; the azimuths are then swapped back to match the caller's order.
            geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon1, out az1, out az2, out s);

            //Swap azimuths
            double swapping = az1;
            az1 = az2;
            az2 = swapping;

            return 0;
        }

        /* second point on a pole: half of the way over the opposite meridian */
        if (Math.Abs(coslat2) < MAX_ERR)
        {
            double Perpendicular_lon2 = lon1 + 180.0;

            geo_inverse_wgs_84(alt, lat1, lon1, lat1, Perpendicular_lon2, out az1, out az2, out s);

            s = s / 2.0;
            // The back azimuth is the departing one reversed and wrapped, so an az1 of 250 gives
            // 430, stored as 70.
            az2 = (az1 + 180.0);
            if (az2 > 360.0) 
                az2 = az2 - 360.0;
            return 0;
        }

        /* antipodal points */
        if ((Math.Abs(Math.Abs(lon1 - lon2) - 180.0) < MAX_ERR) && (Math.Abs(lat1 + lat2) < MAX_ERR))
        {
            double dist1, dist2;

            if (Math.Abs(lat1) < MAX_ERR)
            {
                // Both on the equator: the shortest path runs along a meridian over a pole.
                s = 2 * a * M0(f * (2 - f));
                return 0;
            }

            // Goes along the first point's latitude to the second longitude, then along that
            // meridian to the second latitude, and adds the two lengths.
            geo_inverse_wgs_84(alt, lat1, lon1, lat1, lon2, out az1, out az2, out dist1);

            geo_inverse_wgs_84(alt, lat2, lon2, lat1, lon2, out az1, out az2, out dist2);


            az2 = az1;
            s = dist1 + dist2;

            return 0;
        }


        /* SET UP SOME USEFUL VARIABLES */

        double dlon = lon2r - lon1r;
        double snum = dlon;

        // tan U = (1 - f) tan(latitude) gives the reduced latitude; its cosine and sine follow
        // without an arctangent.
        double hold = (1.0 - f) * sinlat1 / coslat1;
        double cosU1 = 1.0 / Math.Sqrt(1.0 + hold * hold);
        double sinU1 = hold * cosU1;

        hold = (1.0 - f) * sinlat2 / coslat2;
        double cosU2 = 1.0 / Math.Sqrt(1.0 + hold * hold);
        double sinU2 = hold * cosU2;

        double sinsnum, cossnum, v2, cosAz, sig, sinAlpha, cos2alpha, cos2sigm, C, d_snum;

        do
        {

            sinsnum = Math.Sin(snum);
            cossnum = Math.Cos(snum);
            v2 = Math.Sqrt(cosU2 * cosU2 * sinsnum * sinsnum + (cosU1 * sinU2 - sinU1 * cosU2 * cossnum) * (cosU1 * sinU2 - sinU1 * cosU2 * cossnum));
            cosAz = sinU1 * sinU2 + cosU1 * cosU2 * cossnum;
            sig = Math.Atan2(v2,cosAz);

            sinAlpha = cosU1 * cosU2 * sinsnum / v2;
            cos2alpha = 1.0 - sinAlpha*sinAlpha;

            // With a point on the equator the subtracted term is zero anyway, and skipping it
            // avoids dividing by cos2alpha, which is 0 for a line along the equator.
            if (sinU1 == 0.0 || sinU2 == 0.0)

                // a point on the equator
                cos2sigm = cosAz;
            else
                // general case

                cos2sigm = cosAz - 2.0*sinU1*sinU2/cos2alpha;


            C = f* cos2alpha*(4+f*(4-3*cos2alpha))/16.0;
            d_snum = snum;
            snum = dlon + (1 - C) * f * sinAlpha * (sig + C * v2 * (cos2sigm + C * cosAz * (-1 + 2 * cos2sigm * cos2sigm)));
       
                    // Gives up after more than 50 steps; all outputs stay 0.
                    if (i++ > 50)
                    {
                        return (i);
                    }

                }
                while (Math.Abs(d_snum - snum) > eps);

                double usq = cos2alpha * (a * a - semiminor * semiminor) / (semiminor * semiminor);
                double a_num = -(cosU1 * sinsnum);
                double b_num = sinU1 * cosU2 - cosU1 * sinU2 * cossnum;

                // Dividing by GeodToRad turns radians into degrees. Values within eps of zero snap
                // to 0 and negatives gain 360, so -90 comes back as 270.
                az2 = Math.Atan2( a_num, b_num) / GeodToRad;
                if (Math.Abs(az2) < eps) az2 = 0.0;
                if (az2 < 0) az2 = az2 + 360.0;

                a_num = cosU2 * sinsnum;
                b_num = cosU1 * sinU2 - sinU1 * cosU2 * cossnum;
                az1 = Math.Atan2(a_num, b_num) / GeodToRad;
                if (Math.Abs(az1) < eps) az1 = 0.0;
                if (az1 < 0) az1 = az1 + 360.0;

                double a1 = 1.0 + usq * (4096 + usq * (-768 + usq * (320 - 175 * usq))) / 16384;
                double a2 = usq * (256 + usq * (-128 + usq * (74 - 47 * usq))) / 1024;

                s = semiminor * a1 * (sig - a2 * v2 * (cos2sigm + a2 * (cosAz * (-1 + 2 * cos2sigm * cos2sigm) -
			        a2 * cos2sigm * (-3 + 4 * v2 * v2) * (-3 + 4 * cos2sigm * cos2sigm) / 6) / 4));


                return (0);
    }

    }
}
