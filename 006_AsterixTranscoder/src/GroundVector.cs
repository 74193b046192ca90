using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Ground speed and track angle
    /// </summary>
    public class GroundVector : FixedLengthDataField
    {
        /// <summary>
        /// Ground speed per LSB, so 0x4000 (16384) decodes to about 1.0.
        /// </summary>
        private static readonly double GROUND_SPEED_RES = 6.1035e-05;
        /// <summary>
        /// Track angle per LSB, so 0x8000 (32768) decodes to about 180 and 0xFFFF to about 359.99.
        /// </summary>
        private static readonly double TRACK_ANGLE_RES = 0.005493164;
        protected double? groundSpeed;
        protected double? trackAngle;

        /// <summary>
        /// Constructor Method
        /// Constructs GroundVector object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of GroundVector</param>
        public GroundVector(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The GroundVector</param>
        public GroundVector(params Object[] b) : base(b) { }

        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // ProcessOctet treats a whole array as one number, so each two-octet half is copied
            // out first. The input must hold at least four octets.
            byte[] temp = new byte[2] { b[0], b[1] };
            groundSpeed = Tools.ProcessOctet(temp, GROUND_SPEED_RES, 0, true);
            temp = new byte[2] { b[2], b[3] }; 
            // Track angle is unsigned, so octets with the top bit set stay positive.
            trackAngle = Tools.ProcessOctet(temp, TRACK_ANGLE_RES, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            groundSpeed = (double)p[0];
            trackAngle = (double)p[1];
            // Ground speed is signed and floored, so a negative speed encodes in two's complement.
            byte[] temp = Tools.GetBytes((double)groundSpeed, 16, 0, GROUND_SPEED_RES, true);
            byte[] temp2 = Tools.GetBytes((double)trackAngle, 16, 0, TRACK_ANGLE_RES, false);
            // Output order: speed high, speed low, angle high, angle low.
            data = new byte[4] {temp[0], temp[1], temp2[0], temp2[1]};
        }

        /// <summary>
        /// Returns the transcoded groundSpeed
        /// </summary>
        /// <param name="groundSpeed">the groundSpeed</param>
        /// <returns></returns>
        public bool GetGroundSpeed(out double groundSpeed)
        {
            groundSpeed = 0;
            try
            {
                groundSpeed = (double)this.groundSpeed;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transcoded trackAngle
        /// </summary>
        /// <param name="trackAngle">the trackAngle</param>
        /// <returns></returns>
        public bool GetTrackAngle(out double trackAngle)
        {
            trackAngle = 0;
            try
            {
                trackAngle = (double)this.trackAngle;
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
