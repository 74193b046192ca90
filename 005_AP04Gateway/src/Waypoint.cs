/*
 * Holds one waypoint's target position, an activation flag and an index, filled either through the
 * constructors or by decoding a received buffer in Create.
 */
using System;

namespace AP04_Gateway
{
    public class Waypoint
    {
        public double target_lat;
        public double target_lon;
        public float target_alt;
        public bool activated;
        public Int32 index;

        public Waypoint()
        { }

        public Waypoint(double lat, double lon)
        {
            this.target_lat = lat;
            this.target_lon = lon;
        }

        public Waypoint(double lat, double lon, bool activated, Int32 index)
        {
             this.target_lat = lat;
            this.target_lon = lon;
            this.activated = activated;
            this.index = index;
        }

        public Waypoint(double lat, double lon, float alt)
        {
            this.target_lat = lat;
            this.target_lon = lon;
            this.target_alt = alt;
        }

        public Waypoint(double lat, double lon, float alt, bool act)
        {
            target_lat = lat;
            target_lon = lon;
            target_alt = alt;
            activated = act;
        }

        /// <summary>
        /// Reads byte 2 as index, doubles at offsets 3 and 11 as latitude and longitude, a float at
        /// 19 as altitude, and byte 23 as activated, where any non-zero byte means true. Bytes 0–1
        /// are skipped, so the buffer needs at least 24 bytes or the reads throw.
        /// </summary>
        public void Create(byte[] buffer)
        {
            byte t = buffer[2];
            index = Convert.ToInt32(t); 
            target_lat = BitConverter.ToDouble(buffer, 3);
            target_lon = BitConverter.ToDouble(buffer, 11);
            target_alt = BitConverter.ToSingle(buffer, 19);
            activated = BitConverter.ToBoolean(buffer, 23);
        }
    }
}
