/*
 * Base for variable-length items: the byte constructor decodes via SetBytes and then keeps the raw
 * bytes, while the other constructor stores the caller's list and builds bytes via SetObject.
 */
using System;
using System.Collections.Generic;

namespace AsterixTranscoder
{
    public abstract class ExtendedLengthDataField : DataFields
    {
        protected byte[]                    data;
        protected List<DataFields>          secondaries;
        

        public abstract void SetBytes(byte[] b);

        public abstract void SetObject(params Object[] p);

        public ExtendedLengthDataField(List<DataFields> secondaries, params Object[] p)
        {
            // Set before SetObject, which appends extension items to this list.
            this.secondaries = secondaries; 
            SetObject(p);
        }

        public ExtendedLengthDataField(byte[] data)
        {
            SetBytes(data);
            this.data = data;
        }

        public byte[] GetBytes()
        {
            return this.data;
        }

        public Object GetObject()
        {
            return this;
        }
    }
}
