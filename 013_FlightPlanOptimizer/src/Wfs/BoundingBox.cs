namespace FlightPlan.Optimizer.Wfs
{
    /// <summary>
    /// Class representing a bounding box.
    /// </summary>
    public class BoundingBox
    {
        // Attributes
        /// <summary>
        /// Latitude of the first vertex.
        /// </summary>
        public double Lat1 { get; set; }    // first left
        
        /// <summary>
        /// Longitude of the first vertex.
        /// </summary>
        public double Lon1 { get; set; }
        
        /// <summary>
        /// Latitude of the second vertex.
        /// </summary>
        public double Lat2 { get; set; }    // last right
        
        /// <summary>
        /// Longitude of the second vertex.
        /// </summary>
        public double Lon2 { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BoundingBox() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lat1">Latitude of the first bounding vertex.</param>
        /// <param name="lon1">Longitude of the first bounding vertex.</param>
        /// <param name="lat2">Latitude of the second bounding vertex.</param>
        /// <param name="lon2">Longitude of the second bounding vertex.</param>
        public BoundingBox(double lat1, double lon1, double lat2, double lon2)
        {
            this.Lat1 = lat1;
            this.Lon1 = lon1;
            this.Lat2 = lat2;
            this.Lon2 = lon2;
        }

        /// <summary>
        /// Is the specified point inside this box?
        /// </summary>
        /// <param name="wp">Waypoint to check.</param>
        /// <returns>True if the waypoint lies inside the box; otherwise, false.</returns>
        public bool IsInside(global::FlightPlan.Waypoint wp)
        {
            // A null waypoint counts as outside.
            if (wp == null)
                return false;

            // lat
            double lat = wp.latitude.AsDouble();
            // Requires Lat1 <= Lat2 and Lon1 <= Lon2; there is no handling for boxes crossing the
            // antimeridian.
            if (lat < Lat1 || lat > Lat2)
                return false;

            // Lon
            double lon = wp.longitude.AsDouble();
            if (lon < Lon1 || lon > Lon2)
                return false;

            return true;
        }
    }
}
