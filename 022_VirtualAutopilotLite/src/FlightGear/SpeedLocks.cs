namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// List of possible locks for Speed.
    /// </summary>
    public enum SpeedLocks
    {
        /// <summary>
        /// Declaration order fixes the values 0 to 2; inserting or reordering members changes them.
        /// </summary>
        SP_THROTTLE,
        SP_PITCH_TRIM,
        NONE
    }
}
