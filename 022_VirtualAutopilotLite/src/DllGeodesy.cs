/*
 * Declares P/Invoke entry points into the native sgwrapper library for the WGS-84 direct and
 * inverse geodesic problems. Each call returns its results through out parameters, plus an int
 * status.
 */
using System.Runtime.InteropServices;

namespace VirtualAutopilotLite
{
    public static class DllGeodesy
    {
        [DllImport("sgwrapper", EntryPoint="SG_geo_direct_wgs_84")]
        public extern static int SG_geo_direct_wgs_84 (double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2);
        
        
                
        [DllImport("sgwrapper", EntryPoint="SG_geo_inverse_wgs_84")]
        public extern static int SG_geo_inverse_wgs_84 (double alt, double lat1, double lon1, double lat2, double lon2, out double az1, out double az2, out double s);

    }
}
