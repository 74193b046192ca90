/*
 * Builds a four-corner area around a destination waypoint from two signed dimensions and an angle,
 * and picks the corner a scan should start from. The constructor stores the sign and the magnitude
 * of each dimension separately. NearestVertex combines the stored signs with the chosen corner to
 * tell the caller which way to sweep from that corner.
 */
using System;
namespace FPManager
{
    public class AreaOfInterest
    {
        public FlightPlan.Waypoint[] vertices;
        public double azimuth;
        /// <summary>
        /// Sign of dim1 (-1, 0 or 1), kept apart from its magnitude in latDist. NearestVertex hands
        /// this sign back, flipped or not depending on the corner it picks.
        /// </summary>
        private int latDir;
        private int lonDir;
        public double latDist;
        public double lonDist;

        public AreaOfInterest(FlightPlan.Waypoint dest, double dim1, double dim2, double angle)
        {
            this.azimuth = angle;
            this.latDir = Math.Sign(dim1);
            this.latDist = Math.Abs(dim1);
            this.lonDir = Math.Sign(dim2);
            this.lonDist = Math.Abs(dim2);

            this.vertices = new FlightPlan.Waypoint[4];
            // Vertex 2 is the destination itself. Vertices 3 and 1 are offset from it by dim1 and
            // dim2 along bearings shifted by the angle. Vertex 0 is offset by both dimensions and
            // then rotated about the destination by the angle.
            this.vertices[0] = new FlightPlan.Waypoint(dest); this.vertices[0].Move(0, -dim1); this.vertices[0].Move(90, -dim2); this.vertices[0].Rotate(dest, angle);
            this.vertices[1] = new FlightPlan.Waypoint(dest); this.vertices[1].Move(270 + angle, dim2);
            this.vertices[2] = new FlightPlan.Waypoint(dest);
            this.vertices[3] = new FlightPlan.Waypoint(dest); this.vertices[3].Move(180 + angle, dim1);
        }

        public FlightPlan.Waypoint NearestVertex(FlightPlan.Waypoint wp, out int latDir, out int lonDir)
        {
            int idDir = wp.Distance(vertices[0]) < wp.Distance(vertices[1]) ? 0 : 1;
            int idEsq = wp.Distance(vertices[2]) < wp.Distance(vertices[3]) ? 2 : 3;
            // Two pairwise comparisons and a final one pick the closest corner. Distances are
            // compared with a strict less-than, so on a tie the later index wins.
            int id = wp.Distance(vertices[idDir]) < wp.Distance(vertices[idEsq]) ? idDir : idEsq;
            latDir = this.latDir;
            lonDir = this.lonDir;
            // Example: dim1 = -100 and dim2 = 50 store the signs (-1, 1). If vertex 2 is nearest,
            // the caller gets (1, -1).
            switch (id)
            {
                case 0: break;
                case 1: latDir = -this.latDir; lonDir = this.lonDir; break;
                case 2: latDir = -this.latDir; lonDir = -this.lonDir; break;
                case 3: latDir = this.latDir; lonDir = -this.lonDir; break;
            }

            return vertices[id];
        }

        public override string ToString()
        {
            return String.Format("({0},{1}), ({2},{3}), ({4},{5}), ({6},{7})", vertices[0].latitude.AsDouble(), vertices[0].longitude.AsDouble(), vertices[1].latitude.AsDouble(), vertices[1].longitude.AsDouble(), vertices[2].latitude.AsDouble(), vertices[2].longitude.AsDouble(), vertices[3].latitude.AsDouble(), vertices[3].longitude.AsDouble());
        }
    }
}
