using System;

namespace AP04_Gateway
{
    /// <summary>
    /// 5 Hz telemetry frame A: 0xA5 0x09, then latitude and longitude doubles (radians, as the VAS
    /// holds positions and as SET_WP carries them) at 0 and 8, altitude,
    /// velocity north/east/down, indicated and true airspeed floats at 16 to 36, altitude above
    /// ground float at 40 and the mission time at 44 (offsets after the two id bytes).
    /// </summary>
    class Telemetry5aHz
    {
        public UavPosition uavPosition;
        public UavSpeed uavSpeed;
        public AirSpeed airSpeed;
        public float altitudeAgl;
        public MissionTime missionTime;

        public Telemetry5aHz() { }

        public byte[] Create(Parameters All_Chunks)
        {
            uavPosition = new UavPosition(All_Chunks.Latitude * Global.DEG_TO_RAD, All_Chunks.Longitude * Global.DEG_TO_RAD, All_Chunks.Altitude);
            uavSpeed = new UavSpeed(All_Chunks.Airspeed_north, All_Chunks.Airspeed_east, All_Chunks.Airspeed_down);
            airSpeed = new AirSpeed(All_Chunks.Indicated_airspeed, All_Chunks.True_airspeed);
            altitudeAgl = All_Chunks.Altitude_agl;
            missionTime = new MissionTime(All_Chunks.Mission_time);
            return packet_out();
        }

        public byte[] packet_out()
        {
            byte[][] parts = { new byte[] { 0xA5, 0x09 }, uavPosition.getUavPosition(), uavSpeed.getUavSpeed(),
                               airSpeed.getAirSpeed(), BitConverter.GetBytes(altitudeAgl), missionTime.getmissionTime() };
            return Telemetry1Hz.Join(parts);
        }
    }
}
