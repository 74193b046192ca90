/*
 * Native imports from sgwrapper: the direct function maps a start point, azimuth and distance to
 * an end point and azimuth, and the inverse function maps two points to both azimuths and the
 * distance.
 */
namespace VirtualAutopilot
{
    public static class DllGeodesy
    {
        [System.Runtime.InteropServices.DllImport("sgwrapper", EntryPoint = "SG_geo_direct_wgs_84")]
        public static extern int SG_geo_direct_wgs_84(double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2);
        [System.Runtime.InteropServices.DllImport("sgwrapper", EntryPoint = "SG_geo_inverse_wgs_84")]
        public static extern int SG_geo_inverse_wgs_84(double alt, double lat1, double lon1, double lat2, double lon2, out double az1, out double az2, out double s);
    }
}
