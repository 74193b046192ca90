/*
 * Holds one unsigned accuracy value. SetBytes decodes it from the given bytes with resolution 1,
 * turning a null buffer into an empty array first. SetObject takes a boxed UInt16, stores it and
 * encodes it into eight bits. The getter returns false until one of the two has run.
 */
using System;
using System.Text;

namespace AsterixTranscoder
{
    public class VelocityAccuracy : FixedLengthDataField
    {
        #region Constructors
        public VelocityAccuracy(Byte[] data)
            : base(data)
        {

        }

        public VelocityAccuracy(params Object[] b)
            : base(b)
        {
           
        }
        #endregion

        public override void SetBytes(Byte[] b)
        {
            // A null buffer is replaced with an empty array before decoding.
            this.velocityAccuracy = (UInt16)Tools.ProcessOctet(b ?? new Byte[0], 1, 0, false);
        }

        public override void SetObject(params Object[] p)
        {
            // p[0] must be a boxed UInt16; an Int32 literal throws InvalidCastException.
            this.velocityAccuracy = (UInt16)p[0];
            this.data = Tools.GetBytes((UInt16)this.velocityAccuracy, 8, 0, 1);
        }

        public Boolean GetVelocityAccuracy(out UInt16 velocityAccuracy)
        {
            velocityAccuracy = 0;
            try
            {
                velocityAccuracy = (UInt16)this.velocityAccuracy;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #region Static methods
        public static Boolean IsCompulsory()
        {
            return false;
        }
        #endregion
        /// <summary>
        /// Null until SetBytes or SetObject assigns it, which makes the getter return false.
        /// </summary>
        protected Nullable<UInt16> velocityAccuracy;
    }
}
