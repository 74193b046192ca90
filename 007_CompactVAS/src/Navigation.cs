/*
 * One navigation step, run by Run's 200 ms timer. It asks the waypoint queue for the next waypoint
 * after the stored index, steers toward it, and sends the resulting course, altitude and speed to
 * the simulator's autopilot. The fix fields persist between calls, so when no steering update is
 * made the last commanded values are sent again.
 */
using System;
using USAL;

namespace CompactVAS
{
    class Navigation
    {

        FCSGCalc FCSGMaths = new FCSGCalc();
        double fixSpeed = 250;// speed in kn
        double fixAltitude = 200;
        double fixCourse = 0;
        
        public void AUTO()
        {

            int WPcountLimit;

            Waypoint nextWP = null;

            WPcountLimit = GlobalArea.getInstance().AutoWPIndex;

            GlobalArea.getInstance().ToFGparameters.autopilot_altitude_lock(AP_Altitude_locks.AGL);
            GlobalArea.getInstance().ToFGparameters.autopilot_heading_lock(AP_heading_locks.TRUE_HEADING);
            GlobalArea.getInstance().ToFGparameters.autopilot_speed_lock(AP_speed_locks.SP_THROTTLE);

            GlobalArea.getInstance().ToFGparameters.Speed_with_throttle_value = 50;

            GlobalArea.getInstance().ToFGparameters.brake = 0;

            double flybydistance=0;
            double course=0;
            double Distance=0;

            int result=-999;
            result = GlobalArea.getInstance().FPqueue.FlyNextWaypoint(WPcountLimit, out nextWP, out flybydistance);


            switch (result)
            {
                // Only result 2, a next waypoint followed by another at least 300 m away, updates
                // the targets. For results 1 and 0 the previous targets stay and Distance is
                // stored as 0.
                case 2:

                    // The position is kept in radians and the queued waypoints in degrees.
                    FCSGMaths.SGCourseAndDistance(GlobalArea.getInstance().latitude * 180 / Math.PI, GlobalArea.getInstance().longitude * 180 / Math.PI, GlobalArea.getInstance().altitude, nextWP.latitude, nextWP.longitude, out course, out Distance);

                    if (Distance < flybydistance)
                    {
                       Int32 tmp;
                        tmp = 0;
                        // Slots are indexed by id_ref, so storing it makes the next call search
                        // after this waypoint, which advances the plan once the aircraft is inside
                        // the fly-by distance.
                        tmp = nextWP.id.id_ref;
                        WPcountLimit = tmp;
                        break;

                    }
                    else { fixAltitude = nextWP.altitude; fixSpeed = 100; fixCourse = course; }

                    break;
                

            }

            GlobalArea.getInstance().ToFGparameters.actualize_autopilot_data(fixCourse, fixAltitude, fixSpeed, 0);

                GlobalArea.getInstance().ToFGparameters.Send_Autopilot();

                GlobalArea.getInstance().ToFGparameters.Send_Control();

                GlobalArea.getInstance().current_waypoint = nextWP;
                GlobalArea.getInstance().distance_toDestWP = Distance;
                GlobalArea.getInstance().AutoWPIndex = WPcountLimit;
          
        }

    }

}
