using System.Collections.Generic;

namespace VirtualAutopilot.Rover
{
    // used in RoverPacket transmission
    // calls from ECEF vector to Waypoint class of USAL.interfaces
    public class ECEFWaypoint
    {
        /// <summary>
        /// Plain data holder. fly_over is never set by either constructor, so it defaults to false.
        /// </summary>
        public double latitude;
        public double longitude;
        public float altitude;
        public float speed;
        public bool fly_over;

        // empty constructor (mandatory, see usage in "List<ECEFWaypoint> wp_list = 
        // new List<ECEFWaypoint>()" in "FGRoover_Interface.cs")
        public ECEFWaypoint(){}

        // comprehensive constructor
        public ECEFWaypoint(double lat, double lon, float alt, float spd)
        {
            latitude = lat;
            longitude = lon;
            altitude = alt;
            speed = spd;
        }

    }
}
