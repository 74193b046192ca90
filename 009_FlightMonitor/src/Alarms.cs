/*
 * Numbered alarm categories for the monitor, from radio link and voltages to video, flight plan,
 * IMU and joystick.
 */
#region
#endregion

namespace FlightMonitor
{
    /// <summary>
    /// Values run from 0 to 9 with no gaps.
    /// </summary>
    public enum Alarms
    {
        RadioLink                       = 0,
        GeneralVoltage                  = 1,
        Engiene                         = 2, 
        CPUVoltage                      = 3,
        GCSVoltage                      = 4, 
        Temperature                     = 5,
        Video                           = 6,
        FlightPlan                      = 7,
        IMU                             = 8,
        Joystick                        = 9
    }
}
