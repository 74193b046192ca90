using System;
using System.Collections.Generic;
using USAL;

namespace VirtualAutopilot
{
    /// <summary>
    /// Payload of the SET_RWY guidance packet: latitude and longitude as doubles, then altitude and
    /// heading as floats, 24 bytes in machine byte order (the layout the AP04 reads and GET_RWY answers).
    /// </summary>
    static class SET_RWY
    {
        public static byte[] Create(Runway rwy)
        {
            List<byte> data_send = new List<byte>();
            data_send.AddRange(BitConverter.GetBytes(rwy.Latitude));
            data_send.AddRange(BitConverter.GetBytes(rwy.Longitude));
            data_send.AddRange(BitConverter.GetBytes(rwy.Altitude));
            data_send.AddRange(BitConverter.GetBytes(rwy.Heading));
            return data_send.ToArray();
        }
    }
}
