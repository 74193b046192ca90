using System;

namespace VirtualAutopilot.Rover
{
    /// <summary>
    /// Position conversions for the Rover, whose waypoints are north/east offsets in feet from the
    /// origin of its frame (ApProperties.xml origin_lat, origin_lon, in degrees).
    /// </summary>
    public class Formulation
    {
        const double A = 6378137.0, E2 = 0.00669437999014, M_TO_FT = 1 / 0.3048;

        /// <summary>
        /// Round-earth (WGS-84 radii of curvature at the origin) offsets of a position given in
        /// radians: north = dLat x meridian radius, east = dLon x prime-vertical radius x cos(origin lat).
        /// </summary>
        public NEDWaypoint RoundEarthLatLon_2_NED(double latRad, double lonRad)
        {
            ApProperties ap = GlobalArea_VAS.getInstance().appoperties;
            double lat0 = ap.origin_lat * Math.PI / 180, lon0 = ap.origin_lon * Math.PI / 180;
            double s = Math.Sin(lat0);
            double rN = A / Math.Sqrt(1 - E2 * s * s);
            double rM = rN * (1 - E2) / (1 - E2 * s * s);
            NEDWaypoint ned = new NEDWaypoint();
            ned.posNorth_ft = (latRad - lat0) * rM * M_TO_FT;
            ned.posEast_ft = (lonRad - lon0) * rN * Math.Cos(lat0) * M_TO_FT;
            return ned;
        }
    }
}
