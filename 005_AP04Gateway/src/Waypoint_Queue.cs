/*
 * Keeps the flight plan as a fixed list of 25 slots. Slots 0 to 15 hold waypoints from SET_WP
 * frames, and slots 21 to 24 hold landing waypoints built around a runway or the current position.
 * Add_Waypoint and RemovePreviousWayPoint change single plan slots and count the filled ones; that
 * count drives the flight-plan flag that FP reports. FlyNextWaypoint walks the plan cyclically to
 * pick the next waypoint and a fly-by distance, and the landing methods fill and read the landing
 * slots.
 */
using System;
using System.Collections;
using System.Linq;

namespace AP04_Gateway
{
    public class Waypoint_Queue
    {
        /// <summary>
        /// Returns the flag that Add_Waypoint sets and that RemovePreviousWayPoint or ClearFP
        /// clear.
        /// </summary>
        public bool FP()
        {
            if (flightplan)
                return true;
            else
                return false;
        }
        FCSGCalc FCSGMaths = new FCSGCalc();
        public ArrayList FPQueue = ArrayList.Synchronized(new ArrayList()); //16 waypoints + 8 landing WP
        /// <summary>
        /// The number of filled slots among 0 to 15; when it drops to zero the plan counts as
        /// empty.
        /// </summary>
        int CountWP = 0;
        bool flightplan = false;
        /// <summary>
        /// Add_Waypoint and RemovePreviousWayPoint refuse any index at or above this; only the
        /// landing generators write slots 21 to 24.
        /// </summary>
        int WPReservedListCount = 16; //Max number of waypoint recived from GCS

        public Waypoint_Queue()
        {
            // Filling the list with 25 nulls makes every index from 0 to 24 valid, which the index
            // assignments in the landing methods need.
            for (int i = 0; i < 25; i++) { FPQueue.Add(null); }
        }

        private void CloneWP(Waypoint inwp, out Waypoint outwp)
        {
            outwp = new Waypoint();
            outwp.activated = inwp.activated;
            outwp.index = inwp.index;
            outwp.target_alt = inwp.target_alt;

            outwp.target_lat = inwp.target_lat / Math.PI / 180;
            outwp.target_lon = inwp.target_lon / Math.PI / 180;

            // These assignments decide the stored values: the input divided by Global.DEG_TO_RAD.
            // GET_WP in _ProcessArea multiplies by the same constant when it answers.
            outwp.target_lat = inwp.target_lat / Global.DEG_TO_RAD; //deg
            outwp.target_lon = inwp.target_lon / Global.DEG_TO_RAD; //deg
        }

        /// <summary>
        /// Stores a converted copy, not the caller's object, at the waypoint's own index. A filled
        /// slot is replaced; the count stays the same in that case because it is lowered first and
        /// raised after.
        /// </summary>
        public void Add_Waypoint(Waypoint new_WP) //vai buscar Lat, Lon e Alt do WP actual e substitui-o pelo novo
        {
            Waypoint clone_new_WP = new Waypoint();
            CloneWP(new_WP, out clone_new_WP);

            // An index outside 0 to 15 throws ArgumentException, which reaches whoever called
            // postProcessPacket with the SET_WP frame.
            if (clone_new_WP.index >= 0 && clone_new_WP.index < WPReservedListCount) //primeiro verifica 
            {
                if (FPQueue[clone_new_WP.index] != null)//caso exista waypoint com o mesmo indeice temos que diminuir o contador
                {
                    CountWP--;
                }
                // RemoveAt followed by Insert at the same index keeps the list at 25 entries and
                // leaves every other slot where it was.
                FPQueue.RemoveAt(clone_new_WP.index); //remove o current waypoint do indice indicado
                FPQueue.Insert(clone_new_WP.index, clone_new_WP); //adicionar novo WP com o index do que acabou de sair
                CountWP++;
                flightplan = true;
            }
            else
            {
                throw new ArgumentException("Out of range!");
            }
        }

        /// <summary>
        /// Empties one plan slot and ignores an index outside 0 to 15. Emptying the last filled
        /// slot clears the plan flag and also resets GlobalArea's AutoWPIndex to -1 and its current
        /// waypoint to null.
        /// </summary>
        public void RemovePreviousWayPoint(int index)
        {
            if (index >= 0 && index < WPReservedListCount) //primeiro verifica 
            {
                if (FPQueue[index] != null) CountWP--; //so conta se o indice tinha waypoint
                FPQueue[index] = null; //remove o current waypoint do indice indicado
                if (CountWP == 0)//caso FP fique vazio
                {
                    flightplan = false;
                    GlobalArea.getInstance().AutoWPIndex = -1;
                    GlobalArea.getInstance().current_waypoint = null;
                }
            }
            else
            {
                //nao devia acontecer
            }

        }

        /// <summary>
        /// Empties slots 0 to 15 and resets the count and the flag; landing slots 21 to 24,
        /// AutoWPIndex and the current waypoint are left as they are.
        /// </summary>
        public void ClearFP()
        {
            for (int i = 0; i < WPReservedListCount; i++) { FPQueue[i] = null; }
            CountWP = 0;
            flightplan = false;
        }

        /// <summary>
        /// Searches forward from the slot after index for a filled slot, wrapping from 15 to 0, and
        /// never returns index itself. Example: with index 3 and slots 7 and 3 filled it returns 7.
        /// With only slot 3 filled it comes back round to 3 and returns false with -999.
        /// </summary>
        private bool Find_nextWP_onQueue(int index, out int nextWP_index)
        {
            bool find = false; //find next WP
            bool complete_lock = false; //ockd when completed 360º lap - there is only one single WP on the list
            int tempIndex = index;
            if (tempIndex == 15) tempIndex = -1;
            while (!find && !complete_lock)
            {
                tempIndex++;
                if (tempIndex == index) //total lap
                {
                    complete_lock = true;
                    find = false;
                }
                else
                {
                    if (FPQueue[tempIndex] != null)
                    {
                        find = true;
                    }
                }
                // Wrapping after slot 15 makes the next increment check slot 0, so landing slots
                // are never searched.
                if (!find && tempIndex == 15) tempIndex = -1;
            }

            if (find)
            {
                nextWP_index = tempIndex;
                return true;
            }
            else
            {
                nextWP_index = -999;
                return false;
            }
        }

        /// <summary>
        /// Takes the third output of each Geodesy call as a side of the triangle formed by the
        /// current position, wp1 and wp2. d1 runs from wp1 to wp2, d2 from the current position to
        /// wp1, and c2 from wp2 to the current position.
        /// </summary>
        public double CalculateFlybyDistance(Waypoint wp1, Waypoint wp2)
        {
            //calcular distância de breaking
            double micAlt = GlobalArea.getInstance().All_Chunks.Altitude;
            double cur_lat = GlobalArea.getInstance().All_Chunks.Latitude, cur_lon = GlobalArea.getInstance().All_Chunks.Longitude;
            double target_airspeed = GlobalArea.getInstance().All_Chunks.True_airspeed;


            // Half of a 40 degree bank: 20 degrees, about 0.349 rad.
            double HALF_BREAK_BANK_RAD = 0.5 * (40.0 / 180) * Math.PI;

            double lat_dest, lon_dest, c_dest_1;
            double lat1, lon1, c_1;
            double lat2, lon2, c_2;

            Geodesy.geo_inverse_wgs_84(micAlt, cur_lat, cur_lon, wp1.target_lat, wp1.target_lon, out lat_dest, out lon_dest, out c_dest_1);
            Geodesy.geo_inverse_wgs_84(micAlt, wp1.target_lat, wp1.target_lon, wp2.target_lat, wp2.target_lon, out lat1, out lon1, out c_1);
            Geodesy.geo_inverse_wgs_84(micAlt, wp2.target_lat, wp2.target_lon, cur_lat, cur_lon, out lat2, out lon2, out c_2);

            // calc distance of breaking
            double v1 = target_airspeed;
            double c1 = c_1;
            double c2 = c_2;
            double d1 = c1;
            double d2 = c_dest_1;
            // The law of cosines gives theta, the angle at wp1 between the leg to the current
            // position and the leg to wp2.
            double theta = Math.Acos(((Math.Pow(d1, 2) + Math.Pow(d2, 2) - Math.Pow(c2, 2))) / (2 * d1 * d2)); //angle of turn
            // Example: v1 = 25 m/s and theta = 90 degrees give 625 / (9.8 * tan 20° * tan 45°) =
            // 625 / 3.57, about 175 m; a smaller theta gives a longer distance.
            double breakingDistance = Math.Pow(v1, 2) / (9.8 * Math.Tan(HALF_BREAK_BANK_RAD) * Math.Tan(theta / 2)); //theta
            return breakingDistance;
        }

        /// <summary>
        /// FPQueue &type
        /// </summary>
        /// <param name="index">current_FPQueue_index</param>
        /// <param name="waypoint">returns current WP</param>
        /// <param name="flybydistance">Returns flying distance</param>
        /// <returns></returns>
        public int FlyNextWaypoint(int index, out Waypoint waypoint, out double flybydistance)
        {
            // Return codes: 2 when a next waypoint and one after it exist at least 300 m apart,
            // with the computed fly-by distance. 1 when only the next waypoint counts, with a
            // fixed 100. 0 when no other filled plan slot is found, with null and -999.
            waypoint = null;
            flybydistance = 0.0; //reset distance
            Waypoint nextWaypoint;
            bool find = false, find2 = false; //find next WP
            int nextWP_index;

            find = Find_nextWP_onQueue(index, out nextWP_index);

            if (find) //ha um WP
            {
                waypoint = (Waypoint)FPQueue[nextWP_index];

                int nextWP_index2;
                // Searching again from the found slot gives the waypoint after it; if only that
                // one slot is filled, the search wraps back and returns false.
                find2 = Find_nextWP_onQueue(nextWP_index, out nextWP_index2);
                if (find2)
                {
                    nextWaypoint = (Waypoint)FPQueue[nextWP_index2];

                    //*verifica se os 2 WPs nao estão demasiado proximos, evitar os circulos
                    double azimuth = 0.0, distance = 0.0;
                    FCSGMaths.SGCourseAndDistance(waypoint.target_lat,
                                                  waypoint.target_lon,
                                                  GlobalArea.getInstance().All_Chunks.Altitude,
                                                  nextWaypoint.target_lat,
                                                  nextWaypoint.target_lon,
                                                  out azimuth, out distance);
                    // Two waypoints less than 300 m apart are handled as if there were no
                    // following one, which leads to return code 1.
                    if (distance < 300) find2 = false; //est force to be indenpendent. only turns
                }

                if (find2) //caso exista um waypoint seguinte 
                {
                    nextWaypoint = (Waypoint)FPQueue[nextWP_index2];
                    //calcular distância e devolver
                    flybydistance = CalculateFlybyDistance(waypoint, nextWaypoint);
                    return 2; //provem de uma lista. waypoint valid
                }
                else //nao há waypoint seguinte
                {
                    nextWP_index2 = -999;
                    flybydistance = 100.0; //distancia de flyby
                    return 1; //provem de uma lista. waypoint valid
                }
            }
            else  //nao ha WP. Caso em que vai entrar nos WPs automáticos
            {
                waypoint = null;
                flybydistance = -999;
                return 0; //current FPQueue_index - WP do indice 255 pode ser indicado como presente e não é válido
            }
        }


        /// <summary>
        /// Builds landing slots 21 to 24 with the current position and yaw standing in for the
        /// runway. Slot 24 is 2000 m ahead along the heading, and slot 23 is 50 m behind. Slot 22
        /// lies a further 40 s at approach speed behind 23, and slot 21 lies 25 s at that speed
        /// from 22 at heading plus 90 degrees. Example at 20 m/s: 22 is 800 m behind 23, and 21 is
        /// 500 m from 22.
        /// </summary>
        public void GenerateAutomaticLandWP()
        {
            double latitude = 0.0, longitude = 0.0, azimuth = 0.0;

            double viaDistance = 2000.0; //2000m de afastamento da Aterragem
            double crosswind = 25.0; //25s a andar no vento lateral
            double downwind = 40.0; //40s a andar no downwind

            double RunwayLatitude = GlobalArea.getInstance().All_Chunks.Latitude;
            double RunwayLongitude = GlobalArea.getInstance().All_Chunks.Longitude;
            double UAVPosAzimuth;
            double UAVVelocity = GlobalArea.getInstance().uavInfo.UAVAppSpeedMpS;

            azimuth = GlobalArea.getInstance().All_Chunks.Yaw; //current UAV heading

            //waypoint 5
            Geodesy.geo_direct_wgs_84(0, RunwayLatitude, RunwayLongitude, azimuth, viaDistance,
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[24] = new Waypoint(latitude, longitude);

            //waypoint 4
            Geodesy.geo_direct_wgs_84(0, RunwayLatitude, RunwayLongitude, azimuth + 180, 50,
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[23] = new Waypoint(latitude, longitude);

            //waypoint 3
            RunwayLatitude = latitude;
            RunwayLongitude = longitude;
            Geodesy.geo_direct_wgs_84(0, RunwayLatitude, RunwayLongitude, azimuth + 180, (downwind * UAVVelocity),
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[22] = new Waypoint(latitude, longitude);

            //waypoint 2
            RunwayLatitude = latitude;
            RunwayLongitude = longitude;
            Geodesy.geo_direct_wgs_84(0, RunwayLatitude, RunwayLongitude, azimuth + 90, (crosswind * UAVVelocity),
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[21] = new Waypoint(latitude, longitude);
        }

        /// <summary>
        /// Follows the same pattern around a given runway, using the runway's altitude. Slot 24 is
        /// 2000 m and slot 23 is 1000 m along the runway heading. A point 50 m along the heading
        /// and then 30 m at heading plus 90 becomes the start for slot 22, which lies 40 s of
        /// approach speed back. Slot 21 lies 25 s of that speed from 22 at heading plus 90.
        /// </summary>
        public void GenerateLandWPRunway(Runway runway)
        {
            double latitude = 0.0, longitude = 0.0;
            double azimuth = runway.Heading; //current UAV heading
            double viaDistance = 2000.0; //2000 metros da lateral
            double viaDistance2 = 1000.0; //1000 metros da lateral
            double crosswind = 25.0; //25s a andar no vento lateral
            double downwind = 40.0; //40s a andar no downwind

            double RunwayLatitude = runway.Latitude;
            double RunwayLongitude = runway.Longitude;
            double UAVPosAzimuth;
            double UAVVelocity = GlobalArea.getInstance().uavInfo.UAVAppSpeedMpS;

            //waypoint 5
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth, viaDistance,
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[24] = new Waypoint(latitude, longitude);

            //waypoint 4
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth, viaDistance2,
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[23] = new Waypoint(latitude, longitude);

            // This intermediate point is not stored; it only shifts where the downwind leg starts.
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth, 50,
                out latitude, out longitude, out UAVPosAzimuth);
            RunwayLatitude = latitude;
            RunwayLongitude = longitude;
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth + 90, 30,
                out latitude, out longitude, out UAVPosAzimuth);

            //waypoint 3
            RunwayLatitude = latitude;
            RunwayLongitude = longitude;
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth + 180, (downwind * UAVVelocity),
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[22] = new Waypoint(latitude, longitude);

            //waypoint 2
            RunwayLatitude = latitude;
            RunwayLongitude = longitude;
            Geodesy.geo_direct_wgs_84(runway.Altitude, RunwayLatitude, RunwayLongitude, azimuth + 90, (crosswind * UAVVelocity),
                out latitude, out longitude, out UAVPosAzimuth);
            FPQueue[21] = new Waypoint(latitude, longitude);
        }

        /// <summary>
        /// Maps landing order 1 to 4 onto slots 21 to 24; any other value returns null.
        /// </summary>
        public Waypoint ReturnLANDWP(int i)
        {
            switch (i)
            {
                case 1: return (Waypoint)FPQueue[21];
                case 2: return (Waypoint)FPQueue[22];
                case 3: return (Waypoint)FPQueue[23];
                case 4: return (Waypoint)FPQueue[24];
            }
            return null;
        }

        /// <summary>
        /// Returns the distance between landing slots 21 and 22, passing a fixed altitude of 150 to
        /// SGCourseAndDistance. Both slots must be filled first, or the field access on a null slot
        /// throws.
        /// </summary>
        public double RetrunLandDist12()
        {
            Waypoint wp1 = new Waypoint();
            wp1 = (Waypoint)FPQueue[21];
            Waypoint wp2 = new Waypoint();
            wp2 = (Waypoint)FPQueue[22];
            double azimuth, distance;
            FCSGMaths.SGCourseAndDistance(wp1.target_lat, wp1.target_lon, 150, wp2.target_lat, wp2.target_lon, out azimuth, out distance);
            return distance;
        }

        public double RetrunLandDist23()
        {
            Waypoint wp1 = (Waypoint)FPQueue[22];
            Waypoint wp2 = (Waypoint)FPQueue[23];
            double azimuth, distance;
            FCSGMaths.SGCourseAndDistance(wp1.target_lat, wp1.target_lon, 150, wp2.target_lat, wp2.target_lon, out azimuth, out distance);
            return distance;
        }

        public double RetrunLandDist34()
        {
            Waypoint wp1 = (Waypoint)FPQueue[24];
            Waypoint wp2 = (Waypoint)FPQueue[23];
            double azimuth, distance;
            FCSGMaths.SGCourseAndDistance(wp2.target_lat, wp2.target_lon, 150, wp1.target_lat, wp1.target_lon, out azimuth, out distance);
            return distance;
        }
    }
}
