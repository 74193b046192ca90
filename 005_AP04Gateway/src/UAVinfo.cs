/*
 * Holds fixed speed and bank-angle settings computed once in the constructor, plus enums listing
 * lock choices.
 */
namespace AP04_Gateway
{
    public class UAVinfo
    {
        public double UAVStallSpeedKCAS;
        public double UAVStallSpeedMpS;
        public double UAVAppSpeedKCAS;
        public double UAVAppSpeedMpS;
        public int bank_angle;

        public UAVinfo()
        {
            UAVStallSpeedKCAS = 51;
            // Scales the stall speed by 0.5148: 51 × 0.5148 = 26.2548.
            UAVStallSpeedMpS = UAVStallSpeedKCAS * 0.5148;
            // Approach speed is 1.3 times stall speed, 51 × 1.3 = 66.3, and its scaled form is
            // 66.3 × 0.5148 = 34.13124.
            UAVAppSpeedKCAS = UAVStallSpeedKCAS * 1.3;
            UAVAppSpeedMpS = UAVAppSpeedKCAS * 0.5148;
            bank_angle = 30;
        }

        

    }

    public enum AP_heading_locks
    {
        WINGS_LEVEL, HEADING_BUG, TRUE_HEADING, CDI_COURSE, NONE
    }
    public enum AP_speed_locks
    {
        SP_THROTTLE, SP_PITCH_TRIM, NONE
    }
    public enum AP_Altitude_locks
    {
        VERTICAL_SPEED, PITCH, AoA, ALTITUDE, AGL, Glidesclope, NONE
    }
}
