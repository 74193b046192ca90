using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Speed held either as Mach or as IAS. The top bit of the first octet selects which, and the
    /// remaining 15 bits hold the value.
    /// </summary>
    public class AirSpeed : FixedLengthDataField
    {
        /// <summary>
        /// Mach per LSB, so a raw value of 500 with IM set decodes to 0.5.
        /// </summary>
        private static readonly double MACH_RES = 0.001;
        /// <summary>
        /// IAS per LSB, so a raw value of 0x4000 (16384) with IM clear decodes to about 1.0.
        /// </summary>
        private static readonly double IAS_RES = 6.1035e-05;

        protected bool? IM;
        protected double? airSpeed;

        /// <summary>
        /// Constructor Method
        /// Constructs AirSpeed object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of AirSpeed</param>
        public AirSpeed(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The AirSpeed</param>
        public AirSpeed(params Object[] b) : base(b) { }

        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            byte[] temp = new byte[1] { b[0] };
            // Mask 0x80 at resolution 1 leaves only the IM bit, giving exactly 0x80 or 0.
            if ((int)Tools.ProcessOctet(temp, 1, 0x80, false) == 0x80)
            {
                IM = true;
                // Mask 0x7F clears the IM bit from the first octet before scaling. The second
                // octet is used whole.
                airSpeed = Tools.ProcessOctet(b, MACH_RES, 0x7F, false);
            }
            else
            {
                IM = false;
                airSpeed = Tools.ProcessOctet(b, IAS_RES, 0x7F, false);
            }
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            // p[0] is unboxed as bool and p[1] as double. Other boxed types throw on unboxing.
            IM = (bool)p[0];
            airSpeed = (double)p[1];
            byte[] temp;
            if ((bool)IM)
                temp = Tools.GetBytes((double)airSpeed, 15, 0, MACH_RES, false);
            else
                temp = Tools.GetBytes((double)airSpeed, 15, 0, IAS_RES, false);
            // IM goes to bit 7 of the first octet and is ORed onto the high value octet, so the
            // scaled value must fit in 15 bits.
            byte octet = (byte)(Tools.GetBytes((bool)IM,7) | temp[0]);
            data = new byte[2] { octet, temp[1] };
        }

        /// <summary>
        /// Returns the transcoded im
        /// </summary>
        /// <param name="im">the received im</param>
        /// <returns></returns>
        public bool GetIM(out bool IM)
        {
            // Returns false when IM was never set, because casting a null bool? throws.
            IM = false;
            try
            {
                IM = (bool)this.IM;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transcoded airSpeed
        /// </summary>
        /// <param name="airspeed">the received airspeed</param>
        /// <returns></returns>
        public bool GetAirSpeed(out double airspeed)
        {
            airspeed = 0;
            try
            {
                airspeed = (double)airSpeed;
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
