/*
 * Holds three acceleration components and packs them into 12 bytes: X, then Y, then Z, four bytes
 * each.
 */
using System;
using System.Linq;
using System.Text;

namespace AP04_Gateway
{
    [Serializable]
    class UavAcceleration
    {
        public float X;
        public float Y;
        public float Z;

        public UavAcceleration() { }

        public UavAcceleration(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }
        private byte[] concatenate()
        {
            byte[] x = BitConverter.GetBytes(X);
            byte[] y = BitConverter.GetBytes(Y);
            byte[] z = BitConverter.GetBytes(Z);

            // Reversing each value's bytes on a big-endian host makes the output little-endian on
            // every machine, so the wire layout does not depend on the host.
            if (!BitConverter.IsLittleEndian) // big-endian machine (MAC/MOTOROLA)
            {
                Array.Reverse(x, 0, x.Length);
                Array.Reverse(y, 0, y.Length);
                Array.Reverse(z, 0, z.Length);
            }

            // 4 + 4 + 4 = 12 bytes; k then walks through them in order.
            byte[] newarr = new byte[x.Length + y.Length + z.Length];

            int k = 0;

            for (int i = 0; i < x.Length; i++)
                newarr[k++] = x[i];
            for (int i = 0; i < y.Length; i++)
                newarr[k++] = y[i];
            for (int i = 0; i < z.Length; i++)
                newarr[k++] = z[i];

            return newarr;
        }
        public byte[] getuavAcceleration()
        {
            return concatenate();
        }
    }
}
