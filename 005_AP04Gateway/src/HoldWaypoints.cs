/*
 * Builds and walks a four-waypoint holding square around the aircraft's current position, which it
 * reads from the GlobalArea singleton. GenerateHoldWP fills the four slots with the corners of the
 * square. FlyNextWaypoint takes the current corner index, picks the next two corners cyclically,
 * and returns the next corner together with the lead distance for the turn toward the corner after
 * it. ClearHoldwps nulls the slots, and FlyNextWaypoint then fails until GenerateHoldWP runs
 * again.
 */
using System;
using System.Collections;

namespace AP04_Gateway
{
    public class HoldWaypoints
    {
        // attributo per creare gli FCSG
        private FCSGCalc FCSGMaths = new FCSGCalc();

        /// <summary>
        /// Holds exactly four slots, indexed 0 to 3; entries are replaced in place and are never
        /// added or removed after construction.
        /// </summary>
        private System.Collections.ArrayList HOLDwps = System.Collections.ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// This is the side of the square; GenerateHoldWP halves it with integer division, so 2000
        /// gives steps of 1000 and an odd value loses its remainder.
        /// </summary>
        public  int distance_for_wps = 2000;

        public HoldWaypoints()
        {
            // creo 4 waypoint temporanei per l' HOLD
            for (int i = 0; i < 4; i++)
            {
                HOLDwps.Add(null);
            }
        }
        // resetta i waypoint nell' ArrayList
        public void ClearHoldwps()
        {
            for (int i = 0; i < HOLDwps.Count; i++)
            {
                HOLDwps[i] = null;
            }
        }

        public double CalculateFlybyDistance(Waypoint wp1, Waypoint wp2)
        {
            double FlyByDistance = 0.0;
            // (p1,q1) runs from the aircraft to wp1 and (p2,q2) runs from wp1 to wp2, both as raw
            // degree differences. The acos of their normalized dot product is the turn angle at
            // wp1, in radians. If the aircraft sits on wp1, or wp1 and wp2 coincide, a norm is
            // zero and the result is NaN.
            double p1 = wp1.target_lat - GlobalArea.getInstance().All_Chunks.Latitude;
            double q1 = wp1.target_lon - GlobalArea.getInstance().All_Chunks.Longitude;
            double p2 = wp2.target_lat - wp1.target_lat;
            double q2 = wp2.target_lon - wp1.target_lon;
            FlyByDistance = Math.Acos((p1 * p2 + q1 * q2) / ((Math.Sqrt(p1 * p1 + q1 * q1)) * (Math.Sqrt(p2 * p2 + q2 * q2))));
            // The turn radius V²/(g·tan bank), with the bank converted from degrees by pi/180, is
            // multiplied by tan(angle/2) to give the lead distance. Example: airspeed 30 and bank
            // 30° give a radius of 900/(9.8·0.577) ≈ 159; a 90° turn gives tan 45° = 1, so the
            // lead is about 159.
            double FlybyDistance = ((Math.Pow((double)GlobalArea.getInstance().All_Chunks.True_airspeed, 2)) / (9.8 * Math.Tan(GlobalArea.getInstance().uavInfo.bank_angle * 0.01745329252)) * Math.Tan(FlyByDistance / 2));

            return FlybyDistance;
        }

        // viene riempito il "waypoint" con i waypoint corrispondenti a
        // "index","index+1" e "index+2". il flybydistance è calcolato 
        // tra il waypoint "index" e "index+1".
        public void FlyNextWaypoint(int index, out Waypoint waypoint, out double flybydistance)
        {
            waypoint = null;
            flybydistance = 0.0;
            Waypoint next;
            int next_idx = 0;
            int nextnext_idx = 0;

            Calculate_next_indexes(index, out next_idx, out nextnext_idx);

            // The slots are null before GenerateHoldWP runs and after ClearHoldwps, and
            // CalculateFlybyDistance then throws on the null waypoint.
            waypoint = (Waypoint)HOLDwps[next_idx];
            next = (Waypoint)HOLDwps[nextnext_idx];

            flybydistance = CalculateFlybyDistance(waypoint, next);
        }
        // calcola gli indici del prossimo waypoint e del successico 
        private void Calculate_next_indexes(int index, out int next, out int nextnext)
        {
            switch (index)
            {
                // Index -1 starts the pattern at corner 0; indexes 0 to 3 advance cyclically, so 2
                // gives 3,0 and 3 gives 0,1.
                case -1:
                    {
                        next = 0;
                        nextnext = 1;
                        break;
                    }
                case 0:
                    {
                        next = 1;
                        nextnext = 2;
                        break;
                    }
                case 1:
                    {
                        next = 2;
                        nextnext = 3;
                        break;
                    }
                case 2:
                    {
                        next = 3;
                        nextnext = 0;
                        break;
                    }
                case 3:
                    {
                        next = 0;
                        nextnext = 1;
                        break;
                    }
                default:
                    {
                        // Any other index yields -1, and the ArrayList indexer in FlyNextWaypoint
                        // then throws ArgumentOutOfRangeException.
                        next = -1;
                        nextnext = -1;
                        break;
                    }
            }
        }


        public void GenerateHoldWP()
        {
            double targetLatitude;
            double targetLongitude;
            double targetAltitude;

            // Heading and position are read once, so all four corners share one origin even if
            // telemetry changes while they are built.
            double originHeading = GlobalArea.getInstance().All_Chunks.Yaw;
            double originLatitude = GlobalArea.getInstance().All_Chunks.Latitude;
            double originLongitude = GlobalArea.getInstance().All_Chunks.Longitude;

            // Each corner takes two geodesic steps of half a side: first along the heading or
            // heading+180 from the origin, then sideways at heading±90 from that point.
            Geodesy.geo_direct_wgs_84(0, originLatitude, originLongitude, originHeading, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);

            double originLatitude2 = targetLatitude;
            double originLongitude2 = targetLongitude;
            Geodesy.geo_direct_wgs_84(0, originLatitude2, originLongitude2, originHeading + 90, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);

            // The corners are, in order, ahead/+90, behind/+90, behind/−90 and ahead/−90, so
            // indexes 0→1→2→3→0 trace the square's edges one after another.
            HOLDwps[0] = new Waypoint(targetLatitude, targetLongitude, true, 0);

            Geodesy.geo_direct_wgs_84(0, originLatitude, originLongitude, originHeading + 180, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);
            originLatitude2 = targetLatitude;
            originLongitude2 = targetLongitude;
            Geodesy.geo_direct_wgs_84(0, originLatitude2, originLongitude2, originHeading + 90, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);

            HOLDwps[1] = new Waypoint(targetLatitude, targetLongitude, true, 1);

            Geodesy.geo_direct_wgs_84(0, originLatitude, originLongitude, originHeading + 180, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);
            originLatitude2 = targetLatitude;
            originLongitude2 = targetLongitude;
            Geodesy.geo_direct_wgs_84(0, originLatitude2, originLongitude2, originHeading - 90, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);
            HOLDwps[2] = new Waypoint(targetLatitude, targetLongitude, true, 2);

            Geodesy.geo_direct_wgs_84(0, originLatitude, originLongitude, originHeading, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);
            originLatitude2 = targetLatitude;
            originLongitude2 = targetLongitude;
            Geodesy.geo_direct_wgs_84(0, originLatitude2, originLongitude2, originHeading - 90, distance_for_wps / 2, out targetLatitude, out targetLongitude, out targetAltitude);
            HOLDwps[3] = new Waypoint(targetLatitude, targetLongitude, true, 3);
        }
    }
}
