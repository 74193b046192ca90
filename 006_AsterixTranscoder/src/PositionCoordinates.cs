/*
 * Converts latitude and longitude to and from six octets, three signed octets each, with latitude
 * first. Both parts share the step 90/2^22 and are cut from, or joined into, the array at fixed
 * offsets.
 */
using System;

namespace AsterixTranscoder
{
    public class PositionCoordinates : FixedLengthDataField
    {
        protected double            latitude;
        protected double            longitude;
        /// <summary>
        /// 90/2^22 ≈ 0.0000215 degrees per step. A signed 24-bit count spans ±2^23 steps, which is
        /// ±180 degrees, so latitude's ±90 uses half of that range.
        /// </summary>
        private static readonly double LATITUDE_RES = (90.0) / (Math.Pow(2, 22));
        private static readonly double LONGITUDE_RES = (90.0) / (Math.Pow(2, 22));

        public PositionCoordinates(byte[] data) : base(data) { }

        public PositionCoordinates(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            // Bytes 0 to 2 are latitude and bytes 3 to 5 are longitude; an array shorter than 6
            // throws IndexOutOfRangeException.
            byte[] latitudeB = new byte[] { b[0], b[1], b[2] };
            latitude = Tools.ProcessOctet(latitudeB, PositionCoordinates.LATITUDE_RES, 0, true);
            byte[] longitudeB = new byte[] { b[3], b[4], b[5] };
            longitude = Tools.ProcessOctet(longitudeB, PositionCoordinates.LONGITUDE_RES, 0, true);
        }

        public override void SetObject(params Object[] p)
        {
            // p must hold two boxed doubles, latitude then longitude.
            latitude = (double)p[0];
            longitude = (double)p[1];
            byte[] latitudeB = Tools.GetBytes(latitude, 24, 0, PositionCoordinates.LATITUDE_RES, true);
            byte[] longitudeB = Tools.GetBytes(longitude, 24, 0, PositionCoordinates.LONGITUDE_RES, true);
            data = new byte[] { latitudeB[0], latitudeB[1], latitudeB[2], longitudeB[0], longitudeB[1], longitudeB[2] };
        }
        
        public bool GetLatitude(out double latitude)
        {
            latitude = 0;
            try { latitude = this.latitude; }
            catch(Exception)
            { return false; }
            return true;
        }
        
        public bool GetLongitude(out double longitude)
        {
            longitude = 0;
            try { longitude = this.longitude; }
            catch(Exception)
            { return false; }
            return true;
        }

        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
