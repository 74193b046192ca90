using System;
using USAL;
using VirtualAutopilot;
using VirtualAutopilotInterface;
using log4net;
using System.Reflection;
using System.Threading;

namespace VirtualAutopilot.FlightGear
{
    /// <summary>
    /// Simulator-backed IAutopilot. It reads telemetry, steers toward a three-slot waypoint ring
    /// and detects arrival with a turn-radius fly-by distance.
    /// </summary>
    public class FlightGear : IAutopilot
    {
        #region METHODS IMPLEMENTING IAUTOPILOT INTERFACE

        /// <summary>
        /// ChangeState publishes through the stored service, so Start has to run before any state
        /// change.
        /// </summary>
        public void Start(VirtualAutopilotService VAS)
        {
            this.VAS = VAS;
        }

        private GlobalArea globalAreaFG = GlobalArea.getInstance();
        /// <summary>
        /// This captures the shared list once. ClearAllWP later replaces only this field, with a
        /// new list of capacity 3.
        /// </summary>
        private ListAP listAP = GlobalArea.getInstance().listAP;

        /// <summary>
        /// This method contains the Autopilot operations.
        /// </summary>
        public void ListenAP()
        {
            //When we run this method, this can be executed before the simulator is 
            // ready. So, we will open the connection with this method.
            globalAreaFG.connections.OpenFlightGear();
            // A telemetry line must fit in 1024 bytes; ReadTelemetry refills this buffer by
            // reference.
            byte[] receive = new byte[1024];
            int ret=0; //telemetry received
            while (true)
            {
                // A result of zero or less ends the burst and falls through to the 5-second wait
                // before polling again.
                while((ret = globalAreaFG.connections.ReadTelemetry(ref receive)) > 0)
                {
                    String incomingFromFG;
                    incomingFromFG = System.Text.Encoding.ASCII.GetString(receive, 0, receive.Length);//save the telemetry data received from FG in a string
                    string tempi = incomingFromFG;
                    // Fields arrive in the simulator's send order, and allChunks.Create relies on
                    // that order.
                    string[] incomingTemp = tempi.Split('\t', '\n'); //we split the string by tabs and enters, and save it in that variable. 
                    //now, each parameter is saved in a different order
                    globalAreaFG.allChunks.Create(incomingTemp); //these chunks are necessary to create the TXPackages and compare
                                                                 //the toFG and from FG datas.
                    // The waypoint queues change here and on the container's threads (newWp, ClearVAS): one at a time.
                    lock (GlobalArea_VAS.getInstance().fpmqueue)
                    {
                    // Steers once SendWP has filled the slot.
                    if (GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.vasStateType == VasStateType.WAYPOINT_NAVIGATION && wpQueue[i % wpQueue.Length] != null)
                    {
                        
                        // The current UAV position becomes a throwaway waypoint with id -1.
                        // Coordinates are in radians, since they are converted with 180/π further
                        // on.
                        Waypoint wp1 = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude, GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);
                        // i counts waypoints ever added, so i % 3 is the slot SendWP fills next;
                        // once the ring is full that slot holds the oldest waypoint, the current
                        // target. Example: after three adds i = 3 and slot 0 holds the first one.
                        Waypoint wp2 = wpQueue[i % wpQueue.Length];
                        double bearing = CalculateNewBearing(wp1, wp2);
                        log.Debug("Starting Heading Calculated");
                        double altitude = wp2.altitude;
                        log.Debug("Starting Altitude Calculated");
                        double speed = wp2.speed;
                        log.Debug("Starting Speed Calculated");

                        // Set before publishing so CurrentWaypoint reports the target being flown.
                        GlobalArea_VAS.getInstance().currentinfoWP.wp_id = wp2.id;

                        // The values are staged and go out in one line.
                        //SEND AUTOPILOT PARAMETERS
                        globalAreaFG.toFGparameters.Send(to => to.ActualizeAutopilotData(bearing, altitude, speed));
                        log.Debug("Autopilot Data has been sent");


                        
                         isFirst = false;
                         
                        }


                    //Here WP Reached is Verified

                    if (GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.vasStateType == VasStateType.WAYPOINT_NAVIGATION && WpReached())
                    {
                        
                            // On arrival the heading switches to the waypoint after the target,
                            // slot (i + 1) % 3.
                            log.Debug("WP Reached");
                        //Calculate the new Bearing to track
                        var newBearing = CalculateNewBearing();
                        log.Debug("New Heading Calculated");
                        var newAltitude = wpQueue[(i + 1) % wpQueue.Length].altitude;
                        log.Debug("New Altitude Calculated");
                        var newSpeed = wpQueue[(i + 1) % wpQueue.Length].speed;
                        log.Debug("New Speed Calculated");

                        //Send new VAS--->FG Parameters Here
                        //ActualizeAutopilotData
                        //SEND AUTOPILOT PARAMETERS
                        globalAreaFG.toFGparameters.Send(to => to.ActualizeAutopilotData(newBearing, newAltitude, newSpeed));
                        log.Debug("Autopilot Data has been sent");


                        //Update currentinfoWP
                        GlobalArea_VAS.getInstance().currentinfoWP.wp_id = wpQueue[(i + 1) % wpQueue.Length].id;

                        //Publish that a new WP has been reached
                        this.publisher.CurrentWaypoint();

                        //Remove Reached WP
                        log.Debug("Index of the removed waypoint: " + i % listAP.Length());
                        // listAP maps the same ring index to the VAS-side id, which is then
                        // dropped from vasArray.
                        GlobalArea_VAS.getInstance().vasArray.Remove_wp(listAP.get_id_VAS(i % listAP.Length()));
                        log.Debug("WP Removed From vasArray");

                        
                        log.Debug("WP Removed From listAP");
                        
                        
                    }
                    }
                    


                    // Paces reads at about 33 per second while telemetry keeps arriving.
                    Thread.Sleep(30); // It waits 30 milliseconds

                }

                
                Thread.Sleep(5000); // 5 seconds. This threshold depends of the second order dynamics of the aircraft.
            }

            
        }

        /// <summary>
        /// This registers navigation in FlightGear format
        /// </summary>
        /// <param name="wp"></param>
        /// <returns></returns>
        public int SendWP(Waypoint wp)
        {
            // Returns 1 when accepted and 0 when listAP is full; FPMWQ.WPFlown advances its cursor
            // only on 1.
            if (!listAP.IsFull())
            {
                                
                //Register the WP in Autopilot ListAP
                int pos = listAP.Add(wp.id);

                //Send the Waypoint to current WaypointQueue
                log.Debug("WP QUEUE CURRENT INDEX: " + i % wpQueue.Length);
                // Ring of three: the fourth waypoint (i = 3) overwrites slot 0.
                wpQueue[i % wpQueue.Length] = wp;
                i++;
               
                log.Debug("New waypoint added to waypoint queue");
                log.Debug("i= "+ i);

                    return 1;
                
            }else
                {   
                    return 0;
                }

        }

        /// <summary>
        /// The VAS changes itself state.
        /// </summary>
        /// <param name="states"></param>
        /// <returns></returns>
        public void ChangeState(VasStates states)
        {
            // A new state gives the holds back to the simulator's autopilot; ManualNavigation takes them off.
            globalAreaFG.toFGparameters.AutopilotHeadingLock(HeadingLocks.TRUE_HEADING);
            globalAreaFG.toFGparameters.AutopilotSpeedLock(SpeedLocks.SP_THROTTLE);
            globalAreaFG.toFGparameters.AutopilotAltitudeLock(AltitudeLocks.ALTITUDE);
            // Publishes the new state; VasCurrentState is untouched, and other state types publish nothing.
            switch (states.GetVasStateType())
            {
                case VasStateType.CONFIGURE_CHECK:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.CONFIGURE_CHECK, null)); //notifies external state change
                    break;
                case VasStateType.PARKING:
                    VAS.publisher.CurrentState(new VasStates(VasStateType.PARKING, null));//notifies external state change
                    break;
                case VasStateType.MANUAL_TAKE_OFF: // It does not necesitate parameters
                    VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_TAKE_OFF, null));//notifies external state change
                    break;
                case VasStateType.MANUAL_TAXI: 
                    VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_TAXI, null));//notifies external state change
                    break;
                case VasStateType.WAYPOINT_NAVIGATION:
                    VAS.publisher.CurrentState(new VasStates(VasStateType.WAYPOINT_NAVIGATION, null)); //notifies external state change
                    break;
            }
        }

        /// <summary>
        /// This service clears the complete UAV waypoints.
        /// </summary>
        public void ClearAllWP()
        {
            // The id list is renewed and the ring emptied, so no cleared waypoint is flown; i keeps counting.
            this.listAP = new ListAP(3);
            this.wpQueue = new Waypoint[3];

        }

        /// <summary>
        /// This method removes individual waypoints specified in a parameter.
        /// </summary>
        /// <param name="idWp"></param>
        public void RemoveWP(id_wp idWp)
        {
            // Converts the VAS id to the autopilot-side index before removing; an id it does not hold is skipped.
            int idAP = listAP.get_id_AP(idWp);
            if (idAP != -1)
                this.listAP.Remove(idAP);
        }

        public void SendRWY(Runway rwy)
        {
            throw new NotSupportedException();
        }

        public void ASKState()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Flies by hand: the autopilot locks go off and the deflections (scaled by 1/10000) go to the simulator.
        /// </summary>
        public void ManualNavigation(SetDeflecSurfCont x)
        {
            globalAreaFG.toFGparameters.Send(to =>
            {
                to.AutopilotHeadingLock(HeadingLocks.NONE);
                to.AutopilotSpeedLock(SpeedLocks.NONE);
                to.AutopilotAltitudeLock(AltitudeLocks.NONE);
                to.ActualizeControlData(x.AileronServoDeflec, x.ElevatorServoDeflec, x.ThrottleServoDeflec, x.RuderServoDeflec);
            });
        }

        /// <summary>
        /// The speed, bearing (radians, sent in degrees) and altitude holds; each send keeps the other holds.
        /// </summary>
        public void SendIAS(float ias)
        {
            globalAreaFG.toFGparameters.Send(to => to.speedWithThrottleValue = ias);
        }

        public void SendBRG(float brg)
        {
            globalAreaFG.toFGparameters.Send(to => to.trueHeadingValue = brg * 180.0 / Math.PI);
        }

        public void SendALT(float alt)
        {
            globalAreaFG.toFGparameters.Send(to => to.altitudeHoldValue = alt);
        }
        #endregion

        #region METHODS ASSOCIATED TO AUTOPILOT

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private int i = 0;
        /// <summary>
        /// Three slots hold the target and the next waypoint, which the fly-by geometry and the
        /// next bearing both need.
        /// </summary>
        private Waypoint[] wpQueue = new Waypoint[3];
        protected VirtualAutopilotService VAS;
        private Publisher publisher = Publisher.getInstance();
        //bool to determine first sending autopilot data to flightgear
        bool isFirst = true;

        /// <summary>
        /// This method evaluates weither the UAV has reached the Waypoint.
        /// </summary>
        /// <returns></returns>
        private bool WpReached()
        {
            double distance = 0;
            double bearingRef = 0;
            double finalBrg = 0;
            // Until all three slots are filled this always reports not reached.
            if (CheckWpQueue())
            {
                //Was the WP Reached?
                Waypoint wp2 =wpQueue[i % wpQueue.Length];//second wp, the one to reach

                //lets measure the distance between the UAV current Wp and the second Wp
                Waypoint wp1 = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude, GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);

                // Geodesy takes degrees and uses the mean altitude; distance comes back in meters.
                Geodesy.geo_inverse_wgs_84((wp2.altitude + wp1.altitude) / 2, wp1.latitude * 180 / Math.PI, wp1.longitude * 180 / Math.PI, wp2.latitude * 180 / Math.PI, wp2.longitude * 180 / Math.PI, out bearingRef, out finalBrg, out distance);
                //Returns this result in meters
                

                //The threshold depends of the flyby distance.
                Waypoint destWp = wpQueue[i % wpQueue.Length];
                // The waypoint after the target sets the turn angle and therefore the threshold.
                Waypoint nextDestWp = wpQueue[(i + 1) % wpQueue.Length];

                double threshold = CalculateFlybyDistance(wp1, destWp, nextDestWp);
                // Arrival is declared inside the fly-by distance so the turn starts early enough
                // to roll onto the next leg.
                if (distance < threshold) {
                    log.Info("DISTANCE: " + distance); log.Info("Threshold: " + threshold); return true;
                }
                


                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method calculates the maximum distance at which the UAV can deviate its trajectory to approach the next waypoint.
        /// </summary>
        /// <param name="current">Current WP </param>
        /// <param name="dest"> Destination WP</param>
        /// <param name="nextDest"> Next Destination WP</param>
        /// <returns></returns>
        private double CalculateFlybyDistance(Waypoint current, Waypoint dest, Waypoint nextDest)
        {
            
            //First, lets calculate R: Turning radius = IAS² / g*TanФ
            //Ф is the bank angle recommended for UAV performance: 20 Degrees
            //IAS is the Indicated Airspeed in meters (these meters are convenient because they are in the same units that longitude)

            //Lets pass latitude and longitude to decimal degrees
            var currlat = current.latitude * 180 / Math.PI;
            var currlon = current.longitude * 180 / Math.PI;

            var destlat = dest.latitude * 180 / Math.PI;
            var destlon = dest.longitude * 180 / Math.PI;

            var nextDestlat = nextDest.latitude * 180 / Math.PI;
            var nextDestlon = nextDest.longitude * 180 / Math.PI;

            // A 20° bank angle in radians is about 0.349; its tangent is about 0.364.
            double gamma = 20*(Math.PI/180);


            //Now, lets calculate the sides of the triangle formed by the three points
            double bearingRef;double finalBrg;
            double b; //b:current to destination
            // Triangle sides: b is UAV to target, c is UAV to next, a is target to next.
            Geodesy.geo_inverse_wgs_84(current.altitude, currlat, currlon, destlat, destlon, out bearingRef, out finalBrg, out b);
            double c; // c: current to next wp
            Geodesy.geo_inverse_wgs_84(current.altitude, currlat, currlon, nextDestlat, nextDestlon, out bearingRef, out finalBrg, out c);
            double a; //a: destination to next wp
            // If a or b is 0, the cosine quotient is 0/0 and R becomes NaN. distance < NaN is
            // false, so arrival is never reported.
            Geodesy.geo_inverse_wgs_84(current.altitude, destlat, destlon, nextDestlat, nextDestlon, out bearingRef, out finalBrg, out a);


            //Now, lets calculate IAS
            var IAS = GlobalArea_VAS.getInstance().parameters.airSpeed.Ind_speed;

            //final A:
            var A = Math.Acos((Math.Pow(a, 2) + Math.Pow(b, 2) - Math.Pow(c, 2)) / (2 * a * b));//teorema del coseno

            //final R:
            double R = Math.Pow(IAS, 2) / (9.8 * Math.Tan(gamma) * Math.Tan((A/2)));



            // R is the fly-by distance: the turn radius IAS²/(g·tanΦ) divided by tan(A/2), where A
            // is the angle at the target from the law of cosines. It is in meters when IAS is in
            // m/s. Example: IAS 25 m/s with A 90° gives 625/(9.8·0.364·1) ≈ 175 m, A 60° gives
            // about 303 m, and a straight pass (A near 180°) gives nearly 0.
            return R;
        }

        /// <summary>
        /// Bearing from the UAV to the waypoint after the current target, used once the target
        /// counts as reached.
        /// </summary>
        private double CalculateNewBearing()
        {
            //First lets calculate the bearing difference between current WP and new WP
            double bearingRef=0;double finalBrg=0;double distance=0;
            Waypoint wp1 = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude, GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);
            Waypoint wp2 = wpQueue[(i + 1) % wpQueue.Length];

            log.Debug("wp1 lat: " + wp1.latitude*180/Math.PI);
            log.Debug("wp1 lon: " + wp1.longitude*180/Math.PI);
            log.Debug("wp2 lat: "+ wp2.latitude*180 / Math.PI);
            log.Debug("wp2 lon: "+ wp2.longitude*180 / Math.PI);
            //The distance is an IN/OUT variable in this function
            Geodesy.geo_inverse_wgs_84((wp1.altitude+wp2.altitude)/2,wp1.latitude * 180 / Math.PI, wp1.longitude * 180 / Math.PI, wp2.latitude * 180 / Math.PI, wp2.longitude * 180 / Math.PI, out bearingRef, out finalBrg, out distance);
            
            
            log.Debug("New Bearing: " + bearingRef);

            return bearingRef;
        }

        /// <summary>
        /// Same calculation with explicit endpoints; returns the initial bearing from wp1 to wp2.
        /// </summary>
        private double CalculateNewBearing(Waypoint wp1, Waypoint wp2)
        {
            //First lets calculate the bearing difference between current WP and new WP
            double bearingRef = 0; double finalBrg = 0; double distance = 0;

            log.Debug("wp1 lat: " + wp1.latitude * 180 / Math.PI);
            log.Debug("wp1 lon: " + wp1.longitude * 180 / Math.PI);
            log.Debug("wp2 lat: " + wp2.latitude * 180 / Math.PI);
            log.Debug("wp2 lon: " + wp2.longitude * 180 / Math.PI);
            //The distance is an IN/OUT variable in this function
            Geodesy.geo_inverse_wgs_84((wp1.altitude + wp2.altitude) / 2, wp1.latitude * 180 / Math.PI, wp1.longitude * 180 / Math.PI, wp2.latitude * 180 / Math.PI, wp2.longitude * 180 / Math.PI, out bearingRef, out finalBrg, out distance);

            log.Debug("New Bearing: " + bearingRef);

            return bearingRef;
        }

        /// <summary>
        /// Check if the WP queue is fully loaded
        /// </summary>
        /// <returns></returns>
        private bool CheckWpQueue()
        {
            // True only when all three slots are set. Nothing here clears a slot again, so once
            // true it stays true.
            for (int z = 0; z < wpQueue.Length; z++)
            {
                if (wpQueue[z] == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Method to close the FlightGear State.
        /// </summary>
        public void Stop()
        {
            // Closes the simulator connections that ListenAP opened.
            globalAreaFG.connections.CloseConnections();
             
        }
        #endregion
    }
}
