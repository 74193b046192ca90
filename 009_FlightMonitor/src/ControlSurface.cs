/*
 * Numbers the trimmer steps, the primary surfaces and the throttle, from 0 through 7.
 */
using USAL;
using System.Windows;
using System.Windows.Threading;

namespace FlightMonitor
{
    /// <summary>
    /// The trimmer up values 0–1 come before the matching down values 2–3.
    /// </summary>
    public enum ControlSurface
    {
        AileronTrimmerUp        = 0,
        ElevatorTrimmerUp       = 1,
        AileronTrimmerDown      = 2,
        ElevatorTrimmerDown     = 3,
        Aileron                 = 4,
        Elevator                = 5,
        Ruder                   = 6,
        Throttle                = 7
    }
}
