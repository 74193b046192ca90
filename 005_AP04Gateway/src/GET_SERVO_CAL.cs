/*
 * Packs one servo's calibration into a 14-byte frame: two fixed header bytes, then the servo
 * index, the minimum, centre and maximum PWM, the range and the config byte. Create stores the six
 * values in the public fields and then builds the frame. packet_out rebuilds the frame from
 * whatever the fields hold at that moment, so fields set directly, or left at zero, are sent as
 * they are.
 */
using System;
using System.Text;

namespace AP04_Gateway
{
    //struttura che spedisce al VAS i valori della calibrazione dei servo
    class GET_SERVO_CAL
    {
        public byte ServoIndex;
        public short minPWM;
        public short ctrPWM;
        public short maxPWM;
        public int range;
        public byte cfg;

        /// <summary>
        /// id1 and id2 stay null until concatenate runs, and each call to concatenate assigns both
        /// again.
        /// </summary>
        public byte[] id1 ;
        public byte[] id2;

        public GET_SERVO_CAL() { }

        public byte[] Create (byte ServoIndex, short minPWM, short ctrPWM, short maxPWM, int range, byte cfg)
        {
            this.ServoIndex = ServoIndex;
            this.minPWM = minPWM;
            this.ctrPWM = ctrPWM;
            this.maxPWM = maxPWM;
            this.range = range;
            this.cfg = cfg;
            return packet_out();
        }
        private byte[] create_Id1()
        {
            byte[] b = { 0x3A };
            id1 = b;
            return b;
        }
        private byte[] create_Id2()
        {
            byte[] b = { 0x02};
            id2 = b;
            return b;
        }
        private byte[] concatenate()
        {
            //Create the length vectors for each element:
            create_Id1();
            create_Id2();

            byte[] servoIndex_vector ={ this.ServoIndex};
            // BitConverter writes in the machine's byte order, so on a little-endian host a minPWM
            // of 1000 becomes 0xE8 0x03; each short takes two bytes and the int range takes four.
            byte[] minPWM_vector = BitConverter.GetBytes(this.minPWM);
            byte[] ctrPWM_vector = BitConverter.GetBytes(this.ctrPWM);
            byte[] maxPWM_vector = BitConverter.GetBytes(this.maxPWM);
            byte[] range_vector = BitConverter.GetBytes(this.range);
            byte[] cfg_vector = {this.cfg};

            //Copy the values in a single vectors of bytes: 
            byte[] archivio = new byte[id1.Length + id2.Length + servoIndex_vector.Length + minPWM_vector.Length + ctrPWM_vector.Length + maxPWM_vector.Length + range_vector.Length + cfg_vector.Length];

            // The loops use the shared cursor k and run in field order, so that order is the wire
            // layout: 1+1+1+2+2+2+4+1 = 14 bytes.
            int k = 0;
            for (int i = 0; i < id1.Length; i++) archivio[k++] = id1[i];
            for (int i = 0; i < id2.Length; i++) archivio[k++] = id2[i];
            for (int i = 0; i < servoIndex_vector.Length; i++) archivio[k++] = servoIndex_vector[i];
            for (int i = 0; i < minPWM_vector.Length; i++) archivio[k++] = minPWM_vector[i];
            for (int i = 0; i < ctrPWM_vector.Length; i++) archivio[k++] = ctrPWM_vector[i];
            for (int i = 0; i < maxPWM_vector.Length; i++) archivio[k++] = maxPWM_vector[i];
            for (int i = 0; i < range_vector.Length; i++) archivio[k++] = range_vector[i];
            for (int i = 0; i < cfg_vector.Length; i++) archivio[k++] = cfg_vector[i];
            
            return archivio;
        }
        public byte[] packet_out()
        {
            return this.concatenate();
        }
    }
}
