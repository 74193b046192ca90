using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Signed 16-bit altitude, 6.25 per LSB. Raw 0x0190 (400) decodes to 2500 and raw 0xFFF0 (-16)
    /// to -100.
    /// </summary>
    public class GeometricAltitude : FixedLengthDataField
    {
        private static readonly double GEOMETRIC_ALTITUDE_RES = 6.25;
        protected double? geometricAltitude;


        /// <summary>
        /// Constructor Method
        /// Constructs GeometricAltitude object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of GeometricAltitude</param>
        public GeometricAltitude(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The GeometricAltitude</param>
        public GeometricAltitude(params Object[] b) : base(b) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // Two's complement across both octets, with the sign taken from bit 7 of the first
            // octet.
            geometricAltitude = Tools.ProcessOctet(b, GEOMETRIC_ALTITUDE_RES, 0, true);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            geometricAltitude = (double)p[0];
            // Uses floor(value / 6.25), so 2500 encodes as {0x01, 0x90}, and 2506 encodes the same
            // way.
            data = Tools.GetBytes((double)geometricAltitude, 16, 0, GEOMETRIC_ALTITUDE_RES, true);
        }

        /// <summary>
        /// Returns the transcoded geometricAltitude
        /// </summary>
        /// <param name="geometricAltitude">the geometricAltitude</param>
        /// <returns></returns>
        public bool GetGeometricAltitude(out double geometricAltitude)
        {
            // Returns false when no altitude has been set.
            geometricAltitude = 0;
            try
            {
                geometricAltitude = (double)this.geometricAltitude;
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
