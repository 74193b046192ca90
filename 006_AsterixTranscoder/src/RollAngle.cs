/*
 * Converts a roll angle between a double and signed two-byte data, using a 0.01 step in both
 * directions.
 */
using System;

namespace AsterixTranscoder
{
    public class RollAngle : FixedLengthDataField
    {
        protected double?                       rollAngle;
        /// <summary>
        /// 16 signed bits at 0.01 cover -327.68 to 327.67.
        /// </summary>
        private static readonly double          ROLL_ANGLE_RES = 0.01;

        public RollAngle(byte[] data) : base(data) { }

        public RollAngle(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            rollAngle = Tools.ProcessOctet(b, RollAngle.ROLL_ANGLE_RES, 0, true);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed double, otherwise the unboxing cast throws
            // InvalidCastException.
            rollAngle = (double)p[0];
            data = Tools.GetBytes(rollAngle.Value, 16, 0, RollAngle.ROLL_ANGLE_RES, true);
        }
        
        /// <summary>
        /// Returns false only while no value has been set.
        /// </summary>
        public bool GetRollAngle(out double rollAngle)
        {
            rollAngle = 0;
            try { rollAngle = this.rollAngle.Value; }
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
