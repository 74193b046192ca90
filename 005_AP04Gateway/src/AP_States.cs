/*
 * Runs an autopilot mode state machine. Each cycle it reads the current mode and the latest
 * aircraft telemetry from the GlobalArea singleton, works out autopilot locks and targets, and
 * sends them through ToFGparameters; it also builds two binary messages. CheckAPStates is the
 * per-cycle entry point. It dispatches on the mode to one handler per mode, and each handler
 * writes its targets and calls Send_Autopilot. A handler may change AP04Mode, and that change
 * takes effect on the next call. OldState is recorded at the end of every CheckAPStates call, so
 * handlers can run one-time setup on their first cycle in a mode. GUIDANCE_1HZ and GET_RWY
 * serialise waypoint guidance or runway data into byte arrays that start with two header bytes.
 */
using System;
using System.Collections;
using System.Text;
using System.Timers;

namespace AP04_Gateway
{
    /// <summary>
    /// Holds the per-mode progress that must survive between calls: the landing leg, the hold
    /// waypoint, the course and altitude latched for AUTO, and the take-off setup guard.
    /// </summary>
    public class AP04States
    {
        /// <summary>
        /// Landing leg passed to ReturnLANDWP, counting from 1 to 4. LANDING and SAFE share it, so
        /// switching between them continues at the same leg. It goes back to 1 only when leg 4's
        /// fly-by distance is reached.
        /// </summary>
        int landWPindex = 1;
        /// <summary>
        /// Hold waypoint index passed to FlyNextWaypoint. It is -1 before the first hold waypoint,
        /// goes up by one each time a waypoint is passed, and wraps from 4 back to -1.
        /// </summary>
        int holdWPindex = -1;
        FCSGCalc FCSGMaths = new FCSGCalc();

        /// <summary>
        /// Altitude and course targets sent by AUTO. A cycle that does not assign them re-sends the
        /// previous values; they start at 200.0 and 0.0.
        /// </summary>
        double fixAltitude = 200.0;
        double fixCourse = 0.0;
        /// <summary>
        /// Start height of the current descent leg, with the terrain offset removed. LANDING or
        /// SAFE set it when a leg is passed, and it is 0 until then.
        /// </summary>
        double initialaltitud = 0.0;
        /// <summary>
        /// Set while leg 4 of a landing runs, and cleared once airspeed falls below the stop
        /// threshold. LANDING and SAFE share it.
        /// </summary>
        bool landed = false;
        bool ruddercorrection1 = false;
        bool ruddercorrection2 = false;
        int i = 0;

        /// <summary>
        /// Mode recorded at the end of the last CheckAPStates call. Handlers compare against it to
        /// detect their first cycle in a mode.
        /// </summary>
        AP04statesEnum OldState = AP04statesEnum.MANUAL;
        ArrayList HoldWaypoints = new ArrayList();


        /// <summary>
        /// CheckAPStates reads this mode to choose a handler. Handlers change it for the following
        /// cycle.
        /// </summary>
        public AP04statesEnum AP04Mode = AP04statesEnum.MANUAL;
        /// <summary>
        /// Cached result of get_AP04bytemode. A mode without a case there, such as HOLD, returns
        /// whatever value was left here before.
        /// </summary>
        byte AP04bytemode = 0;

        public AP04States()
        { }

        /// <summary>
        /// Timer Elapsed handler. It sends a small negative rudder deflection, then spins
        /// re-reading the Altitude telemetry until it reaches 2.0, then sends the rudder centred.
        /// The loop can only end when another thread updates All_Chunks, and it occupies the timer
        /// thread until then.
        /// </summary>
        public void RudderCorrection(object source, ElapsedEventArgs e)
        {
            GlobalArea.getInstance().ToFGparameters.rudder = -0.099999;
            GlobalArea.getInstance().ToFGparameters.Send_Control();

            while (GlobalArea.getInstance().All_Chunks.Altitude < 2.0f)
            { }

            GlobalArea.getInstance().ToFGparameters.rudder = 0.0;
            GlobalArea.getInstance().ToFGparameters.Send_Control();

        }


        /// <summary>
        /// Take-off setup, run on the first TAKE_OFF cycle. It engages vertical speed 300, true
        /// heading and throttle speed 100, releases the brake and sends the autopilot settings
        /// once. Later TAKE_OFF cycles send nothing from here.
        /// </summary>
        public void TAFEOFF()
        {

            // This runs once per take-off, because i is set to 1 and is cleared again once the
            // mode has left TAKE_OFF.
            if (OldState != AP04statesEnum.TAKE_OFF && i == 0)
            {
                GlobalArea.getInstance().runway.Actualize();
                GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(GlobalArea.getInstance().All_Chunks.Yaw);

                GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.VERTICAL_SPEED);
                GlobalArea.getInstance().ToFGparameters.Vertical_speed_value= 300.0;

                GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);
                // GetFixCourse returns the yaw stored by ActualizeFixCourse just above, not the
                // runway heading that CheckAPStates set before this call.
                GlobalArea.getInstance().ToFGparameters.True_heading_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixCourse();

                GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);
                GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = 100.0;

                GlobalArea.getInstance().ToFGparameters.brake = 0;
                GlobalArea.getInstance().ToFGparameters.Send_Autopilot();
                i = 1;
            }
        }
        /// <summary>
        /// Flies a hold pattern at 304 AGL and throttle speed 50. On entry it regenerates the hold
        /// waypoints and restarts at index -1. Every cycle it steers a true heading toward the
        /// current hold waypoint.
        /// </summary>
        public void HOLD()
        {
            if (OldState != AP04statesEnum.HOLD)
            {
                // Written on entry only, while the lock engaged below is AGL, not altitude hold.
                GlobalArea.getInstance().ToFGparameters.Altitude_Hold_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixAltitude();
                GlobalArea.getInstance().holdwaypointsarray.ClearHoldwps();
                GlobalArea.getInstance().holdwaypointsarray.GenerateHoldWP();
                holdWPindex = -1;
            }
            

            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock( AP_Altitude_locks.AGL);
            GlobalArea.getInstance().ToFGparameters.AGL_Hold_value = 304.0;

            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);

            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);
            GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = 50.0;

            GlobalArea.getInstance().ToFGparameters.brake = 0;
 
            double flybyDistance=0.0;
            double dist = 0.0;
            double course = 0.0;
            Waypoint destination_wp = null;

            Console.WriteLine("HOLD STATE: Wp_idex = " + holdWPindex.ToString());
            // Returns the hold waypoint for holdWPindex and its fly-by distance. destination_wp
            // must come back non-null, because it is dereferenced right after.
            GlobalArea.getInstance().holdwaypointsarray.FlyNextWaypoint(holdWPindex, out destination_wp, out flybyDistance);
            Console.WriteLine("HOLD STATE: Destination_wp IDEX = " + destination_wp.index.ToString());

            FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().All_Chunks.Latitude, GlobalArea.getInstance().All_Chunks.Longitude, GlobalArea.getInstance().All_Chunks.Altitude, destination_wp.target_lat, destination_wp.target_lon, out course, out dist);
            // Inside the fly-by distance the index advances. The heading sent this cycle is still
            // toward the old waypoint, and the new one is targeted next cycle. For example, from
            // index 3 the index goes to 4 and wraps to -1, so the pattern cycles through -1, 0, 1,
            // 2 and 3.
            if (dist < flybyDistance)
            {
                holdWPindex++;
                if (holdWPindex == 4) holdWPindex = -1;
            }
            else
            {
                Console.WriteLine("AUTO STATE:  dist = " + dist.ToString() + " ;  flybydistance = " + flybyDistance.ToString());
            }
            
            GlobalArea.getInstance().ToFGparameters.True_heading_value = course;
            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();
        }
        /// <summary>
        /// Follows the flight plan. The waypoint index kept in GlobalArea.AutoWPIndex goes to
        /// FPqueue.FlyNextWaypoint, and the method branches on the result code. The branches either
        /// steer toward a waypoint at its altitude, step to the next waypoint, or drop to DIRECTED.
        /// The chosen course and altitude, the current waypoint, the distance and the index are
        /// then written back to GlobalArea for the next cycle and for GUIDANCE_1HZ.
        /// </summary>
        public void AUTO()
        {
            int WPindex = GlobalArea.getInstance().AutoWPIndex;

            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.ALTITUDE);
            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);
            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);
            GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixSpeed();

            GlobalArea.getInstance().ToFGparameters.brake = 0;



           

            double flybyDistance = 0.0;
            double dist = 0.0;
            double course = 0.0;
                
            
            Waypoint destination_wp = null;
            // A code other than 0, 1 or 2 matches no case. fixCourse and fixAltitude from the
            // previous cycle are then re-sent, and the stored distance is 0.
            int SchGetResult = -999;

            Console.WriteLine("AUTO STATE: Wp_idex = " + WPindex.ToString());

            SchGetResult = GlobalArea.getInstance().FPqueue.FlyNextWaypoint(WPindex, out destination_wp, out flybyDistance);

            switch (SchGetResult)
            {
                // No waypoint is available. The mode switches to DIRECTED holding the current
                // altitude, yaw and airspeed, and a null waypoint with index -1 is stored.
                case 0:
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.DIRECTED;
                    Console.WriteLine("CHANGE ---> DIRECTED"); 
                    WPindex = -1;
                    destination_wp = null;
                    // The AUTO branches set mode DIRECTED directly, so OldState will already be
                    // DIRECTED. DIRECTED() then does not re-latch the fixed values, so they are
                    // updated here.
                    fixAltitude = GlobalArea.getInstance().All_Chunks.Altitude;
                    fixCourse = GlobalArea.getInstance().All_Chunks.Yaw;
                    GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(fixCourse);
                    GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(GlobalArea.getInstance().All_Chunks.Altitude);
                    GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(GlobalArea.getInstance().All_Chunks.True_airspeed);
                    break;
                // Once its fly-by distance is reached, this waypoint is treated as final: the mode
                // leaves AUTO for DIRECTED exactly as in case 0. Before that, the course to it and
                // its target altitude are used.
                case 1:
                    FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().All_Chunks.Latitude, GlobalArea.getInstance().All_Chunks.Longitude, GlobalArea.getInstance().All_Chunks.Altitude, destination_wp.target_lat, destination_wp.target_lon, out course, out dist);
                    if (dist < flybyDistance)
                    {
                        WPindex = -1;
                        destination_wp = null;
                        GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.DIRECTED ;
                        Console.WriteLine("CHANGE ---> DIRECTED"); 
                        fixAltitude = GlobalArea.getInstance().All_Chunks.Altitude;
                        fixCourse = GlobalArea.getInstance().All_Chunks.Yaw;
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(fixCourse);
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(GlobalArea.getInstance().All_Chunks.Altitude);
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(GlobalArea.getInstance().All_Chunks.True_airspeed);
                    }
                    else
                    {
                        fixAltitude = destination_wp.target_alt;
                        fixCourse = course;
                    }
                break;
                // Passing this waypoint stores its index as the new AutoWPIndex, so
                // FlyNextWaypoint hands out the following waypoint next cycle. fixCourse and
                // fixAltitude are not touched, so the old heading is sent once more. Assigning
                // AUTO leaves the mode unchanged.
                case 2:
                    FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().All_Chunks.Latitude, GlobalArea.getInstance().All_Chunks.Longitude, GlobalArea.getInstance().All_Chunks.Altitude, destination_wp.target_lat, destination_wp.target_lon, out course, out dist);
                    if (dist < flybyDistance)
                    {
                        int tempo=0;
                        tempo = destination_wp.index;
                        WPindex = tempo;
                        GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.AUTO;
                        Console.WriteLine("AUTO STATE: Wp_idex = " + WPindex.ToString());
                    }
                    else
                    {
                        fixAltitude = destination_wp.target_alt;
                        fixCourse = course;
                        Console.WriteLine("AUTO STATE:  dist = " + dist.ToString() + " ;  flybydistance = " + flybyDistance.ToString());
                    }
                    break;
            }

            // Speed always comes from the fixed speed, not from the waypoint. The last argument is
            // 0 here, while LANDING and SAFE pass 1 on their stop cycle.
            GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(fixCourse, fixAltitude, GlobalArea.getInstance().CurrentAP04Parameters.GetFixSpeed(), 0);

            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();

    



            // GUIDANCE_1HZ.Create reads current_waypoint and distance_toDestWP while the mode is
            // AUTO.
            GlobalArea.getInstance().current_waypoint = destination_wp;
            GlobalArea.getInstance().distance_toDestWP = dist;
            GlobalArea.getInstance().AutoWPIndex = WPindex;


        }

        /// <summary>
        /// Flies a four-leg approach to the landing waypoints 1 to 4 from FPqueue. Each call
        /// measures the distance to waypoint landWPindex and picks that leg's fly-by distance,
        /// speed and altitude. It advances the leg once inside the fly-by distance and, after leg
        /// 4, switches to MANUAL_HOT once slow enough.
        /// </summary>
        public void LANDING()
        {
            /// SENDING AUTOLOCKS
            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.ALTITUDE);
            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);
            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);

        
            float chunk_langleVSgnd;
            // Altitude minus AGL altitude is the ground elevation under the aircraft. Adding it
            // turns heights above ground into the altitude that the ALTITUDE lock holds.
            chunk_langleVSgnd = (GlobalArea.getInstance().All_Chunks.Altitude-GlobalArea.getInstance().All_Chunks.Altitude_agl);
            
           
            Waypoint current_wp = new Waypoint();
           
            Waypoint next_wp = new Waypoint();
            double flybyDistance = 0.0;
            // These defaults matter only if landWPindex is outside 1 to 4. With flybyDistance left
            // at 0, the distance test cannot pass, so the leg never advances.
            double desired_alt = GlobalArea.getInstance().All_Chunks.Altitude_agl;
            double desired_speed = 50.0;
            double course = 0.0;
            double distance = 0.0;

            double dist12 = GlobalArea.getInstance().FPqueue.RetrunLandDist12();
            double dist23 = GlobalArea.getInstance().FPqueue.RetrunLandDist23();
            double dist34 = GlobalArea.getInstance().FPqueue.RetrunLandDist34();


            current_wp = GlobalArea.getInstance().FPqueue.ReturnLANDWP (landWPindex);

            FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().All_Chunks.Latitude, GlobalArea.getInstance().All_Chunks.Longitude, GlobalArea.getInstance().All_Chunks.Altitude, current_wp.target_lat, current_wp.target_lon, out course, out distance);
            Console.WriteLine("Distance to WP " + landWPindex.ToString() + "= " + distance.ToString());


            switch (landWPindex)
            {
                case 1:
                    flybyDistance =100;
                    // Leg 1 holds 256 above ground, at speed 43 beyond 2000 from the waypoint and
                    // 38 within it.
                    if (distance < 2000) desired_speed = 38.0;
                    else desired_speed = 43.0;
                    desired_alt = (double)((256.0f) + chunk_langleVSgnd);
                        break;
                case 2:
                    next_wp=GlobalArea.getInstance().FPqueue.ReturnLANDWP(landWPindex+1);
                    // Unlike the other legs, the fly-by distance here is computed from waypoints 2
                    // and 3.
                    flybyDistance = GlobalArea.getInstance().FPqueue.CalculateFlybyDistance(current_wp, next_wp);
                    desired_speed = 35.0;
                    // Linear descent along leg 2: dist12 minus distance is the ground covered, and
                    // the target drops 0.1 per unit of it. For example, with dist12 = 1000 and
                    // distance = 600, the 400 covered gives 40 below initialaltitud, so 256
                    // becomes 216 above ground.
                    desired_alt = (double)(((-0.1)*(dist12-distance)) + initialaltitud + chunk_langleVSgnd);
                        break;
                case 3:
                    flybyDistance = 50;  
                    // Same descent at 0.08 per unit over leg 3. Speed drops from 35 to 15 within
                    // 500 of waypoint 3.
                    desired_alt = (double)(((-0.08) * (dist23 - distance)) + initialaltitud + chunk_langleVSgnd);
                    if (distance < 500) desired_speed = 15.0;
                    else desired_speed = 35.0;
                        break;
                // Leg 4 commands zero altitude and speed and sets landed, so the airspeed check
                // below can end the landing.
                case 4:
                    flybyDistance = 20;  
                    desired_alt = 0.0;
                    desired_speed = 0.0;
                    landed = true;
                        break;
            }
            if (distance < flybyDistance)
            {
                if (landWPindex == 4)
                {
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL_HOT;  //LANDED
                    // Resetting to 1 makes a later landing start again from the first landing
                    // waypoint.
                    landWPindex = 1;
                }                   
                else
                {
                    landWPindex++;
                    // Latching desired_alt, less the terrain offset, here makes it the starting
                    // height of the next leg's descent. Because it is latched on the call that passes the fly-by distance,
                    // the next leg starts close to the last commanded altitude.
                    initialaltitud = desired_alt - chunk_langleVSgnd;
                }
            }

            // The stop cycle needs both the landed flag and true airspeed under 10. It sends with
            // final argument 1 and hands the mode to MANUAL_HOT.
            if (landed && GlobalArea.getInstance().All_Chunks.True_airspeed < 10.0f)
            {
                GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(course, desired_alt, desired_speed, 1);
                GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL_HOT;
                landed = false;
            }
            else
            {
                GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(course, desired_alt, desired_speed, 0);
            }
 
            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();

        }

        /// <summary>
        /// Flies the same four-leg approach as LANDING. It shares landWPindex, initialaltitud and
        /// landed with it, but uses higher speeds: 100 or 70 on leg 1, 67 on leg 2 and 50 on leg 3.
        /// It also ends at a true airspeed below 40 instead of 10, and does not log the distance.
        /// </summary>
        public void SAFE()
        {
            float chunk_langleVSgnd;
            chunk_langleVSgnd = (GlobalArea.getInstance().All_Chunks.Altitude - GlobalArea.getInstance().All_Chunks.Altitude_agl);
           
          
            Waypoint current_wp = new Waypoint();
           
            Waypoint next_wp = new Waypoint();
            double flybyDistance = 0.0;
            double desired_alt = GlobalArea.getInstance().All_Chunks.Altitude_agl;
            double desired_speed = 50.0;
            double course = 0.0;
            double distance = 0.0;

            double dist12 = GlobalArea.getInstance().FPqueue.RetrunLandDist12();
            double dist23 = GlobalArea.getInstance().FPqueue.RetrunLandDist23();
            double dist34 = GlobalArea.getInstance().FPqueue.RetrunLandDist34();


            current_wp = GlobalArea.getInstance().FPqueue.ReturnLANDWP(landWPindex);

            FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().All_Chunks.Latitude, GlobalArea.getInstance().All_Chunks.Longitude, GlobalArea.getInstance().All_Chunks.Altitude, current_wp.target_lat, current_wp.target_lon, out course, out distance);



            switch (landWPindex)
            {
                case 1:
                    flybyDistance = 100;
                    if (distance < 2000) desired_speed = 70.0;
                    else desired_speed = 100.0;
                    desired_alt = (double)((256.0f) + chunk_langleVSgnd);
                    break;
                case 2:
                    next_wp = GlobalArea.getInstance().FPqueue.ReturnLANDWP(landWPindex + 1);
                    flybyDistance = GlobalArea.getInstance().FPqueue.CalculateFlybyDistance(current_wp, next_wp);
                    desired_speed = 67.0;
                    desired_alt = (double)(((-0.1) * (dist12 - distance)) + initialaltitud + chunk_langleVSgnd);
                    break;
                case 3:
                    flybyDistance = 50;
                    desired_alt = (double)(((-0.08) * (dist23 - distance)) + initialaltitud + chunk_langleVSgnd);
                    desired_speed = 50.0;
                    break;
                case 4:
                    flybyDistance = 20;
                    desired_alt = 0.0;
                    desired_speed = 0.0;
                    landed = true;
                    break;
            }

            if (distance < flybyDistance)
            {
                if (landWPindex == 4)
                {
                    GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL_HOT;  //LANDED
                    landWPindex = 1;
                }
                else
                {
                    landWPindex++;
                    initialaltitud = desired_alt - chunk_langleVSgnd;
                }
            }

            // The stop threshold is 40 here, against 10 in LANDING.
            if (landed && GlobalArea.getInstance().All_Chunks.True_airspeed < 40.0f)
            {
                GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(course, desired_alt, desired_speed, 1);
                GlobalArea.getInstance().ap04States.AP04Mode = AP04statesEnum.MANUAL_HOT;
                landed = false;
            }
            else
            {
                GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(course, desired_alt, desired_speed, 0);
            }

            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();

        }
        
        /// <summary>
        /// Maps the mode to a byte code: AUTO 3, DIRECTED 2, LAND 4, MANUAL and MANUAL_HOT 0, SAFE
        /// 8, TAKE_OFF 5. HOLD has no case, so it gets the last cached value.
        /// </summary>
        public byte get_AP04bytemode()
        {
            switch (AP04Mode)
	        {
                case AP04statesEnum.AUTO:
                    AP04bytemode = 3;
                    break ;
                case AP04statesEnum.DIRECTED:
                    AP04bytemode = 2;
                    break;
                case AP04statesEnum.LAND:
                    AP04bytemode = 4;
                    break;
                case AP04statesEnum.MANUAL:
                    AP04bytemode = 0;
                    break ;
                case AP04statesEnum.MANUAL_HOT:
                    AP04bytemode = 0;
                    break ;
                case AP04statesEnum.SAFE:
                    AP04bytemode = 8;
                    break;
                case AP04statesEnum.TAKE_OFF :
                    AP04bytemode = 5;
                    break ;
	        }
            
            return AP04bytemode;
        }

        
        /// <summary>
        /// Holds a fixed altitude, true heading and throttle speed. The current altitude, airspeed
        /// and yaw are latched only on the first cycle after another mode. Later cycles re-send the
        /// same latched values.
        /// </summary>
        public void DIRECTED()
        {
            if (OldState != AP04statesEnum.DIRECTED)
            {
                GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(GlobalArea.getInstance().All_Chunks.Altitude);
                GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(GlobalArea.getInstance().All_Chunks.True_airspeed);
                GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(GlobalArea.getInstance().All_Chunks.Yaw);
            }
           
            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.ALTITUDE);           
            GlobalArea.getInstance().ToFGparameters.Altitude_Hold_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixAltitude();

            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);
            GlobalArea.getInstance().ToFGparameters.True_heading_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixCourse();

            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);
            GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixSpeed();

            GlobalArea.getInstance().ToFGparameters.brake = 0;


            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();
        }

        /// <summary>
        /// Releases the altitude, heading and speed locks. It still copies the fixed values into
        /// the hold fields before sending, with the fixed altitude going into AGL_Hold_value.
        /// </summary>
        public void MANUAL()
        {
            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.NONE);
            GlobalArea.getInstance().ToFGparameters.AGL_Hold_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixAltitude();

            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.NONE);
            GlobalArea.getInstance().ToFGparameters.True_heading_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixCourse();

            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.NONE);
            GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = GlobalArea.getInstance().CurrentAP04Parameters.GetFixSpeed();
            GlobalArea.getInstance().ToFGparameters.Send_Autopilot();
        }

        /// <summary>
        /// Per-cycle dispatcher. MANUAL and MANUAL_HOT toggle at a true airspeed of 21.6: for
        /// example, 20 gives MANUAL_HOT and 22 gives MANUAL, and both run MANUAL(). The switch
        /// reads the mode through GlobalArea.ap04States, while the transitions here assign this
        /// instance's AP04Mode.
        /// </summary>
        public void CheckAPStates()
        {
            
            switch (GlobalArea.getInstance().ap04States.AP04Mode)
            {
                case AP04statesEnum.MANUAL:
                    if (GlobalArea.getInstance().All_Chunks.True_airspeed < 21.6f) { AP04Mode = AP04statesEnum.MANUAL_HOT;
                    }
                    MANUAL();
                    break;

                case AP04statesEnum.MANUAL_HOT:                    
                    if (GlobalArea.getInstance().All_Chunks.True_airspeed >= 21.6f) { 
                        AP04Mode = AP04statesEnum.MANUAL ;
                    }
                    MANUAL();
                    break;
                    
                case AP04statesEnum.TAKE_OFF:
                   
                    // Runs every TAKE_OFF cycle. On the first cycle TAFEOFF replaces this value
                    // with the current yaw before sending.
                    GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(GlobalArea.getInstance().runway.Heading);
                   
                    TAFEOFF();
                    // The climb-out ends above 150 m AGL. The mode then goes to AUTO when a flight
                    // plan exists and otherwise to DIRECTED. In the DIRECTED case the fixed values
                    // are latched here, since OldState is already DIRECTED on the next cycle.
                    if(GlobalArea.getInstance().All_Chunks.Altitude_agl>150.0f)
                    {
                        // With a flight plan, AUTO runs within this same cycle, so the first
                        // waypoint is targeted without waiting.
                        if(GlobalArea.getInstance().FPqueue.FP())
                        {
                            AP04Mode = AP04statesEnum.AUTO;
                            AUTO();
                        }
                        else
                        {
                            AP04Mode = AP04statesEnum.DIRECTED;
                            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(GlobalArea.getInstance().All_Chunks.Altitude);
                            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(GlobalArea.getInstance().All_Chunks.True_airspeed);
                            GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(GlobalArea.getInstance().All_Chunks.Yaw);
                        }

                    }


                    break;
                case AP04statesEnum.AUTO:
                    
                    // AUTO continues while FP() reports a plan. Otherwise the current state is
                    // latched and DIRECTED() runs from the next cycle.
                    if (GlobalArea.getInstance().FPqueue.FP())
                    {
                        AUTO();
                    }
                    else                    
                    {
                        AP04Mode = AP04statesEnum.DIRECTED;
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixAltitude(GlobalArea.getInstance().All_Chunks.Altitude);
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixSpeed(GlobalArea.getInstance().All_Chunks.True_airspeed);
                        GlobalArea.getInstance().CurrentAP04Parameters.ActualizeFixCourse(GlobalArea.getInstance().All_Chunks.Yaw);
                    }
                    break;
                case AP04statesEnum.DIRECTED:

                    DIRECTED();
                    break;
                 case AP04statesEnum.LAND:

                    LANDING();
                    break;
                case AP04statesEnum.SAFE:

                    SAFE();
                    break;
                case AP04statesEnum.HOLD:

                    HOLD();
                    break;
                
            }

            // Recorded after the handler runs, so a mode set by a handler already counts as
            // entered on the next call. This is why DIRECTED skips its latch after AUTO or
            // TAKE_OFF switch to it.
            OldState = GlobalArea.getInstance().ap04States.AP04Mode;
            if (OldState != AP04statesEnum.TAKE_OFF) i = 0;
        }

    }
}

///////////////////////
///////////////////////
////////// GUIDANCE_1Hz
///////////////////////
///////////////////////

namespace AP04_Gateway
{
    /// <summary>
    /// Builds the guidance message: bytes 170 and 18, then distance, bearing, leg inclination and
    /// airspeed as 4-byte floats, latitude and longitude as 8-byte doubles, altitude as a float,
    /// and the waypoint index byte. That is 39 bytes in the machine's byte order.
    /// </summary>
    class GUIDANCE_1HZ
    {
        public byte WaypointIndex;
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public float distance;
        public float bearing;
        public float leg_inclination;
        public float airspeed;
        
        public byte[] id1;
        public byte[] id2;


        public GUIDANCE_1HZ() { }

        /// <summary>
        /// Outside AUTO it sends a zero position, index 99 and distance 0. In AUTO it uses what
        /// AUTO() stored. Bearing is always 0 and leg inclination always 32.
        /// </summary>
        public byte[] Create(Parameters All_Chunks)
        {
            GlobalArea StateMachine = GlobalArea.getInstance();

            if (!(StateMachine.ap04States.AP04Mode == AP04statesEnum.AUTO))
            {
                Latitude = 0.0;
                Longitude = 0.0;
                Altitude = 0.0f;
                WaypointIndex = 99;
                distance = 0.0f;
            }
            else
            {
                // The byte cast keeps only the low 8 bits of the index; for example, 300 becomes
                // 44.
                WaypointIndex = (byte)StateMachine.current_waypoint.index;

                Latitude = StateMachine.current_waypoint.target_lat;
                Longitude = StateMachine.current_waypoint.target_lon;
                Altitude = StateMachine.current_waypoint.target_alt;
                distance = (float)StateMachine.distance_toDestWP;
            }

            airspeed = All_Chunks.True_airspeed;
            bearing = 0.0f;
            leg_inclination = 32.0f;
            
            return packet_out();
        }
        /// <summary>
        /// Fills every field from the arguments instead of from GlobalArea, and produces the same
        /// 39-byte layout as Create.
        /// </summary>
        public byte[] Create2(Waypoint wp, float distance, float bearing, float leg_inclination, float airspeed, int WPindex)
        {
            Latitude = wp.target_lat;
            Longitude = wp.target_lon;
            Altitude = wp.target_alt;
            this.bearing = bearing;
            this.distance = distance;
            this.leg_inclination = leg_inclination;
            this.airspeed = airspeed;
            WaypointIndex = (byte)WPindex;

            return packet_out();
        }
        /// <summary>
        /// Each call builds a new one-byte array and overwrites id1. concatenate calls it several
        /// times.
        /// </summary>
        byte[] create_Id1()
        {
            byte[] message_id1 = { 170 };

            id1 = message_id1;

            return message_id1;
        }

        byte[] create_Id2()
        {
            byte[] message_id2 = { 18 };

            id2 = message_id2;

            return message_id2;
        }

        /// <summary>
        /// The copy order sets the wire layout and differs from the field declaration order. Moving
        /// a loop changes the message format for whatever decodes it.
        /// </summary>
        byte[] concatenate()
        {


            byte[] dest_wp_index = { WaypointIndex };
            byte[] lat = BitConverter.GetBytes((Double)Latitude);
            byte[] lon = BitConverter.GetBytes((Double)Longitude);
            byte[] alt = BitConverter.GetBytes((float)Altitude);
            byte[] distanceToWP = BitConverter.GetBytes((float)distance);
            byte[] bear = BitConverter.GetBytes((float)bearing);
            byte[] leg_incl = BitConverter.GetBytes((float)leg_inclination);
            byte[] air_sp = BitConverter.GetBytes((float)airspeed);

            // Sums to 2 + 1 + 8 + 8 + 4 + 4 + 4 + 4 + 4 = 39 bytes. Every loop below must fill
            // exactly this total.
            byte[] rslt =
                   new byte[create_Id1().Length + create_Id2().Length + dest_wp_index.Length + lat.Length + lon.Length + alt.Length + bear.Length + distanceToWP.Length + leg_incl.Length + air_sp.Length];
            int iter = 0;
            int innerIter = 0;
            for (; innerIter < create_Id1().Length; innerIter++)
                rslt[iter++] = create_Id1()[innerIter];

            innerIter = 0;
            for (; innerIter < create_Id2().Length; innerIter++)
                rslt[iter++] = create_Id2()[innerIter];


            innerIter = 0;
            for (; innerIter < distanceToWP.Length; innerIter++)
                rslt[iter++] = distanceToWP[innerIter];

            innerIter = 0;
            for (; innerIter < bear.Length; innerIter++)
                rslt[iter++] = bear[innerIter];

            innerIter = 0;
            for (; innerIter < leg_incl.Length; innerIter++)
                rslt[iter++] = leg_incl[innerIter];

            innerIter = 0;
            for (; innerIter < air_sp.Length; innerIter++)
                rslt[iter++] = air_sp[innerIter];
           
            innerIter = 0;
            for (; innerIter < lat.Length; innerIter++)
                rslt[iter++] = lat[innerIter];

            innerIter = 0;
            for (; innerIter < lon.Length; innerIter++)
                rslt[iter++] = lon[innerIter];

            innerIter = 0;
            for (; innerIter < alt.Length; innerIter++)
                rslt
                    [iter++] = alt[innerIter];


            innerIter = 0;
            for (; innerIter < dest_wp_index.Length; innerIter++)
                rslt[iter++] = dest_wp_index[innerIter];

            return rslt;
        }

        public byte[] packet_out()
        {
            return concatenate();
        }
    }
}

///////////////////////
///////////////////////
////////// GET_RWY
///////////////////////
///////////////////////

namespace AP04_Gateway
{
    /// <summary>
    /// Builds the runway message: bytes 170 and 4, then latitude and longitude as 8-byte doubles,
    /// and altitude and heading as 4-byte floats. That is 26 bytes in field order.
    /// </summary>
    class GET_RWY
    {
        public double Latitude;
        public double Longitude;
        public float Altitude;
        public float Heading;

        public byte[] id1;
        public byte[] id2;

        public GET_RWY()
        { }

        /// <summary>
        /// Copies the four runway values and serialises them at once. Fields keep the last runway
        /// sent.
        /// </summary>
        public byte[] Create(Runway RWY)
        {
           
            Latitude = RWY.Latitude;
            Longitude = RWY.Longitude;
            Altitude = RWY.Altitude;
            Heading=RWY.Heading;


            return packet_out();
        }

        byte[] create_Id1()
        {
            byte[] message_id1 = { 170 };

            id1 = message_id1;

            return message_id1;
        }

        byte[] create_Id2()
        {
            byte[] message_id2 = { 4 };

            id2 = message_id2;

            return message_id2;
        }

        /// <summary>
        /// BitConverter picks its overload by field type, giving 8 bytes for each double and 4 for
        /// each float, in the machine's byte order.
        /// </summary>
        byte[] concatenate()
        {

            byte[] lat = BitConverter.GetBytes(Latitude);
            byte[] lon = BitConverter.GetBytes(Longitude);
            byte[] alt = BitConverter.GetBytes(Altitude);
            byte[] hd =  BitConverter.GetBytes(Heading);

            byte[] rslt =
                   new byte[create_Id1().Length + create_Id2().Length + lat.Length + lon.Length + alt.Length + hd.Length];
            int iter = 0;
            int innerIter = 0;
            for (; innerIter < create_Id1().Length; innerIter++)
                rslt[iter++] = create_Id1()[innerIter];

            innerIter = 0;
            for (; innerIter < create_Id2().Length; innerIter++)
                rslt[iter++] = create_Id2()[innerIter];


            innerIter = 0;
            for (; innerIter < lat.Length; innerIter++)
                rslt[iter++] = lat[innerIter];

            innerIter = 0;
            for (; innerIter < lon.Length; innerIter++)
                rslt[iter++] = lon[innerIter];

            innerIter = 0;
            for (; innerIter < alt.Length; innerIter++)
                rslt
                    [iter++] = alt[innerIter];


            innerIter = 0;
            for (; innerIter < hd.Length; innerIter++)
                rslt[iter++] = hd[innerIter];

          

            return rslt;
        }

        public byte[] packet_out()
        {
            return concatenate();
        }

    }
}
