/*
 * Enumerations of the heading, altitude and speed lock modes, each ending in NONE, and a second
 * set of the sgwrapper geodesy imports.
 */
using VirtualAutopilotInterface;


namespace VirtualAutopilot.FlightGear
{
    public enum HeadingLocks
    {
        WINGS_LEVEL,
        HEADING_BUG,
        TRUE_HEADING,
        CDI_COURSE,
        NONE
    };
    public enum AltitudeLocks
    {
        VERTICAL_SPEED,
        PITCH,
        AoA,
        ALTITUDE,
        AGL,
        Glidesclope,
        NONE
    };
    public enum SpeedLocks
    {
        SP_THROTTLE,
        SP_PITCH_TRIM,
        NONE
        
    };

    /// <summary>
    /// The same two imports as VirtualAutopilot.DllGeodesy, here with StdCall stated and the method
    /// names used as entry points.
    /// </summary>
    public static class DllGeodesy
    {
        [System.Runtime.InteropServices.DllImport("sgwrapper",
                                CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int SG_geo_direct_wgs_84(double alt, double lat1, double lon1, double az1, double s, out double lat2, out double lon2, out double az2);
        [System.Runtime.InteropServices.DllImport("sgwrapper",
                                CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int SG_geo_inverse_wgs_84(double alt, double lat1, double lon1, double lat2, double lon2, out double az1, out double az2, out double s);
    }
}
