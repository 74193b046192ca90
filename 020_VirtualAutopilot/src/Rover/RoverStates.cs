/*
 * Maps numeric rover state codes to RoverStateType values and handles CONFIGURE_CHECK by locking
 * the virtual autopilot. The publisher and connection singletons are fetched when an instance is
 * created.
 */
using System.Net.Sockets;

namespace VirtualAutopilot.Rover
{
    class RoverStates
    {
        public RoverStateType currentRovermode;
        Publisher publisher = Publisher.getInstance();
        Connections conn = Connections.getInstance();
        private NetworkStream RoverCommandsData;


        /// <summary>
        /// Codes 0 to 8 map in order, e.g. 4 gives WAYPOINT_NAV; any other value, negative
        /// included, gives NULL.
        /// </summary>
        public RoverStateType ReturnPpzStateType(int state)
        {
            switch (state)
            { 
                case 0:
                    return RoverStateType.CONFIGURE_CHECK;
                case 1:
                    return RoverStateType.PARKING_CHECK;
                case 2:
                    return RoverStateType.TAXI;
                case 3:
                    return RoverStateType.TAKEOFF;
                case 4:
                    return RoverStateType.WAYPOINT_NAV;
                case 5:
                    return RoverStateType.HOLD_AT;
                case 6:
                    return RoverStateType.LAND_PATTERN;
                case 7:
                    return RoverStateType.LAND_ABORT;
                case 8:
                    return RoverStateType.LAND;
                default:
                    return RoverStateType.NULL;
                

            }  
        }

        public void CONFIGURE_CHECK()
        {
            // Records AUTOPILOT_LOCKED in the shared state manager, then publishes a separate
            // VasStates carrying the same state.
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.AUTOPILOT_LOCKED, null);
            publisher.CurrentState(new VirtualAutopilotInterface.VasStates(VirtualAutopilotInterface.VasStateType.AUTOPILOT_LOCKED, null));
        }
    }
}
