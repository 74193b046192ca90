/*
 * Holds a MissionTime object that each constructor call creates.
 */
namespace AP04_Gateway
{
    class Telemetry5dHz
    {
        public MissionTime missionTime;

        public Telemetry5dHz()
        {
            missionTime = new MissionTime();
        }
    }
}
