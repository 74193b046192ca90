/*
 * Builds a servo calibration packet as bytes: two fixed id bytes, then the servo index, three
 * 16-bit PWM values, a 32-bit range and a config byte. Create stores its arguments in the public
 * fields and serializes them. packet_out rebuilds the packet from whatever the fields hold at the
 * time of the call.
 */
using System;
using System.Text;

namespace VirtualAutopilot
{
    class SET_SERVO_CAL
    {
        public byte ServoIndex;
        public Int16 minPWM;
        public Int16 ctrPWM;
        public Int16 maxPWM;
        /// <summary>
        /// Declared as int, so range takes four bytes in the packet.
        /// </summary>
        public int range;
        public byte cfg;

        public byte[] id1, id2;

        public SET_SERVO_CAL()
        { }
        
        public byte[] Create(byte ServoIndex, Int16 minPWM, Int16 ctrPWM, Int16 maxPWM,
                                int range, byte cfg)
        {
            this.ServoIndex = ServoIndex;
            this.minPWM = minPWM;
            this.ctrPWM = ctrPWM;
            this.maxPWM = maxPWM;
            this.range = range;
            this.cfg = cfg;

            return packet_out();
        }

        /// <summary>
        /// Besides returning the id byte, it also stores it in the public id1 field, and create_Id2
        /// does the same for id2.
        /// </summary>
        private byte[] create_Id1()
        {
            byte[] res = { 0x3A };
            id1 = res;
            return res;
        }

        private byte[] create_Id2()
        {
            byte[] res = { 0x01 };
            id2 = res;
            return res;
        }

        private byte[] concatenate()
        {
            byte[] id_1 = create_Id1();
            byte[] id_2 = create_Id2();
            byte[] ServoIndex1 = { ServoIndex };
            // BitConverter uses the machine's byte order, which is little-endian on x86 and x64,
            // so a minPWM of 1500 (0x05DC) is written as DC 05.
            byte[] minPWM1 = BitConverter.GetBytes(minPWM);
            byte[] ctrPWM1 = BitConverter.GetBytes(ctrPWM);
            byte[] maxPWM1 = BitConverter.GetBytes(maxPWM);
            byte[] range1 = BitConverter.GetBytes(range);
            byte[] cfg1 = { cfg };
            

            // The sizes add up to 1+1+1+2+2+2+4+1 = 14 bytes.
            byte[] result = new byte[id_1.Length + id_2.Length + ServoIndex1.Length + minPWM1.Length + ctrPWM1.Length +
                              maxPWM1.Length + range1.Length + cfg1.Length ];
            // i is a single write cursor carried through every loop, so the order of the loops
            // sets the field order in the packet.
            int i = 0;
            for (int j = 0; j < id_1.Length; j++)
                result[i++] = id_1[j];

            for (int j = 0; j < id_2.Length; j++)
                result[i++] = id_2[j];

            for (int j = 0; j < ServoIndex1.Length; j++)
                result[i++] = ServoIndex1[j];

            for (int j = 0; j < minPWM1.Length; j++)
                result[i++] = minPWM1[j];

            for (int j = 0; j < ctrPWM1.Length; j++)
                result[i++] = ctrPWM1[j];

            for (int j = 0; j < maxPWM1.Length; j++)
                result[i++] = maxPWM1[j];

            for (int j = 0; j < range1.Length; j++)
                result[i++] = range1[j];

            for (int j = 0; j < cfg1.Length; j++)
                result[i++] = cfg1[j];

            return result;
        }

        public byte[] packet_out()
        {
            return concatenate();
        }        
    }
}
