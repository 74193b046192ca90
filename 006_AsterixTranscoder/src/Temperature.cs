/*
 * Converts a temperature between a double and signed two-byte data, with a 0.25 step shared by
 * decoding and encoding.
 */
using System;

namespace AsterixTranscoder
{
    public class Temperature : FixedLengthDataField
    {
        protected double?                       temperature;
        /// <summary>
        /// 16 signed bits at 0.25 span -8192 to 8191.75.
        /// </summary>
        private static readonly double TEMPERATURE_RES = 0.25;

        public Temperature(byte[] data) : base(data) {}

        public Temperature(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            temperature = Tools.ProcessOctet(b, TEMPERATURE_RES, 0, true);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed double; a boxed int fails the unboxing cast.
            temperature = (double)p[0];
            this.data = Tools.GetBytes(temperature.Value, 16, 0, TEMPERATURE_RES, true);
        }
        
        /// <summary>
        /// Returns false only while no temperature has been set.
        /// </summary>
        public bool GetTemperature(out double temperature)
        {
            temperature = 0;
            try { temperature = this.temperature.Value; }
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
