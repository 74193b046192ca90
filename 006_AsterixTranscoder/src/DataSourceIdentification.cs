using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    [Serializable]
    public class DataSourceIdentification : FixedLengthDataField
    {
        protected ushort? SAC = null;
        protected ushort? SIC = null;


        /// <summary>
        /// Constructor Method
        /// Constructs DataSourceIdentification object from an octet byte array
        /// </summary>
        public DataSourceIdentification(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="o">objects to be used as the data instances</param>
        public DataSourceIdentification(params Object[] o) : base(o) { }


        /// <summary>
        /// Sets the object values from a byte array
        /// </summary>
        /// <param name="b"></param>
        public override void SetBytes(byte[] b)
        {
            // data refers to b itself, so later changes to b show up in data.
            data = b;
            // Each octet is decoded on its own at resolution 1.
            SAC = (ushort)Tools.ProcessOctet(new byte[1] { b[0] }, 1, 0, false);
            SIC = (ushort)Tools.ProcessOctet(new byte[1] { b[1] }, 1, 0, false);
        }

        /// <summary>
        /// Sets the object values from a series of parameters
        /// </summary>
        /// <param name="p"></param>
        public override void SetObject(params Object[] p)
        {
            // Both entries must be boxed ushort; a boxed int throws on unboxing.
            SAC = (ushort)p[0];
            SIC = (ushort)p[1];
            // With 8 bits only the low octet of each value is kept, so 256 encodes as 0.
            data = new byte[2] { Tools.GetBytes((ushort)SAC, 8, 0, 1)[0], Tools.GetBytes((ushort)SIC, 8, 0, 1)[0] };
        }

        /// <summary>
        /// Returns the transcoded SAC
        /// </summary>
        /// <param name="SAC">the SAC</param>
        /// <returns></returns>
        public bool GetSac(out ushort SAC)
        {
            // Returns false when SAC was never set.
            SAC = 0;
            try
            {
                SAC = (ushort)this.SAC;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the transcoded SIC
        /// </summary>
        /// <param name="SIC">the SIC</param>
        /// <returns></returns>
        public bool GetSic(out ushort SIC)
        {
            // Returns false when SIC was never set.
            SIC = 0;
            try
            {
                SIC = (ushort)this.SIC;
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
            // This item is compulsory, unlike the other fields shown.
            return true;
        }
    }
}
