/*
 * Exposes internal classes to the Tests assembly. Packet_Structures keeps one shared parser object
 * for each incoming packet type, and all of them are created together on first access.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace VirtualAutopilot
{
    class Packet_Structures
    {
        public GUIDANCE_1HZ guidance_1hz;

        public Telemetry1Hz telemetry_1hz;

        public Telemetry20Hz telemetry_20hz;

        public Telemetry5Hz telemetry_5hz;

        public SITUATION situation;

        protected static Packet_Structures instance;
        private Packet_Structures() {
            guidance_1hz = new GUIDANCE_1HZ();
            telemetry_1hz = new Telemetry1Hz();
            telemetry_20hz = new Telemetry20Hz();
            telemetry_5hz = new Telemetry5Hz();
            situation = new SITUATION();
        }

        /// <summary>
        /// Creates the instance on the first call. Every later call returns that same object, so
        /// all callers share these parser objects and the values they last parsed.
        /// </summary>
        public static Packet_Structures getInstance()
        {
            if (instance == null)
            {
                instance = new Packet_Structures();
            }
            return instance;
        }
    }
}
