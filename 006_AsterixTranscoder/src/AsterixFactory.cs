using System;
using System.Linq;

namespace AsterixTranscoder
{
    /// <summary>
    /// Constructs an asterix messages object from an octet byte array
    /// </summary>
    public class AsterixFactory
    {
        private byte[] data;
        private AsterixMessage m;

        /// <summary>
        /// Constructor method
        /// </summary>
        public AsterixFactory()
        {
        }

        /// <summary>
        /// Constructs an asterix messages object from an octet byte array
        /// </summary>
        /// <param name="data">Byte Array that is supposed to have the format of an Asterix message</param>
        public void ProcessHeader(byte[] data)
        {
            this.data = data;
            if (this.data == null || this.data.Length < 3)
            {
                m = null;
                return;
            }
            ushort cat = Convert.ToUInt16(this.data[0]);
            Array.Reverse(this.data, 1, 2);
            ushort msgLength = BitConverter.ToUInt16(this.data, 1);
            // LEN counts the three header octets too.
            if (msgLength > this.data.Length)
            {
                m = null;
                return;
            }
            Array.Copy(this.data, 3, this.data, 0, this.data.Length - 3);
            m = null;
            switch (cat)
            {
                case 21:
                    m = new CAT21Message(this.data);
                    break;

                case 244:
                    break;
            }
        }

        /// <summary>
        /// Returns the construted Asterix messages object
        /// </summary>
        /// <returns>The asterix message object that corresponds to the builts byte array</returns>
        public AsterixMessage ReturnMessage()
        {
            return m;
        }
    }
}
