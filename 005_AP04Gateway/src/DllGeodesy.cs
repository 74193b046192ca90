/*
 * Declares calls into the native sgwrapper library for geodesy on the WGS-84 ellipsoid. The direct
 * call takes a start point, an azimuth and a distance and returns an end point and azimuth; the
 * inverse call takes two points and returns both azimuths and the distance.
 */
using System;
using System.Runtime.InteropServices;

namespace AP04_Gateway
{
    public static class DllGeodesy
    {
        [DllImport("sgwrapper", EntryPoint = "SG_geo_direct_wgs_84")]
        public static extern Int32 SG_geo_direct_wgs_84(
            Double alt,
            Double lat1,
            Double lon1,
            Double az1,
            Double s,
            out Double lat2,
            out Double lon2,
            out Double az2);

        [DllImport("sgwrapper", EntryPoint = "SG_geo_inverse_wgs_84")]
        public static extern Int32 SG_geo_inverse_wgs_84(
            Double alt,
            Double lat1,
            Double lon1,
            Double lat2,
            Double lon2,
            out Double az1,
            out Double az2,
            out Double s);
    }
}
