using USAL;
using VirtualAutopilotInterface;

namespace VirtualAutopilotLite
{
    /// <summary>
    /// Process-wide singleton holding the shared queues, parameters and the active autopilot.
    /// </summary>
    class GlobalArea_VAS
    {
        /* Questo oggetto è stato implementato per l'unico motivo di presentare una soluzione per la lista dei waypoint
        * reservati, in caso di FP deve ammetterne 8
        * in caso di Emergency deve ammetterne solo uno
        */
        public id_wp ID_reserved = new id_wp(65000, "65000", "65000");
        public VAS_States_Manager vas_States_Manager = new VAS_States_Manager();
        public GenericWA HOLDqueue = new GenericWA();
        public FPMWQ fpmqueue = new FPMWQ();
        public FMWA fmwarray = new FMWA();
        public VasArray vasArray = new VasArray();

        public Runway NewMainRwy = new Runway();
        public Runway NewAltRwy = new Runway();

        public Time newMissionTime = new Time();
        public Altitude newAltitude = new Altitude();
        public Bearing newBearing = new Bearing();
        public CurrentInfoWP currentinfoWP = new CurrentInfoWP();

        public CFPlan CFPlanAdmin = new CFPlan();

        public VASSettings vassettings = new VASSettings();
        public UAVProperties uavproperties = new UAVProperties();
        public ApProperties appoperties = new ApProperties();

        public bool NavigationQueue = true;

        public string T20_word = "";
        public string T5_word = "";
        public string T1_word = "";
        public Parameters parameters = new Parameters();
        //Place your Specific Autopilot Class 
        public IAutopilot autopilot;

        protected static GlobalArea_VAS instance;

        private GlobalArea_VAS() { }
        /// <summary>
        /// The lazy creation is not locked, so two threads making the first call at once could each
        /// build their own instance.
        /// </summary>
        public static GlobalArea_VAS getInstance()
        {
            if (instance == null)
            {
                instance = new GlobalArea_VAS();
            }
            return instance;
        }
    }
}
