/*
 * Generates a back-and-forth scan over an area built from the BasicScan leg's destination,
 * dimensions and angle, by chaining generators that the factory supplies for direct, HF, TF and RF
 * legs. Every sub-generator receives the same context and origin by reference, so each one starts
 * where the previous one ended, and the call order fixes the path. GenerateTraversal runs Prepare,
 * then alternates straight passes with sideways advances. ComputeWaypoints can then cut the path
 * at a startAt point and prepend a direct leg to that point.
 */
using System;
using System.Collections.Generic;

using FlightPlan;
using Utils;

namespace FPManager
{
    public class BasicScanWpGen : LegWpGen
    {
        const double ANGLE_EPSILON = 0.005;

        public BasicScanWpGen(Leg l)
            : base(l)
        {
        }

        /// <summary>
        /// Flies directly to a point next to a corner of the area, then adds an HF turn aligned
        /// with the first pass. The latDir and lonDir values from NearestVertex only decide the
        /// sideways offset of that point. Both are then reset to the signs of dim1 and dim2, and
        /// the caller relies on those reset values.
        /// </summary>
        private List<Waypoint> Prepare(AreaOfInterest aoi,
                                                out int latDir, out int lonDir,
                                                ref Context context, ref FlightData origin)
        {
            BasicScan bs = Leg as BasicScan;
            List<Waypoint> wps;

            Waypoint wp = new Waypoint(null, null, aoi.vertices[0].latitude, aoi.vertices[0].longitude, false, bs);

            wp = new Waypoint(aoi.NearestVertex(wp, out latDir, out lonDir));
            // Shifts the entry point sideways by half a separation. This matches the traversal
            // accumulator, which starts at separation/2.
            wp.Move((lonDir > 0 ? 90 : 270) + bs.angle, bs.separation/2);

            DFLeg leg = new DFLeg(bs.stage, bs.id, wp, null, null, bs.emergency);

            wps = LegFactory.GetGeneratorLeg(leg).ComputeWaypoints(ref context, ref origin);

            latDir = Math.Sign(bs.dim1);
            lonDir = Math.Sign(bs.dim2);

            Waypoint trueOrigin = wp;
            HFLeg hLeg = new HFLeg(bs.stage, bs.id, trueOrigin, null, null, bs.emergency,
                                   (latDir > 0 ? 0 : 180) + bs.angle, bs.turndirection, bs.d1, bs.d2, 1, null);

            HFLegWpGen hGen = LegFactory.GetGeneratorLeg(hLeg) as HFLegWpGen;

            // Only need these waypoints if HF turn is not direct.
            if (hGen.ProcedureType(origin) != HFLegWpGen.Procedure.Direct)
                wps.AddRange(hGen.ComputeWaypoints(ref context, ref origin));

            return wps;
        }


        /// <summary>
        /// Flies latDist along the scan angle, or along its reverse when latDir is negative,
        /// starting from origin.WP. This relies on the previous generator having updated origin to
        /// the end of its path.
        /// </summary>
        private List<Waypoint> GeneratePass(AreaOfInterest ap, int latDir, ref Context context, ref FlightData origin)
        {
            BasicScan bs = Leg as BasicScan;

            Waypoint wp = new Waypoint(origin.WP);
            wp.Move((latDir > 0 ? 0 : 180) + bs.angle, ap.latDist);

            TFLeg leg = new TFLeg(bs.stage, bs.id, wp, null, null, bs.emergency);

            return LegFactory.GetGeneratorLeg(leg).ComputeWaypoints(ref context, ref origin);


        }
        
        /// <summary>
        /// Builds two points from the current position: wp lies half a separation to the side and
        /// rfCenter a full separation to the side. Both are passed to an RF leg, which carries the
        /// path over to the next pass.
        /// </summary>
        private List<Waypoint> Advance(AreaOfInterest ap, int latDir, int lonDir, ref Context context, ref FlightData origin)
        {
            BasicScan bs = Leg as BasicScan;
            Waypoint rfCenter = new Waypoint(origin.WP);

            Waypoint wp = new Waypoint(rfCenter);
            wp.Move((lonDir > 0 ? 90 : 270) + bs.angle, bs.separation/2);

            rfCenter.Move((lonDir > 0 ? 90 : 270) + bs.angle, bs.separation);

            // Example: latDir = 1 (pass along the angle) and lonDir = 1 (stepping toward angle +
            // 90) give a right turn. Flipping either sign gives a left turn.
            Leg.TurnDir direction = latDir * lonDir > 0 ? Leg.TurnDir.Right : Leg.TurnDir.Left;

            RFLeg leg = new RFLeg(bs.stage, bs.id, rfCenter, null, null, bs.emergency,
                                      wp.latitude, wp.longitude, direction);

            return LegFactory.GetGeneratorLeg(leg).ComputeWaypoints(ref context, ref origin);
        }


        

        private List<Waypoint> GenerateTraversal(AreaOfInterest aoi, ref Context context, ref FlightData origin)
        {
            BasicScan bs = Leg as BasicScan;

            List<Waypoint> traversal;
            int latDir, lonDir; // latDir,lonDir depicts side of cardinal point relative to center
            
            // Example: lonDist = 100 and separation = 40 give width 140 and a loop limit of 120.
            // Passes run at acc 20, 60 and 100, with advances after the first two only, so there
            // are 3 passes and 2 turns. latDir flips after each advance, so consecutive passes
            // alternate direction.
            double width = aoi.lonDist + bs.separation;
            
            traversal = Prepare(aoi, out latDir, out lonDir, ref context, ref origin);
            
            for (double acc = bs.separation/2; acc < width - bs.separation/2; )
            {
                traversal.AddRange(GeneratePass(aoi, latDir, ref context, ref origin));
                acc += bs.separation;
                if (acc < width - bs.separation / 2)
                {
                    traversal.AddRange(Advance(aoi, latDir, lonDir, ref context, ref origin));
                    latDir *= -1;
                }
            }

            return traversal;
        }

        /// <summary>
        /// Planar point-to-segment distance on the raw coordinate pairs. normal is the projection
        /// parameter t, clamped to the nearer end when it falls outside [0, 1]. intersects is true
        /// only when the foot of the perpendicular lies on the segment. Example: p1 (0,0), p2
        /// (2,0), p3 (1,1) give t = 0.5, foot (1,0), distance 1.
        /// </summary>
        private double DistanceToSegment(Double[] p1, Double[] p2, Double[] p3, out bool intersects)
        {
            double dist, normal;
            Double[] proj, link;

            // General formula for distance from point to segment.

            double segm_diff1 = p2[0] - p1[0];
            double segm_diff2 = p2[1] - p1[1];
            if ((segm_diff1 == 0) && (segm_diff2 == 0))
            {
                throw new DivideByZeroException("p1 and p2 cannot be the same point");
            }
            normal =  ((p3[0] - p1[0]) * segm_diff1 + (p3[1] - p1[1]) * segm_diff2)/(segm_diff1 * segm_diff1 + segm_diff2 * segm_diff2);

            intersects = false;
            if (normal < 0)
            {
                proj = p1;
            }
            else if (normal > 1)
            {
                proj = p2;
            }
            else
            {
                intersects = true;
                proj = new Double[2]; proj[0] = p1[0] + normal * (p2[0] - p1[0]);
                proj[1] = p1[1] + normal * (p2[1] - p1[1]);
            }

            link = new Double[2]; link[0] = p3[0] - proj[0];
            link[1] = p3[1] - proj[1];
            dist = Math.Sqrt(Math.Pow(link[0], 2) + Math.Pow(link[1],2));

            
            return dist;

        }

        /// <summary>
        /// Among the segments whose perpendicular foot from startAtWp falls inside them, finds the
        /// closest one. It then removes every waypoint up to that segment's start, so the segment's
        /// end becomes the first waypoint. Zero-length segments are skipped through the caught
        /// exception. If no segment qualifies, the list is left unchanged.
        /// </summary>
        private void DeleteFromBeginningToStart(List<Waypoint> list, Waypoint startAtWp)
        {
            if (list.Count < 2) return;
            double? minDist;
            minDist = null;

            int segmenti = 0;

            for (int i = 0; i < list.Count - 1; i++)
            {
                bool intersects;
                Double[] p1 = { list[i].latitude.AsDouble(), list[i].longitude.AsDouble() };
                Double[] p2 = { list[i + 1].latitude.AsDouble(), list[i + 1].longitude.AsDouble() };
                Double[] p3 = { startAtWp.latitude.AsDouble(), startAtWp.longitude.AsDouble() };
                double dist;
                try
                {
                    dist = DistanceToSegment(p1, p2, p3, out intersects);
                }
                catch (DivideByZeroException)
                {
                    intersects = false;
                    dist = minDist.GetValueOrDefault();
                }
                if (intersects && (minDist == null || dist < minDist))
                {
                    minDist = dist;
                    segmenti = i;
                }
            }
            if (minDist != null)
            {
                log.DebugFormat("Removing from 0 to {0}.", segmenti + 1);
                list.RemoveRange(0, segmenti + 1);
            }
        }
        

        public override List<Waypoint> ComputeWaypoints(ref Context context, ref FlightData origin)
        {
            BasicScan bs = Leg as BasicScan;
            
            // Copied before the traversal advances origin. This lets the prepended direct leg to
            // startAt be computed from the true starting state, while origin itself ends at the
            // end of the scan for the following legs.
            FlightData preOrgin = new FlightData(origin);
            
            AreaOfInterest aoi = new AreaOfInterest(bs.destination, bs.dim1, bs.dim2, bs.angle);
            #region Logging
            String s = String.Format("flightplan: Area of Interest (lon,lat):\n    {0}, {1}\n    {2}, {3}\n    {4}, {5}\n    {6}, {7}\n", 
                                       aoi.vertices[0].longitude.AsDouble(),aoi.vertices[0].latitude.AsDouble(),
                                       aoi.vertices[1].longitude.AsDouble(),aoi.vertices[1].latitude.AsDouble(), 
                                       aoi.vertices[2].longitude.AsDouble(),aoi.vertices[2].latitude.AsDouble(),
                                       aoi.vertices[3].longitude.AsDouble(),aoi.vertices[3].latitude.AsDouble());
            log.Debug(s);
#endregion
            List<Waypoint> wps = GenerateTraversal(aoi, ref context, ref origin);


            // Cal redefinir l'inici del traçat
            if (bs.startAt != null && wps.Count > 0)
            {
                // -- Calcular la WP virtual
                Waypoint startWp = new Waypoint(null, null, bs.startAt[0], bs.startAt[1], false, bs);

                // -- Trobar punt on s'ajunta amb la ruta delimitada per startWp
                DeleteFromBeginningToStart(wps, startWp);

                DFLeg firstLeg = new DFLeg(Leg.stage, Leg.id, startWp, null, null, Leg.emergency);
                List<Waypoint> prestart = LegFactory.GetGeneratorLeg(firstLeg).ComputeWaypoints(ref context, ref preOrgin);
                // -- cal canviar-ho tot al principi
                wps.InsertRange(0, prestart);
            }
            log.DebugFormat("Number of waypoints amounts to {0}.", wps.Count);

            return wps;
        }

    }



}
