/*
 * Reads the shared autopilot state and checks the current mode, but both branches are empty, so
 * calling Run_ManualTaxi has no effect.
 */
using VirtualAutopilotInterface;

namespace VirtualAutopilot.VASStatesImplementation
{
    class ManualTaxi
    {
        AP04States ap04states = GlobalArea_AP04.getInstance().ap04state;

        public ManualTaxi()
        {
        }

        public void Run_ManualTaxi()
        {
            if ((ap04states.currentAPmode == AP04StateType.AUTO_CLASSIC_AP) || (ap04states.currentAPmode == AP04StateType.MANUAL_HOT))
            {
                // Do nothing
            }
            else
            {
            }
        }
    }
}
