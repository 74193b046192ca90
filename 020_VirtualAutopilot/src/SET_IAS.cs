/*
 * Builds a six-byte airspeed command: the header bytes 0xAA and 0x07, then the four bytes
 * BitConverter gives for the float in host byte order. Create stores the value in airspeed, so
 * packet_out rebuilds the same packet from that field on later calls.
 */
using System;
using System.Text;

namespace VirtualAutopilot
{
    class SET_IAS
    {
        public float airspeed;
        public byte[] id1, id2;
        public SET_IAS()
        {

        }
        public byte[] Create(float airspeed)
        {
            this.airspeed = airspeed;
            return packet_out();
        }

        private byte[] create_Id1()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0xAA }; byte5 = tempByte5;
            this.id1 = byte5;
            return byte5;
        }
        private byte[] create_Id2()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x07 }; byte5 = tempByte5;
            this.id2 = byte5;
            return byte5;
        }

        private byte[] concatenate()
        {
            byte[] byte3;
            // The size is 1 + 1 + sizeof(float) = 6, so an airspeed of 0 gives AA 07 00 00 00 00.
            byte3 = new byte[create_Id1().Length + create_Id2().Length + sizeof(float)];
            byte[] byte4 = BitConverter.GetBytes(this.airspeed);
            int i = 0;

            for (int j = 0; j < create_Id1().Length; j++)
                byte3[i++] = create_Id1()[j];
            for (int j = 0; j < create_Id2().Length; j++)
                byte3[i++] = create_Id2()[j];
            for (int j = 0; j < byte4.Length; j++)
                byte3[i++] = byte4[j];

            return byte3;
        }
        public byte[] packet_out()
        {
            return concatenate();
        }
    }
}
