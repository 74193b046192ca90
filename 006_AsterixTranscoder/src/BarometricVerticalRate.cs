using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Signed 16-bit rate, 6.25 per LSB. Raw 0x0010 decodes to 100 and raw 0xFFFF to -6.25.
    /// </summary>
    public class BarometricVerticalRate : FixedLengthDataField
    {
        private static readonly double BAROMETRIC_VERTICAL_RATE_RES = 6.25;
        protected double? barometricVerticalRate;

        /// <summary>
        /// Constructor Method
        /// Constructs BarometricVerticalRate object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of BarometricVerticalRate</param>
        public BarometricVerticalRate(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The BarometricVerticalRate</param>
        public BarometricVerticalRate(params Object[] b) : base(b) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // Two's complement over the whole two octets, with the sign in bit 7 of the first.
            barometricVerticalRate = Tools.ProcessOctet(b, BAROMETRIC_VERTICAL_RATE_RES, 0, true);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            barometricVerticalRate = (double)p[0];
            // Uses floor(value / 6.25), so 100 encodes as {0x00, 0x10}. 10 encodes as 1 (6.25),
            // and -1 as -1 (-6.25).
            data = Tools.GetBytes((double)barometricVerticalRate, 16, 0, BAROMETRIC_VERTICAL_RATE_RES, true);
        }

        /// <summary>
        /// Returns the transcoded barometricVerticalRate
        /// </summary>
        /// <param name="barometricVerticalRate">the barometricVerticalRate</param>
        /// <returns></returns>
        public bool GetBarometricVerticalRate(out double barometricVerticalRate)
        {
            // Returns false when no rate has been set, because casting a null double? throws.
            barometricVerticalRate = 0;
            try
            {
                barometricVerticalRate = (double)this.barometricVerticalRate;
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
