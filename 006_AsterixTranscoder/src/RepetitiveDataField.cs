/*
 * Base for fields repeated rep times. The object constructor stores rep and then lets the subclass
 * encode through SetObject. The byte constructor stores rep, lets the subclass decode through
 * SetBytes, and then keeps the raw input.
 */
using System;

namespace AsterixTranscoder
{
    public abstract class RepetitiveDataField: DataFields
    {
        #region Constructors
        public RepetitiveDataField(Int32 rep, params Object[] p)
        {
            this.rep = rep;
            this.SetObject(p);
        }
        public RepetitiveDataField(Byte[] data, Int32 rep)
        {
            this.rep = rep;
            // rep is assigned first because SetBytes uses it to split the buffer; data is set
            // afterwards, so GetBytes returns the input bytes.
            this.SetBytes(data);
            this.data = data;
        }
        #endregion

        public abstract void SetBytes(Byte[] b);

        public abstract void SetObject(params Object[] p);

        public Byte[] GetBytes()
        {
            return this.data;
        }

        public Object GetObject()
        {
            return this;
        }
        protected Byte[] data;
        protected Int32 rep;
    }
}
