using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Signed 16-bit rate, 6.25 per LSB. Raw 0x0008 decodes to 50 and raw 0xFFF8 (-8) to -50.
    /// </summary>
    public class GeometricVerticalRate : FixedLengthDataField
    {
        private static readonly double GEOMETRIC_VERTICAL_RATE_RES = 6.25;
        protected double? geometricVerticalRate;

        /// <summary>
        /// Constructor Method
        /// Constructs GeometricVerticalRate object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of GeometricVerticalRate</param>
        public GeometricVerticalRate(byte[] data) : base(data) { }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The GeometricVertical Rate</param>
        public GeometricVerticalRate(params Object[] b) : base(b) { }

        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // Two's complement across both octets.
            geometricVerticalRate = Tools.ProcessOctet(b, GEOMETRIC_VERTICAL_RATE_RES, 0, true);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            geometricVerticalRate = (double)p[0];
            // The field was just assigned from p[0], so GetValueOrDefault never falls back to 0
            // here. The value is floored, so 55 encodes as 8 (50).
            data = Tools.GetBytes((double)geometricVerticalRate.GetValueOrDefault(), 16, 0, GEOMETRIC_VERTICAL_RATE_RES, true);
        }

        /// <summary>
        /// Returns the transcoded geometricalVerticalRate
        /// </summary>
        /// <param name="geometricalVerticalRate">the geometricalVerticalRate</param>
        /// <returns></returns>
        public bool GetGeometricalVerticalRate(out double geometricalVerticalRate)
        {
            // Returns false when no rate has been set.
            geometricalVerticalRate = 0;
            try
            {
                geometricalVerticalRate = (double)geometricVerticalRate;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns True if the DataItem is compulsory
        /// </summary>
        /// <returns></returns>
        public static bool IsCompulsory()
        {
            return false;
        }

    }
}
