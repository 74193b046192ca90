/*
 * Drives the FlightGear simulator's autopilot from a ring of three waypoints. SendWP writes each
 * new waypoint into slot i % 3 and then advances i, so once three have arrived wpQueue[i % 3]
 * holds the oldest one, used as the current destination, and wpQueue[(i + 1) % 3] the one after
 * it. ListenAP loops forever on telemetry; in waypoint navigation it steers toward the current
 * destination, and inside the fly-by distance it turns toward the next one and removes the reached
 * waypoint from vasArray. ListenAP reads the ring and i under the lock on fpmqueue, while the
 * manual, hold and state commands go straight to toFGparameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using USAL;
using VirtualAutopilotInterface;
using VirtualAutopilotLite.FlightGear;
using AP04_Gateway;

namespace VirtualAutopilotLite.FlightGear
{
    public class FlightGear : IAutopilot
    {
        /// <summary>
        /// Shared singleton that holds the FlightGear connections, the parsed telemetry chunks and
        /// the toFGparameters sender used by every command here.
        /// </summary>
        private GlobalArea globalAreaFG = GlobalArea.getInstance();


        /// <summary>
        /// Set by Start; ChangeState publishes through it, so Start has to run before ChangeState.
        /// </summary>
        protected VirtualAutopilotLiteService VAS;
        public void Start(VirtualAutopilotLiteService VAS)
        {
            this.VAS = VAS;
        }

        /// <summary>
        /// Taken from the global area when the object is built; ClearAllWP later replaces it with a
        /// new list that only this object holds.
        /// </summary>
        private ListAP listAP = GlobalArea.getInstance().listAP;
        /// <summary>
        /// Counts waypoints accepted by SendWP and is never reset, so i % 3 picks the ring slot:
        /// after 4 sends i is 4, the current destination is slot 1 and the next one is slot 2.
        /// </summary>
        private int i = 0;
        private static readonly log4net.ILog log =
                log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A null slot means fewer than three waypoints have arrived since construction or
        /// ClearAllWP; WpReached stays false until all three slots are filled.
        /// </summary>
        private Waypoint[] wpQueue = new Waypoint[3];
        private Publisher publisher = Publisher.getInstance();
        private bool isFirst = true;

        /// <summary>
        /// Never returns: whenever ReadTelemetry gives zero or less, the outer loop waits 5 seconds
        /// and tries again, so the calling thread is held for good.
        /// </summary>
        public void ListenAP()
        {
            globalAreaFG.connections.OpenFlightGear();

            Byte[] ReceiveBytesBuffer = new Byte[1024];
            int Rec = 0;
            while (true)
            {
            // Each positive read is one telemetry cycle and is followed by a 50 ms pause.
            while ((Rec = globalAreaFG.connections.ReadTelemetry(ref ReceiveBytesBuffer)) > 0)
            {
                string st = System.Text.Encoding.ASCII.GetString(ReceiveBytesBuffer, 0, ReceiveBytesBuffer.Length);
                // Splitting on both tabs and newlines turns the received text into one flat list
                // of values, which is handed to allChunks.
                string[] allChunks = st.Split('\t', '\n');

                globalAreaFG.allChunks.Create(allChunks);

                

                Waypoint currentWP = null;
                Waypoint currentDest = null;
                // The waypoint queues change here and on the container's threads (newWp, ClearVAS): one at a time.
                lock (GlobalArea_VAS.getInstance().fpmqueue)
                {
                // While in waypoint navigation, every telemetry cycle re-sends the heading,
                // altitude and speed for slot i % 3, once a waypoint has been sent there.
                if (GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.vasStateType == VasStateType.WAYPOINT_NAVIGATION && wpQueue[i % 3] != null)
                {
                    // The aircraft's present position as a waypoint with id -1, with latitude and
                    // longitude in radians like the queued waypoints.
                    currentWP = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude,
                        GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude,
                        GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);

                    currentDest = wpQueue[i % 3];

                    // The bearing is recomputed from the live position on every cycle, so the
                    // commanded heading follows the aircraft rather than the original leg.
                    double newHeading = CalculateNewBearing(currentWP, currentDest);
                    log.Debug("Starting Heading Calculated");
                    double newAltitude = currentDest.altitude;
                    log.Debug("Starting Altitude Calculated");
                    double newSpeed = currentDest.speed;
                    log.Debug("Starting Speed Calculated");
                    Byte nextWPKnown = 0;

                    GlobalArea_VAS.getInstance().currentinfoWP.wp_id = currentDest.id;
                    globalAreaFG.toFGparameters.Send(to => to.ActualizeAutopilotData(newHeading, newAltitude, newSpeed));
                    log.Debug("Autopilot Data has been sent");
                    isFirst = false;
                }

                // Runs after the first branch in the same cycle, so when it fires, the heading,
                // altitude and speed of wpQueue[(i + 1) % 3] replace what was just sent. Until
                // SendWP advances i, it fires again on every cycle that stays inside the
                // threshold.
                if (GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState.vasStateType == VasStateType.WAYPOINT_NAVIGATION && 
                        WpReached())
                {

                    log.Debug("WP Reached");
                    double newHeading = CalculateNewBearing();
                    log.Debug("New Heading Calculated");
                    double newAltitude = wpQueue[(i + 1) % 3].altitude;
                    log.Debug("New Altitude Calculated");
                    double newSpeed = wpQueue[(i + 1) % 3].speed;
                    log.Debug("New Speed Calculated");
                    Byte nextWPKnown = 0;


                    globalAreaFG.toFGparameters.Send(to => to.ActualizeAutopilotData(newHeading, newAltitude, newSpeed));
                    log.Debug("Autopilot Data has been sent");
                    GlobalArea_VAS.getInstance().currentinfoWP.wp_id = wpQueue[(i + 1) % 3].id;
                    publisher.CurrentWaypoint();

                    log.Debug("Index of the removed waypoint: " + i % listAP.Length());
                    // The reached waypoint is removed from vasArray by looking up listAP at i
                    // modulo the list's length.
                    GlobalArea_VAS.getInstance().vasArray.Remove_wp(listAP.get_id_VAS(i % listAP.Length()));
                    log.Debug("WP Removed From vasArray");
                    log.Debug("WP Removed From listAP");
                }
                }

                System.Threading.Thread.Sleep(50);
            }
            System.Threading.Thread.Sleep(5000);
            }
        }
        /// <summary>
        /// Returns 1 after storing wp in slot i % 3 and advancing i, or 0 with no change when
        /// listAP is full. With slots A, B, C and i = 3, a new waypoint D overwrites A, the oldest,
        /// and i becomes 4, which makes B the current destination.
        /// </summary>
        public int SendWP(Waypoint wp)
        {
            if (!listAP.IsFull())
            {
                //aggiungo l'id alla lista
                int returnValue = listAP.Add(wp.id);
                log.Debug("WP QUEUE CURRENT INDEX: " + i % 3);
                //aggiorno la queue
                wpQueue[i % 3] = wp;
                //incrementa l'indice
                i++;
                log.Debug("New waypoint added to waypoint queue");
                log.Debug("i= " + i);
                return 1;
            }
            else
                return 0;
        }
        /// <summary>
        /// Runway and state queries are not handled by this autopilot and throw
        /// NotSupportedException.
        /// </summary>
        public void SendRWY(Runway rwy)
        {
            throw new NotSupportedException();
        }
        public void ASKState()
        {
            throw new NotSupportedException();
        }
        public void ChangeState(VasStates states)
        {
            // A new state gives the holds back to the simulator's autopilot; ManualNavigation takes them off.
            globalAreaFG.toFGparameters.AutopilotHeadingLock(HeadingLocks.TRUE_HEADING);
            globalAreaFG.toFGparameters.AutopilotSpeedLock(SpeedLocks.SP_THROTTLE);
            globalAreaFG.toFGparameters.AutopilotAltitudeLock(AltitudeLocks.ALTITUDE);
            // Only these five types publish a new state; any other type still gets the three
            // holds, but nothing is published.
            switch (states.GetVasStateType())
            {
                case VasStateType.STOP:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.STOP, null));
                    break;
                case VasStateType.CHECK:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.CHECK, null));
                    break;
                case VasStateType.TAXI:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.TAXI, null));
                    break;
                case VasStateType.TAKE_OFF:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.TAKE_OFF, null));
                    break;
                case VasStateType.WAYPOINT_NAVIGATION:
                    this.VAS.publisher.CurrentState(new VasStates(VasStateType.WAYPOINT_NAVIGATION, null));
                    break;
            }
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
        /// listAP is replaced with a new list of capacity 3 and the ring emptied, so no cleared
        /// waypoint is flown; i keeps counting.
        /// </summary>
        public void ClearAllWP()
        {
            listAP = new ListAP(3);
            wpQueue = new Waypoint[3];
        }
        public void RemoveWP(id_wp idWp)
        {
            // Only the id list changes, so a waypoint already in wpQueue keeps being flown; a
            // result of -1 leads to no removal.
            int idAP = listAP.get_id_AP(idWp);
            if (idAP != -1)
                listAP.Remove(idAP);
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
            // brg arrives in radians and is stored in degrees: π/2 becomes 90.
            globalAreaFG.toFGparameters.Send(to => to.trueHeadingValue = brg * 180.0 / Math.PI);
        }
        public void SendALT(float alt)
        {
            globalAreaFG.toFGparameters.Send(to => to.altitudeHoldValue = alt);
        }


        private bool WpReached()
        {
            if (CheckWpQueue())
            {
                double distanceFromCurrentDest = 0;
                double azimuth12 = 0;
                double azimuth21 = 0;
                Waypoint currentDest = wpQueue[i % 3];
                Waypoint currentWP = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude,
                    GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude,
                    GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);
                // Positions are stored in radians and converted to degrees for Geodesy, with the
                // mean of both altitudes passed in; the last out value is the distance that gets
                // compared with the threshold.
                Geodesy.geo_inverse_wgs_84(((currentDest.altitude + currentWP.altitude) / 2),
                    currentWP.latitude * ((180.0d) / (Math.PI)), currentWP.longitude * ((180.0d) / (Math.PI)),
                    currentDest.latitude * ((180.0d) / (Math.PI)), currentDest.longitude * ((180.0d) / (Math.PI)),
                    out azimuth21, out azimuth12, out distanceFromCurrentDest);


                Waypoint destination = wpQueue[i % 3];
                Waypoint nextDestination = wpQueue[(i + 1) % 3];
                //flyByDistance is the threshold distance from destination at which the turn towards nextDestination starts,
                //derived from the radius of the circle to be followed in order to avoid overshooting points.
                double flyByDistance = CalculateFlybyDistance(currentWP, destination, nextDestination);


                // Example: 200 m from the destination with a 252 m threshold gives true.
                if (distanceFromCurrentDest < flyByDistance)
                {
                    log.Debug("DISTANCE: " + distanceFromCurrentDest);
                    log.Debug("Threshold: " + flyByDistance);
                    return true;
                }
                else
                    return false;
                }
            else
                return false;
        }
        //wp ->latitudine longitudine altitudine  (valori in radianti)
        private double CalculateFlybyDistance(Waypoint current, Waypoint dest, Waypoint nextDest)
        {
            // The three points are converted to degrees for Geodesy, and all three distances are
            // measured at the current altitude.
            double currentWPLat = current.latitude * (180 / Math.PI);
            double currentWPLong = current.longitude * (180 / Math.PI);
            double destLat = dest.latitude * (180 / Math.PI);
            double destLong = dest.longitude * (180 / Math.PI);
            double nextDestLat = nextDest.latitude * (180 / Math.PI);
            double nextDestLong = nextDest.longitude * (180 / Math.PI);
            //max fly bank angle in radians
            double maxFlyBankAngle = 20 * (Math.PI / 180);
            // x only absorbs the azimuths; just the distances are used.
            double WPorDESTtoDEST, DESTtoNEXTDEST, WPorDESTtoNEXTDEST, x;
            //Calculate distances between points
            Geodesy.geo_inverse_wgs_84(current.altitude, currentWPLat, currentWPLong, destLat, destLong, out x, out x, out WPorDESTtoDEST);
            Geodesy.geo_inverse_wgs_84(current.altitude, currentWPLat, currentWPLong, nextDestLat, nextDestLong, out x, out x, out WPorDESTtoNEXTDEST);
            // By the law of cosines at dest, theta is the interior angle between the leg being
            // flown and the next leg: 180 degrees is a straight line, and smaller values mean a
            // sharper turn.
            Geodesy.geo_inverse_wgs_84(current.altitude, destLat, destLong, nextDestLat, nextDestLong, out x, out x, out DESTtoNEXTDEST);
            //current indicated airspeed
            double vel = GlobalArea_VAS.getInstance().parameters.airSpeed.Ind_speed;
            //angle between the courses
            double theta = Math.Acos((Math.Pow(DESTtoNEXTDEST, 2) + Math.Pow(WPorDESTtoDEST, 2) - Math.Pow(WPorDESTtoNEXTDEST, 2)) /
                                    (2 * DESTtoNEXTDEST * WPorDESTtoDEST));
            //Calculation og the radius of the curve which is tangent to both courses and has the given flyBankAngle
            double flyByDistance = (Math.Pow(vel, 2) / (9.8 * Math.Tan(maxFlyBankAngle) * Math.Tan(theta / 2)));

            // The turn radius v²/(9.8·tan 20°) is divided by tan(theta/2). Example, reading
            // Ind_speed as metres per second: at 30 the radius is 900/(9.8·0.364), about 252 m.
            // Theta of 90° gives 252 m, theta near 180° gives nearly 0, and sharper turns give
            // more. If the aircraft sits on dest, theta is NaN and the comparison in WpReached is
            // false.
            return flyByDistance;
        }

        //Here the heading is calculated between the following destination and the plane
        private double CalculateNewBearing()
        {
            // Bearing from the present position to wpQueue[(i + 1) % 3], taken from Geodesy's
            // first out value at the mean altitude; ListenAP calls it only after WpReached has
            // found all three slots filled.
            double heading = 0;
            double backazimut = 0;
            double distance = 0;
            Waypoint currentWP = new Waypoint(new id_wp(-1, "", ""), GlobalArea_VAS.getInstance().parameters.uavPosition.Latitude,
                    GlobalArea_VAS.getInstance().parameters.uavPosition.Longitude, GlobalArea_VAS.getInstance().parameters.uavPosition.Altitude,
                    GlobalArea_VAS.getInstance().parameters.airSpeed.True_speed);
            Waypoint nextDestination = wpQueue[(i + 1) % 3];

            log.Debug("wp1 lat: " + (currentWP.latitude * ((180.0d) / (Math.PI))));
            log.Debug("wp1 lon: " + (currentWP.longitude * ((180.0d) / (Math.PI))));
            log.Debug("wp2 lat: " + (nextDestination.latitude * ((180.0d) / (Math.PI))));
            log.Debug("wp2 lon: " + (nextDestination.longitude * ((180.0d) / (Math.PI))));

            Geodesy.geo_inverse_wgs_84(((currentWP.altitude + nextDestination.altitude) / 2),
                    currentWP.latitude * ((180.0d) / (Math.PI)), currentWP.longitude * ((180.0d) / (Math.PI)),
                    nextDestination.latitude * ((180.0d) / (Math.PI)), nextDestination.longitude * ((180.0d) / (Math.PI)),
                    out heading, out backazimut, out distance);

            log.Debug("New Bearing: " + heading);
            return heading;
        }

        //Here the new heading is calculated for a given destination
        private double CalculateNewBearing(Waypoint wp1, Waypoint wp2)
        {
            // Same calculation as the overload above, but between any two waypoints; ListenAP uses
            // it toward the current destination.
            double heading = 0;
            double backazimut = 0;
            double distance = 0;

            log.Debug("wp1 lat: " + (wp1.latitude * ((180.0d) / (Math.PI))));
            log.Debug("wp1 lon: " + (wp1.longitude * ((180.0d) / (Math.PI))));
            log.Debug("wp2 lat: " + (wp2.latitude * ((180.0d) / (Math.PI))));
            log.Debug("wp2 lon: " + (wp2.longitude * ((180.0d) / (Math.PI))));

            Geodesy.geo_inverse_wgs_84(((wp1.altitude + wp2.altitude) / 2),
                    wp1.latitude * ((180.0d) / (Math.PI)), wp1.longitude * ((180.0d) / (Math.PI)),
                    wp2.latitude * ((180.0d) / (Math.PI)), wp2.longitude * ((180.0d) / (Math.PI)),
                    out heading, out backazimut, out distance);

            log.Debug("New Bearing: " + heading);
            return heading;
        }


        //check that the array is full at each index
        private bool CheckWpQueue()
        {
            // The loop variable hides the field i, which this method leaves unchanged.
            for (int i = 0; i < wpQueue.Length; i++)
            {
                if (wpQueue[i] == null)
                    return false;
            }
            return true;
        }
        public void Stop()
        {
            // Closes the connections that ListenAP opened.
            globalAreaFG.connections.CloseConnections();
        }
    }


}
