/*
 * Builds a packet that sets altitude. The packet is two fixed header bytes followed by the
 * BitConverter bytes of the stored float.
 */
using System;
using System.Text;

namespace VirtualAutopilot
{
    class SET_ALT
    {
        public float altitude;
        public byte[] id1;
        public byte[] id2;
        
        /// <summary>
        /// Stores the altitude before building, so packet_out can later rebuild the same packet
        /// from the field.
        /// </summary>
        public byte[] Create(float altitude)
        {
            this.altitude = altitude;
            return packet_out();
        }

        private byte[] create_Id1()
        {
            byte[] id1 = new byte[]{170};
            this.id1 = id1;
            return id1;
        }

        private byte[] create_Id2()
        {
            byte[] id2 = new byte[] { 8 };
            this.id2 = id2;
            return id2;
        }

        private byte[] concatenate()
        {
            // A float gives four bytes in the machine's byte order.
            byte[] temp_altitude = BitConverter.GetBytes(this.altitude);

            // Length is 1 + 1 + 4 = 6. The layout is [header1, header2, a0, a1, a2, a3].
            byte[] packet_answer = new byte[create_Id1().Length + create_Id2().Length + temp_altitude.Length];
            int i = 0;
            for (int j = 0; j < (create_Id1().Length); j++)
                packet_answer[i++] = create_Id1()[j];
            for (int j = 0; j < (create_Id2().Length); j++)
                packet_answer[i++] = create_Id2()[j];
            for (int j = 0; j < (temp_altitude.Length); j++)
                packet_answer[i++] = temp_altitude[j];

            return packet_answer;
        }

        /// <summary>
        /// Builds from this.altitude as it stands now, so it depends on Create or an assignment
        /// having set it. A new instance gives the altitude bytes of 0.0f.
        /// </summary>
        public byte[] packet_out()
        {
            return concatenate();
        } 
    }
}
