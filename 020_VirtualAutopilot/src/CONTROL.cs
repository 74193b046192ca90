/*
 * Packs four servo deflections into eight bytes, one Int16 per axis in the machine's byte order,
 * for the AP04 CONTROL packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VirtualAutopilot
{
    static class CONTROL
    {
        public static byte[] Create(int Aileron, int Elevator, int Rudder, int Throttle)
        {
            List<byte> SendInfo = new List<byte>();
            // Aileron, elevator and rudder are scaled by 10000/32768 and π/4, so 32767 gives 7853.
            // Throttle uses 10000/65536 and 2π, so 16384 gives 15707; each cast truncates toward
            // zero.
            SendInfo.AddRange(BitConverter.GetBytes((Int16)(((10000.0 * Aileron) / (Int16.MaxValue + 1)) * (Math.PI / 4))));
            SendInfo.AddRange(BitConverter.GetBytes((Int16)(((10000.0 * Elevator) / (Int16.MaxValue + 1)) * (Math.PI / 4))));
            SendInfo.AddRange(BitConverter.GetBytes((Int16)(((10000.0 * Rudder) / (Int16.MaxValue + 1)) * (Math.PI / 4))));
            SendInfo.AddRange(BitConverter.GetBytes((Int16)(((10000.0 * Throttle) / (UInt16.MaxValue + 1)) * 2 * Math.PI)));

            return SendInfo.ToArray();
        }
    }
}
