using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Two-octet unsigned speed at resolution 1.
    /// </summary>
    public class TrueAirspeed : FixedLengthDataField
    {
        protected int? trueAirSpeed;

        /// <summary>
        /// Constructor Method
        /// Constructs TrueAirspeed object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of TrueAirspeed</param>
        public TrueAirspeed(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The TrueAirspeed</param>
        public TrueAirspeed(params Object[] b) : base(b) { }



        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b">Byte Array that is supposed to have the format of TrueAirspeed</param>
        public override void SetBytes(byte[] b)
        {
            // Read as one unsigned number; with two octets the range is 0–65535.
            trueAirSpeed = (ushort)Tools.ProcessOctet(b, 1, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p">Series of parameters that correspond to the DataItem</param>
        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed int.
            trueAirSpeed = (int)p[0];
            // Cast to ushort before packing, so values outside 0–65535 wrap; 65536 encodes as 0.
            data = Tools.GetBytes((ushort)trueAirSpeed, 16, 0, 1);
        }

        /// <summary>
        /// Returns the transcoded trueAirSpeed
        /// </summary>
        /// <param name="trueAirSpeed">the received trueAirSpeed</param>
        /// <returns>If the transcoding was a success or not</returns>
        public bool GetTrueAirSpeed(out UInt16 trueAirSpeed)
        {
            trueAirSpeed = 0;
            try
            {
                // Returns false when no speed has been set.
                trueAirSpeed = (ushort)this.trueAirSpeed;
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
