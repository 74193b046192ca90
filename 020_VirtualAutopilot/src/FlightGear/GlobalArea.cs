namespace VirtualAutopilot.FlightGear
{
    // VIRTUAL AUTOPILOT FLIGHTGEAR GLOBAL DATA

    public class GlobalArea
    {
        // global data area handlers
        public ListAP listAP;
        public FGParameters allChunks;
        public ToFGParameters toFGparameters;

        // connection parameters
        public Connections connections;

        // singleton
        protected static GlobalArea instance;

        /// <summary>
        /// The first getInstance also builds Connections, so it binds the telemetry port and can
        /// throw. listAP has three slots, indices 0 to 2.
        /// </summary>
        private GlobalArea()
        {
            allChunks = new FGParameters();
            toFGparameters = new ToFGParameters();
            connections = Connections.GetInstance();

            //list to map Paparazzi id to VAS id (HashTable)
            listAP = new ListAP(3); //Paparazzi queue length (0-2) ID: (ID - SLIDE21)
        }

        public static GlobalArea getInstance()
        {
            if (instance == null)
            {
                instance = new GlobalArea();
            }

            return instance;
        }
    }
}
