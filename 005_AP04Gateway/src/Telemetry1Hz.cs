using System;

namespace AP04_Gateway
{
    /// <summary>
    /// 1 Hz telemetry frame A: 0xA5 0x05, then the estimated wind north/east/down floats at 0, 4
    /// and 8, the autopilot mode code at 12 and the mission time at 13 (offsets after the two id
    /// bytes).
    /// </summary>
    class Telemetry1Hz
    {
        public WindEstimated windEstimated;
        public AutopilotMode autopilotMode;
        public MissionTime missionTime;

        public Telemetry1Hz() { }

        public byte[] Create(Parameters All_Chunks)
        {
            windEstimated = new WindEstimated(All_Chunks.Windestimated_north, All_Chunks.Windestimated_east, All_Chunks.Windestimated_down);
            // The mode is the gateway's own autopilot state, in the codes reported to the ground station.
            autopilotMode = new AutopilotMode(GlobalArea.getInstance().ap04States.get_AP04bytemode());
            missionTime = new MissionTime(All_Chunks.Mission_time);
            return packet_out();
        }

        public byte[] packet_out()
        {
            byte[][] parts = { new byte[] { 0xA5, 0x05 }, windEstimated.getwindEstimated(), autopilotMode.getautopilotMode(), missionTime.getmissionTime() };
            return Join(parts);
        }

        internal static byte[] Join(byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts) length += part.Length;
            byte[] result = new byte[length];
            int k = 0;
            foreach (byte[] part in parts) { part.CopyTo(result, k); k += part.Length; }
            return result;
        }
    }
}
