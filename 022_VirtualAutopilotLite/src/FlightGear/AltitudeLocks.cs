namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// List of possible locks for Altitude.
    /// </summary>
    public enum AltitudeLocks
    {
        /// <summary>
        /// Declaration order fixes the values 0 to 6; inserting or reordering members changes them.
        /// </summary>
        VERTICAL_SPEED,
        PITCH,
        AoA,
        ALTITUDE,
        AGL,
        Glidesclope,
        NONE
    }
}
