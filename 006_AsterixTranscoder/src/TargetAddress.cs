using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// Three-octet unsigned address read at resolution 1.
    /// </summary>
    public class TargetAddress : FixedLengthDataField
    {
        protected uint? targetAddress = null;

        /// <summary>
        /// Constructor Method
        /// Constructs TargetAddress object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of TargetAddress</param>
        public TargetAddress(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="b">The TargetAddress</param>
        public TargetAddress(params Object[] b) : base(b) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // The whole array is read as one big-endian unsigned number, so its length decides how
            // many octets form the address.
            targetAddress = (uint)Tools.ProcessOctet(b, 1, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed uint; a boxed int throws on unboxing.
            targetAddress = (uint)p[0];
            // 24 bits keep the low three octets, so 0x123456 encodes as {0x12, 0x34, 0x56} and any
            // top octet is dropped.
            data = Tools.GetBytes((uint)targetAddress, (int)24, 0, (double)1);
        }

        /// <summary>
        /// Returns the transcoded targetAddress
        /// </summary>
        /// <param name="targetAddress">the targetAddress</param>
        /// <returns></returns>
        public bool GetTargetAddress(out uint targetAddress)
        {
            targetAddress = 0;
            try
            {
                // Returns false when no address has been set.
                targetAddress = (uint)this.targetAddress;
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
            return true;
        }

    }
}
