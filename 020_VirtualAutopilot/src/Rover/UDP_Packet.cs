/*
 * Packs a time stamp, a 16-bit count and a double into one 14-byte packet.
 */
using System;

namespace VirtualAutopilot.Rover
{
    class UDP_Packet
    {
        public Int32 time = 0;
        public Int16 n = 8;
        public double data = 0;

        public byte[] Create_UDP_Packet()
        {
            // BitConverter uses the machine's byte order, and the fields take 4, 2 and 8 bytes in
            // that order. For example, n = 8 becomes 08 00 on a little-endian host.
            byte[] time_b = BitConverter.GetBytes(time);
            byte[] n_b = BitConverter.GetBytes(n);
            byte[] data_b = BitConverter.GetBytes(data);

            byte[] packet = new byte[time_b.Length + n_b.Length + data_b.Length];

            int write = 0;
            for (int i = 0; i < time_b.Length; ++i)
                packet[write++] = time_b[i];
            for (int i = 0; i < n_b.Length; ++i)
                packet[write++] = n_b[i];
            for (int i = 0; i < data_b.Length; ++i)
                packet[write++] = data_b[i];

            return packet;
        }//Create_UDP_Packet()

    }//class 
}//namespace
