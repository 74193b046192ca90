/*
 * Converts a magnetic heading between a double and unsigned two-byte data, using a 0.0055 step in
 * both directions.
 */
using System;

namespace AsterixTranscoder
{
    public class MagneticHeading : FixedLengthDataField
    {
        protected double?                   magneticHeading;

        /// <summary>
        /// 16 unsigned bits at 0.0055 reach 65535 × 0.0055 ≈ 360.44, just over a full circle.
        /// </summary>
        private static readonly double      MAGNETIC_HEADING_RES = 0.0055;

        public MagneticHeading(byte[] data) : base(data) {}

        public MagneticHeading(params Object[] b): base (b){}

        public override void SetBytes(byte[] b)
        {
            magneticHeading = Tools.ProcessOctet(b, MagneticHeading.MAGNETIC_HEADING_RES, 0, false);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed double; a boxed int or float fails the unboxing cast.
            magneticHeading = (double)p[0];
            data = Tools.GetBytes(magneticHeading.Value, 16, 0, MagneticHeading.MAGNETIC_HEADING_RES, false);
        }
        
        public static bool IsCompulsory()
        {
            return false;
        }
        
        public bool GetMagneticHeading(out double magneticHeading)
        {
            magneticHeading = 0;
            try { magneticHeading = this.magneticHeading.Value; }
            catch(Exception)
            { return false; }
            return true;
        }
    }
}
