using System;
using System.Text;

namespace VirtualAutopilot.Rover
{
    /// <summary>
    /// Little-endian UDP packet of 4+2+8+8+8+4 = 34 bytes, in declaration order.
    /// </summary>
    class ServosControl
    {
        public Int32 time = 0;                    // 4 byte, time in milliseconds
        /// <summary>
        /// This field is sent as is and does not change with the packet size.
        /// </summary>
        public Int16 n     = 28;                  // 2 byte, for UDP packet control

        public double m_cs_steerF_m1p1 = 0;       // 8 byte, legacy CTL data
        public double m_cs_steerR_m1p1 = 0;       // 8 byte, legacy CTL data
        public double m_cs_thr_m1p1 = 0;          // 8 byte, legacy CTL data
        public int m_cs_switchEngageAP = 0;       // 4 byte, legacy CTL data

        /// <summary>
        /// This method tailors a data packet from local data to send data to FG motion base
        /// </summary>
        /// <returns></returns>
        public byte[] Create_UDP_Packet()
        {
            // type conversion to byte arrays and concatenation
            byte[] byte1 = BitConverter.GetBytes(time);
            byte[] byte2 = BitConverter.GetBytes(n);
            byte[] byte3 = BitConverter.GetBytes(m_cs_steerF_m1p1);
            byte[] byte4 = BitConverter.GetBytes(m_cs_steerR_m1p1);
            byte[] byte5 = BitConverter.GetBytes(m_cs_thr_m1p1);
            byte[] byte6 = BitConverter.GetBytes(m_cs_switchEngageAP);

            byte[] message = new byte[byte1.Length + byte2.Length + byte3.Length + byte4.Length + byte5.Length + byte6.Length];

            int i = 0;

            for (int j = 0; j < byte1.Length; j++ )
                message[i++] = byte1[j];
            for (int j = 0; j < byte2.Length; j++)
                message[i++] = byte2[j];
            for (int j = 0; j < byte3.Length; j++)
                message[i++] = byte3[j];
            for (int j = 0; j < byte4.Length; j++)
                message[i++] = byte4[j];
            for (int j = 0; j < byte5.Length; j++)
                message[i++] = byte5[j];
            for (int j = 0; j < byte6.Length; j++)
                message[i++] = byte6[j];

            return message;
        }
    }

}
