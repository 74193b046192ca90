/*
 * Base for messages that are either decoded from a byte buffer or built from a category number.
 * The byte constructor reads the leading field-specification octets into a list of present-item
 * indices and shifts the remaining bytes to the front. Subclasses decode items in ProcessBytes,
 * map indices in FspecMapping, check required items in CheckCompulsoryFields and drop consumed
 * bytes with RemoveFromData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AsterixTranscoder
{
    public abstract class AsterixMessage
    {
        #region Constructors
        public AsterixMessage(Byte[] data)
        {
            this.data = data;
            this.fspec = this.ReadFSPEC();
        }
        public AsterixMessage(Int32 cat)
        {
            this.cat = cat;
        }
        #endregion
        #region Abstract methods
        protected abstract void ProcessBytes();

        protected abstract void FspecMapping();

        protected abstract Boolean CheckCompulsoryFields();
        #endregion

        /// <summary>
        /// Each octet carries seven presence bits (masks 0x80 down to 0x02), numbered i*7+j, and
        /// its 0x01 bit says another octet follows. For example, bit 0x40 of the second octet gives
        /// index 8. Only indices below 26 are kept.
        /// </summary>
        private UInt16[] ReadFSPEC()
        {
            Int32 i = 0;
            List<UInt16> l = new List<UInt16>();
            Byte b1 = 0x80;
            Boolean end = false;
            while (!end)
            {
                for (int j = 0; j < 8; j++)
                {
                    if ((this.data[i] & b1) == b1 && j != 7 && (i) * 7 + j < 26)
                        l.Add((UInt16)((i) * 7 + j));
                    else if (j == 7 && (this.data[i] & b1) != b1)
                    {
                        end = true;
                    }
                    // The next mask is 128 / 2^(j+1), so j=0 gives 64 and j=6 gives 1, the
                    // extension bit.
                    b1 = (Byte)(128 / (Int32)Math.Pow(2, j + 1));
                }
                i++;
                b1 = 0x80;
            }
            // Moves everything after the i specification octets to index 0; the array keeps its
            // length.
            Array.Copy(this.data, i, this.data, 0, this.data.Length - i);
            return l.ToArray();
        }

        /// <summary>
        /// Builds a new array without the first nBytes; a count above the length makes RemoveRange
        /// throw.
        /// </summary>
        protected void RemoveFromData(Int32 nBytes)
        {
            List<Byte> l = new List<byte>(this.data);
            l.RemoveRange(0, nBytes);
            this.data = l.ToArray();
        }

        protected Int32 cat;
        protected Byte bCat;

        protected Int16 length;
        protected Byte[] bLength;
        protected DataFields[] dataFields;
        
        protected UInt16[] fspec;
        protected Byte[] data;
    }
}
