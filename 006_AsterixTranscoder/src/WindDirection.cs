using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Two-octet unsigned direction at resolution 1.
    /// </summary>
    public class WindDirection : FixedLengthDataField
    {
        protected int? windDirection;

        /// <summary>
        /// Constructor Method
        /// Constructs WindDirection object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of WindDirection</param>
        public WindDirection(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The WindDirection</param>
        public WindDirection(params Object[] b) : base(b) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // Read unsigned; with two octets the range is 0–65535.
            windDirection = (ushort)Tools.ProcessOctet(b, 1, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed int.
            windDirection = (int)p[0];
            // Encoded without two's complement; 16 bits keep the low two octets, so 270 encodes as
            // {0x01, 0x0E}.
            data = Tools.GetBytes((int)windDirection, (int)16, 0, (double)1, false);
        }

        /// <summary>
        /// Returns the transcoded windDirection
        /// </summary>
        /// <param name="windDirection">the windDirection</param>
        /// <returns></returns>
        public bool GetWindDirection(out int windDirection)
        {
            windDirection = 0;
            try
            {
                // Returns false when no direction has been set.
                windDirection = (int)this.windDirection;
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
