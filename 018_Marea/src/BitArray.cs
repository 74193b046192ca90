using System;
using System.Collections;

namespace Marea
{
	[Serializable]
	public class BitArray : ICloneable
	{
	    /// <summary>
        /// The internal array of bytes
        /// </summary>
        protected byte[] data;

        /// <summary>
        /// The length of the array
        /// </summary>
        public int Count;

        /// <summary>
        /// An empty array, and the bytes behind it, for XmlSerializationCoder.
        /// </summary>
        public BitArray() : this(0) { }

        public byte[] Bytes
        {
            get { return data; }
            set { data = value; }
        }

		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n"></param>
        public BitArray(int n)
        {
            Count = n;

            // Rounds the size up to whole bytes. For example, 10 bits gives 1 + 1 = 2 bytes and 16
            // bits gives exactly 2.
            int r = (int) (n / 8) + (n % 8 == 0 ? 0 : 1);

            data = new byte[r];
        }
		
		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        public BitArray(int n, bool v)
            :this(n)
        {
            for (int i = 0; i < data.Length; i++)
            {
                // Filling whole bytes also sets the padding bits past Count in the last byte.
                if (v)
                    data[i] = 0xFF;
                else
                    data[i] = 0x00;
            }
        }
 
        /// <summary>
        /// Length property getter/setter
        /// </summary>
        public int Length
        {
            get { return this.Count; }

            set
            {
                // Locks on the old array, and that array is then replaced, so the next caller
                // locks a different object.
                lock (this.data)
                {
                    // Nao aceita valores negativos
                    if (value < 0)
                        throw new ArgumentOutOfRangeException();
 
                    // Calcular tamanho do novo array
                    int r = (int)(value / 8) + (value % 8 == 0 ? 0 : 1);

                    // Criar novo array
                    byte[] tmp = new byte[r];

                    // Transferir dados 
                    for (int i = Math.Min(data.Length, tmp.Length) - 1; i >= 0; i--)
                    {
                        tmp[i] = data[i];
                    }

                    if (value > this.Count && this.Count % 8 != 0)
                        tmp[this.Count / 8] &= (byte)((1 << (this.Count % 8)) - 1);

                    // Actualizar o array
                    this.data = tmp;

                    this.Count = value;
                }
            }
        }
 
        /// <summary>
        /// Get/Set bit
        /// </summary>
        public bool this[int n]
        {
            get { return Get(n); }

            set { Set(n, value); }
        }
 
        /// <summary>
        /// Get
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public bool Get(int n)
        {
            // Only the upper bound is checked; a negative n fails when the array is indexed.
            if (n >= this.Count)
                throw new IndexOutOfRangeException();

            // Bit n is stored in byte n/8 at position n%8, counting from the low bit. For example,
            // bit 10 is byte 1, bit 2.
            int ax = n / 8;

            int px = n % 8;

            byte cByte = data[ax];

            byte mask = 0x01;

            cByte >>= px;

            cByte &= mask;

            return cByte == 0x01;
        }

        /// <summary>
        /// Get byte
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public byte GetByte(int n)
        {
            // The check compares a byte index with the bit count, so a byte index is accepted as
            // long as it is below the number of bits.
            if (n >= this.Length)
                throw new IndexOutOfRangeException();

            return data[n];	
        }
 
        /// <summary>
        /// Set
        /// </summary>
        /// <param name="n"></param>
        /// <param name="v"></param>
        public void Set(int n, bool v)
        {
            if (n >= this.Count)
                throw new IndexOutOfRangeException();

            int ax = n / 8;

            int px = n % 8;

            byte cByte = data[ax];

            byte mask = 0x01;

            mask <<= px;

            if (v)
            {
                cByte |= mask;
            }
            else
            {
                // Inverting the mask clears only the target bit. For example, mask 0x04 becomes
                // 0xFB.
                mask = (byte)~mask;

                cByte &= mask;
            }

            data[ax] = cByte;
        }

        public void SetByte(int n, byte v)
        {
            if (n >= this.Length)
                throw new IndexOutOfRangeException();

            data[n] = v;	
        }

        /// <summary>
        /// SetAll
        /// </summary>
        /// <param name="value"></param>
        public void SetAll(bool value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (value)
                    data[i] = 0xFF;
                else
                    data[i] = 0x00;
            }
        }
 
        /// <summary>
        /// Clone interface implementation
        /// </summary>
        /// <returns>Object</returns>
        public object Clone ()
		{
			// Locks on the array's SyncRoot, which is not the object the Length setter locks on.
			lock(data.SyncRoot)
			{
				// Create a new instance of the object
		        BitArray ba = new BitArray(Count);
				
		        // Clone the data
		        ba.data = (byte[]) data.Clone();
				
		        return ba;
			}
		}
	}
}
