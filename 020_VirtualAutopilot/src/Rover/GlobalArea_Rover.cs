/*
 * Singleton holding shared rover data: a RoverStates object, a waypoint index that starts at -1,
 * and a ListAP built with 100. All of it is created on the first getInstance call.
 */
using VirtualAutopilotInterface;

namespace VirtualAutopilot.Rover
{
    class GlobalArea_Rover
    {
        public RoverStates roverstate;

        public int wp_index;
        public ListAP listap;

        protected static GlobalArea_Rover instance;
        private GlobalArea_Rover() {
            roverstate = new RoverStates();
            wp_index = -1;
            listap = new ListAP(100);
        }

        public static GlobalArea_Rover getInstance()
        {
            if (instance == null)
            {
                instance = new GlobalArea_Rover();
            }

            return instance;
        }
    }
}
