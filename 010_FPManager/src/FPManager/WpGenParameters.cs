/*
 * Holds the waypoint-generation settings in one lazily created shared instance: navigation
 * capability, bank angle, roll time and minimum waypoint distance. The turn computations read
 * these values.
 */
namespace FPManager
{
    public sealed class WpGenParameters
    {
         public enum VasNavCapability {FO_DF, FB_TF};

        private static WpGenParameters instance = null;

        private VasNavCapability vas_nav_cap;
        private double turn_angle; //deg
        private double roll_factor;     //secs
        /// <summary>
        /// This defaults to 10, while turn_angle and roll_factor start at 0 until set; a TurnAngle
        /// of 0 gives tan 0 and an infinite turn radius.
        /// </summary>
        public double min_wp_dist = 10;

        public VasNavCapability VasCapability
        {
            get { return vas_nav_cap; }
            set { vas_nav_cap = value; }
        }

        public double TurnAngle
        {
            get { return turn_angle; }
            set { turn_angle = value; }
        }

        public double RollFactor
        {
            get { return roll_factor; }
            set { roll_factor = value; }
        }

        public double MinWpDist
        {
            get { return min_wp_dist; }
            set { min_wp_dist = value; }
        }

        private WpGenParameters() { }

        public static WpGenParameters Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new WpGenParameters();
                }
                return instance;
            }
        }

        /// <summary>
        /// Both checks read the shared instance rather than this one; with a two-value enum,
        /// exactly one of them is true.
        /// </summary>
        public bool FlyByAllowed()
        {
            return WpGenParameters.Instance.VasCapability == VasNavCapability.FB_TF;
        }

        public bool FlyOverAllowed()
        {
            return WpGenParameters.Instance.VasCapability == VasNavCapability.FO_DF;
        }
    }
}
