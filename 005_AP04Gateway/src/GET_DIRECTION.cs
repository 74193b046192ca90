/*
 * Packs indicated airspeed, altitude and bearing into a 14-byte frame: 0xAA, then 0x0A, then each
 * float as four bytes in BitConverter's machine byte order. Create stores the three values and
 * builds the frame, while packet_out rebuilds it from whatever the fields currently hold.
 */
using System;
using System.Text;

namespace AP04_Gateway
{
    class GET_DIRECTION
    {
        public float indicated_airspeed;
        public float altitude;
        public float bearing;
        public byte[] id1;
        public byte[] id2;

        public GET_DIRECTION() { }
    
        public byte[] Create(float indicated_airspeed, float altitude, float bearing)
        {
            this.indicated_airspeed = indicated_airspeed;
            this.altitude = altitude;
            this.bearing = bearing;
            return packet_out();
        }

        /// <summary>
        /// Allocates a fresh one-byte array on every call and also stores it in id1; concatenate
        /// calls it several times per packet.
        /// </summary>
        private byte[] create_Id1()
        {
            byte[] temp = { 0xaa } ;
            id1 = temp;
            return temp;
        }

        private byte[] create_Id2()
        {
            byte[] temp = {0x0a};
            id2 = temp;
            return temp;
        }
        /// <summary>
        /// Create Full packet
        /// </summary>
        private byte[] concatenate()
        {
            // These locals hold, in order, indicated_airspeed, altitude and bearing, which land at
            // bytes 2–5, 6–9 and 10–13 after the two header bytes.
            byte[] gms_pitch = BitConverter.GetBytes(indicated_airspeed);
            byte[] gms_bearing = BitConverter.GetBytes(altitude);
            byte[] gms_roll = BitConverter.GetBytes(bearing);

            byte[] full_packet = new byte[create_Id1().Length + create_Id2().Length + gms_pitch.Length + gms_bearing.Length + gms_roll.Length];

            int count = 0;

            for (int i = 0; i < create_Id1().Length; i++)
                full_packet[count++] = create_Id1()[i];

            for (int i = 0; i < create_Id2().Length; i++)
                full_packet[count++] = create_Id2()[i];

            for (int i = 0; i < gms_pitch.Length; i++)
                full_packet[count++] = gms_pitch[i];

            for (int i = 0; i < gms_bearing.Length; i++)
                full_packet[count++] = gms_bearing[i];

            for (int i = 0; i < gms_roll.Length; i++)
                full_packet[count++] = gms_roll[i];

            return full_packet;
        }

        public byte[] packet_out()
        {
            return concatenate();
        }

    }
}
