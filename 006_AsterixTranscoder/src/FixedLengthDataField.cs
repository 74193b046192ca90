/*
 * Base for fixed-size items: the byte constructor decodes through SetBytes and keeps the given
 * array, while the params constructor has SetObject both store the values and build the bytes.
 */
using System;

namespace AsterixTranscoder
{
    public abstract class FixedLengthDataField : DataFields
    {
        protected byte[] data;

        public abstract void SetBytes(byte[] b);

        public abstract void SetObject(params Object[] p);

        public FixedLengthDataField(params Object[] p)
        {
            SetObject(p);
        }

        public FixedLengthDataField(byte[] data)
        {
            // SetBytes runs before data is assigned, so overrides decode from the argument.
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
