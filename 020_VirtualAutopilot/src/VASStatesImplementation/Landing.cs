/*
 * Takes the shared autopilot back end when a Landing is created, so any later reassignment is not
 * seen.
 */
using VirtualAutopilot.Paparazzi;

namespace VirtualAutopilot.VASStatesImplementation
{
    class Landing
    {
        private IAutopilot ap = GlobalArea_VAS.getInstance().autopilot;
    }
}
