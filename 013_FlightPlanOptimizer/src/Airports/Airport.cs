/*
 * Pairs a display name with an optional Waypoint, and ToString returns just the name.
 */
namespace FlightPlan.Optimizer.Airports
{
    public class Airport
    {
        public Airport()
        {
            Name = "";
            Waypoint = null;
        }
        public Airport(string name, Waypoint waypoint)
        {
            Name = name;
            Waypoint = waypoint;
        }
        /// <summary>
        /// Builds the waypoint from raw latitude and longitude, passing true with the latitude,
        /// false with the longitude and null for the other fields.
        /// </summary>
        public Airport(string name, double lat, double lon)
            : this(name, new Waypoint(null,null,new GPSCoords(lat,true),new GPSCoords(lon,false),false,null))
        {
        }
        public string Name { get; set; }
        public Waypoint Waypoint { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
