/*
 * Turns Paparazzi state codes into state types and drives each Paparazzi mode change. Every mode
 * method follows the same order: it sends a line of the form "S", tab, mode keyword, newline
 * through the shared Connections instance, then stores a new VasStates as the VAS current state in
 * the global state manager, then publishes that same state type through the Publisher. The
 * Paparazzi keyword, the method name and the VAS state type do not always match, so a caller
 * picking a method by its VAS state must check the pairing.
 */
using VirtualAutopilotInterface;

namespace VirtualAutopilot.Paparazzi
{
    internal class PaparazziStates
    {
        private Publisher publisher = Publisher.getInstance();
        private Connections connections = Connections.getInstance();
        public PpzStateType currentPpzmode;
        
        /// <summary>
        /// Codes 0 to 8 map in this order; any other value, negatives included, gives NULL.
        /// Example: 4 gives WAYPOINT_NAV and 9 gives NULL. No code here maps to a directed or
        /// manual type.
        /// </summary>
        public PpzStateType ReturnPpzStateType(int state)
        {
            switch (state)
            {
                case 0: return PpzStateType.CONFIGURE_CHECK;
                case 1: return PpzStateType.PARKING_CHECK;
                case 2: return PpzStateType.TAXI;
                case 3: return PpzStateType.TAKEOFF;
                case 4: return PpzStateType.WAYPOINT_NAV;
                case 5: return PpzStateType.HOLD_AT;
                case 6: return PpzStateType.LAND_PATTERN;
                case 7: return PpzStateType.LAND_ABORT;
                case 8: return PpzStateType.LAND;
                default: return PpzStateType.NULL;
            }
        }

        public void CONFIGURE_CHECK()
        {
            string message = "S\tCONFIGURE\n";
            connections.sendPaparazzi(message);
            // The state manager keeps its own VasStates; the publisher gets a separate instance
            // built with the same type and a null second argument.
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
              = new VasStates(VasStateType.CONFIGURE_CHECK, null);
            publisher.CurrentState(new VasStates(VasStateType.CONFIGURE_CHECK, null));
            
        }

        public void PARKING_CHECK()
        {
            string message = "S\tPARKING\n";
            connections.sendPaparazzi(message); GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.PARKING, null);
            publisher.CurrentState(new VasStates(VasStateType.PARKING, null));
        }

        public void TAXI()
        {
            // The Paparazzi side only knows TAXI, and the VAS records it as the automatic taxi
            // state.
            string message = "S\tTAXI\n";
            connections.sendPaparazzi(message); GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.AUTO_TAXI, null);
            publisher.CurrentState(new VasStates(VasStateType.AUTO_TAXI, null));

        }

        public void TAKEOFF()
        {
            string message = "S\tTAKEOFF\n";
            connections.sendPaparazzi(message);
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.AUTO_TAKE_OFF, null);
            publisher.CurrentState(new VasStates(VasStateType.AUTO_TAKE_OFF, null));
        }

        /// <summary>
        /// The keyword sent is WAY_NAV, not the method name.
        /// </summary>
        public void WAYPOINT_NAV()
        {
            string message = "S\tWAY_NAV\n";
            connections.sendPaparazzi(message);
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.WAYPOINT_NAVIGATION, null);
            publisher.CurrentState(new VasStates(VasStateType.WAYPOINT_NAVIGATION, null));
            // Only this mode also publishes the current waypoint, and it does so after the state,
            // so receivers see the navigation state first.
            publisher.CurrentWaypoint();
        }

        public void HOLD_AT()
        {
            // The keyword sent is HOLD, and the recorded type is HOLD.
            string message = "S\tHOLD\n";
            connections.sendPaparazzi(message); GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.HOLD, null);
            publisher.CurrentState(new VasStates(VasStateType.HOLD, null));
        }

        public void DIRECTED()
        {
            string message = "S\tDIRECTED\n";
            connections.sendPaparazzi(message); GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.DIRECTED, null);
            publisher.CurrentState(new VasStates(VasStateType.DIRECTED, null));
        }

        public void APPROACH()
        {
            // APPROACH sends the PATTERN keyword and records LAND_PATTERN, so the approach and the
            // landing pattern are one state here.
            string message = "S\tPATTERN\n";
            connections.sendPaparazzi(message);
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.LAND_PATTERN, null);
            publisher.CurrentState(new VasStates(VasStateType.LAND_PATTERN, null));
        }

        public void LAND_ABORT()
        {
            string message = "S\tABORT\n";
            connections.sendPaparazzi(message);GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.LAND_ABORT, null);
            publisher.CurrentState(new VasStates(VasStateType.LAND_ABORT, null));
        }

        public void LAND()
        {
            
            string message = "S\tLAND\n";
            connections.sendPaparazzi(message);
            // The plain LAND keyword is recorded as the automatic landing state.
            GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState
            = new VasStates(VasStateType.AUTO_LAND, null);
            publisher.CurrentState(new VasStates(VasStateType.AUTO_LAND, null));
        }
    }
}
