/*
 * Exposes the two native sgwrapper WGS-84 geodesic calls inside the FlightGear namespace. Their
 * parameter lists match the managed Geodesy methods in the same namespace.
 */
using System.Runtime.InteropServices;

namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// DllImports of geodesy functions from sgwrapper.
    /// </summary>
    public static class DllGeodesy
    {
        /// <summary>
        /// Direct problem: a start point, azimuth and distance go in, and the end point and azimuth
        /// come out.
        /// </summary>
        [DllImport("sgwrapper", EntryPoint="SG_geo_direct_wgs_84")]
        public extern static int SG_geo_direct_wgs_84 (double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2);
                        
        [DllImport("sgwrapper", EntryPoint="SG_geo_inverse_wgs_84")]
        public extern static int SG_geo_inverse_wgs_84 (double alt, double lat1, double lon1, double lat2, double lon2, out double az1, out double az2, out double s);
    }
}
