/*
 * Holds the state that the virtual autopilot service shares as one process-wide instance. The
 * first getInstance call builds every member with its default, and later calls return that same
 * object, so all readers share its queues, runways, settings and parameters. Classes that read it
 * in field initializers, such as Landing and WindInfo, take whatever the members hold when those
 * classes are created.
 */
using VirtualAutopilot;
using VirtualAutopilot.VASStatesImplementation;
using IAutopilot= VirtualAutopilot.IAutopilot;
using USAL;

namespace VirtualAutopilot
{
    class GlobalArea_VAS
    {
        public id_wp ID_reserved;
        public VasConsolev1 VasConsole;
        public VAS_States_Manager vas_States_Manager ;
        public GenericWA Default_ApproachLandArray;
        public GenericWA Copy_ApproachLandArray;
        public GenericWA HOLDqueue;
        public FPMWQ fpmqueue;
        public FMWA fmwarray;
        public VasArray vasArray;
        public Runway MainRwy;
        public Runway AltRwy;
        public Time newMissionTime;
        public Altitude newAltitude;
        public Bearing newBearing;
        public CurrentInfoWP currentinfoWP;
        public CFPlan CFPlanAdmin;
        public VASSettings vassettings;
        public UAVProperties uavproperties;
        public ApProperties appoperties;
        public bool NavigationQueue;
        public string T20_word;
        public string T5_word;
        public string T1_word;
        public Parameters parameters;
		/// <summary>
		/// The back end that ApProperties' model names; VirtualAutopilotService.Run creates it.
		/// </summary>
		public IAutopilot autopilot;

        /// <summary>
        /// Set once by getInstance; the private constructor keeps other code from building a second
        /// area.
        /// </summary>
        protected static GlobalArea_VAS instance;

        private GlobalArea_VAS()
        {
            // Waypoint id 65000 is kept apart as the reserved id, and its number and both names
            // carry the same value.
            ID_reserved = new id_wp(65000, "65000", "65000");
            VasConsole = new VasConsolev1();
            vas_States_Manager = new VAS_States_Manager();
            Default_ApproachLandArray = new GenericWA();
            Copy_ApproachLandArray = new GenericWA();
            HOLDqueue = new GenericWA();
            fpmqueue = new FPMWQ();
            fmwarray = new FMWA();
            vasArray = new VasArray();
            MainRwy= new Runway();
            AltRwy= new Runway();
            newMissionTime = new Time();
            newAltitude = new Altitude();
            newBearing = new Bearing();
            currentinfoWP = new CurrentInfoWP();
            appoperties = new ApProperties();
            vassettings=new VASSettings();
            uavproperties=new UAVProperties();
            // The navigation queue flag starts on, and the three word strings start empty rather
            // than null.
            NavigationQueue=true;
            T20_word="";
            T5_word="";
            T1_word="";
            CFPlanAdmin= new CFPlan();
            parameters= new Parameters();
        }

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
