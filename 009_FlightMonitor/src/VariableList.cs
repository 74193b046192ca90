/*
 * Identifiers for exchanged variables, covering UAV state readings plus commanded and navigation
 * values.
 */
using USAL;

namespace FlightMonitor
{
    public enum VariableList
    {
        uavposition         = 0,
        uavangles           = 1,
        airspeed            = 2,
        vasstate            = 3,
        deflectionSurfaceControl=4,
        ChangeVasState      = 5,
        windestimated       = 6,
        uavacceleration     = 7,
        /// <summary>
        /// VasWindows publishes values 8–10 as Speed, Altitude and Bearing objects.
        /// </summary>
        newUavSpeed         = 8,
        newUavAltitude      = 9,
        newUavBearing       = 10,
        CurrentWaypoint     = 11,
        newMainRwy          = 12
    }
}
