/*
 * Converts an integer wind speed to and from unsigned two-byte data, with factor 1.
 */
using System;

namespace AsterixTranscoder
{
    public class WindSpeed : FixedLengthDataField
    {
        protected int?      windSpeed;

        public WindSpeed(byte[] data) : base(data) {}

        public WindSpeed(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            windSpeed = (int)Tools.ProcessOctet(b, 1, 0, false);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed int; a 16-bit unsigned width holds 0 to 65535.
            windSpeed = (int)p[0];
            this.data = Tools.GetBytes(windSpeed.Value, 16, 0, 1, false);
        }

        public bool GetWindSpeed(out int windSpeed)
        {
            // The out value is 0 on failure, so check the return value.
            windSpeed = 0;
            try { windSpeed = this.windSpeed.Value; }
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
