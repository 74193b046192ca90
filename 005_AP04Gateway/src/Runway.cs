using System;

namespace AP04_Gateway
{
    /// <summary>
    /// The take-off and landing runway: the USAL runway fields (latitude, longitude, altitude,
    /// heading) with the gateway's decoding and update.
    /// </summary>
    public class Runway : USAL.Runway
    {
        public Runway() { }

        /// <summary>
        /// SET_RWY frame: two id bytes, latitude and longitude as doubles at 2 and 10, altitude and
        /// heading as floats at 18 and 22 (the GET_RWY layout), host byte order.
        /// </summary>
        public void Create(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 26)
                return;
            this.Latitude = BitConverter.ToDouble(buffer, 2);
            this.Longitude = BitConverter.ToDouble(buffer, 10);
            this.Altitude = BitConverter.ToSingle(buffer, 18);
            this.Heading = BitConverter.ToSingle(buffer, 22);
        }

        public void Actualize(Runway rwy)
        {
            this.Latitude = rwy.Latitude;
            this.Longitude = rwy.Longitude;
            this.Altitude = rwy.Altitude;
            this.Heading = rwy.Heading;
        }

        /// <summary>
        /// The runway becomes the aircraft's current position and heading.
        /// </summary>
        public void Actualize()
        {
            Parameters chunks = GlobalArea.getInstance().All_Chunks;
            this.Latitude = chunks.Latitude;
            this.Longitude = chunks.Longitude;
            this.Altitude = chunks.Altitude;
            this.Heading = chunks.Yaw;
        }
    }
}
