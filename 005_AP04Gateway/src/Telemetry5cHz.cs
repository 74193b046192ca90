/*
 * Holds a MissionTime object that each constructor call creates.
 */
namespace AP04_Gateway
{
    class Telemetry5cHz
    {
        public MissionTime missionTime;

        public Telemetry5cHz()
        {
            missionTime = new MissionTime();
        }
    }
}
