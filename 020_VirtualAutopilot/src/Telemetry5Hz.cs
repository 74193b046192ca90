/*
 * Decodes a telemetry buffer at fixed offsets into the shared Parameters instance, taken from
 * GlobalArea_VAS when the object is built.
 */
using System;

namespace VirtualAutopilot
{
    class Telemetry5Hz
    {
        Parameters param = GlobalArea_VAS.getInstance().parameters;

        public Telemetry5Hz()
        {

        }

        public void Create(byte[] buffer)
        {
            // Doubles sit at 0 and 8, floats at 16 to 36 and an int at 44, with bytes 40 to 43
            // skipped. The buffer needs at least 48 bytes, read in the machine's byte order.
            param.uavPosition.Latitude = BitConverter.ToDouble(buffer, 0);
            param.uavPosition.Longitude = BitConverter.ToDouble(buffer, 8);
            param.uavPosition.Altitude = BitConverter.ToSingle(buffer, 16);

            param.uavSpeed.North = BitConverter.ToSingle(buffer, 20);
            param.uavSpeed.East = BitConverter.ToSingle(buffer, 24);
            param.uavSpeed.Down = BitConverter.ToSingle(buffer, 28);

            param.airSpeed.Ind_speed = BitConverter.ToSingle(buffer, 32);
            param.airSpeed.True_speed = BitConverter.ToSingle(buffer, 36);

            param.missionTime.Timef = BitConverter.ToInt32(buffer, 44);
        }

        public void Print5HzPacket()
        {
        }
    }
}
