/*
 * Holds a position and serializes it into a 20-byte block with no header. Latitude and Longitude
 * are 8-byte doubles at offsets 0 and 8, and Altitude is a 4-byte float at 16, each in
 * BitConverter's machine byte order.
 */
using System;
using System.Text;

namespace AP04_Gateway
{
    [Serializable]
    class UavPosition
    {
        public double Latitude;
        public double Longitude;
        public float Altitude;


        public UavPosition()
        {
        }

        public UavPosition(double Latitude, double Longitude, float Altitude)
        {
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.Altitude = Altitude;
        }

        private byte[] concatenate()
        {
            byte[] gms_pitch = BitConverter.GetBytes(Latitude);
            byte[] gms_bearing = BitConverter.GetBytes(Longitude);
            byte[] gms_roll = BitConverter.GetBytes(Altitude);

            byte[] full_packet = new byte[gms_pitch.Length + gms_bearing.Length + gms_roll.Length];

            int count = 0;

            for (int i = 0; i < gms_pitch.Length; i++)
                full_packet[count++] = gms_pitch[i];

            for (int i = 0; i < gms_bearing.Length; i++)
                full_packet[count++] = gms_bearing[i];

            for (int i = 0; i < gms_roll.Length; i++)
                full_packet[count++] = gms_roll[i];

            return full_packet;
        }

        /// <summary>
        /// Rebuilds the block from the current field values on every call.
        /// </summary>
        public byte[] getUavPosition()
        {
            return concatenate();
        }
    }
}
