namespace VirtualAutopilotLite.FlightGear
{
    /// <summary>
    /// List of possible locks for Heading.
    /// </summary>
    public enum HeadingLocks
    {
        /// <summary>
        /// Declaration order fixes the values 0 to 4; inserting or reordering members changes them.
        /// </summary>
        WINGS_LEVEL,
        HEADING_BUG,
        TRUE_HEADING,
        CDI_COURSE,
        NONE
    }
}
