/*
 * Keeps the gateway's shared state in one lazily created singleton. This state covers the
 * flight-plan queue, received parameter chunks, autopilot states, current waypoint, runway and
 * current autopilot parameters. Other classes reach it through getInstance and read or replace its
 * public fields directly.
 */
namespace AP04_Gateway
{
    public class GlobalArea
    {
        public AP04States ap04States;
        public double distance_toDestWP;

        public Waypoint current_waypoint;

        public Waypoint_Queue FPqueue = new Waypoint_Queue();

        public HoldWaypoints holdwaypointsarray = new HoldWaypoints();

        public Parameters All_Chunks = new Parameters();

        public UAVinfo uavInfo;

        public ToFGParameters ToFGparameters = new ToFGParameters();

        public Connections connections = Connections.GetInstance();

        public AP04Console AP04console = new AP04Console();

        public Runway runway;

        public CurrentApParameters CurrentAP04Parameters;

        public int AutoWPIndex;

        protected static GlobalArea instance;

        /// <summary>
        /// The constructor body runs after the field initializers, so the objects built here
        /// replace the ones the initializers made.
        /// </summary>
        private GlobalArea() 
        {
            this.FPqueue = new Waypoint_Queue();
            this.holdwaypointsarray = new HoldWaypoints();
            this.All_Chunks = new Parameters();
            this.ToFGparameters = new ToFGParameters();
            this.connections = Connections.GetInstance();
            this.ap04States = new AP04States();
            this.AP04console = new AP04Console();
            this.current_waypoint = new Waypoint();
            // Starts at -999, a value outside any real distance.
            this.distance_toDestWP = -999;
            this.uavInfo = new UAVinfo();
            this.CurrentAP04Parameters = new CurrentApParameters();
            this.runway = new Runway();

            // -1 means no automatic waypoint is selected; RemovePreviousWayPoint resets it to -1
            // when the plan becomes empty.
            this.AutoWPIndex = -1;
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
