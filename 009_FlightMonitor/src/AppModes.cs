namespace FlightMonitor
{
    /// <summary>
    /// The AppMode values of the settings file: 1 the settings and VAS windows alone, 2 the main
    /// window with its side tabs, 3 both windows.
    /// </summary>
    public static class AppModes
    {
        public const int Strandar_Alone = 1;
        public const int One_Screen = 2;
        public const int Full = 3;
    }
}
