/*
 * Packs three floats X, Y and Z into a 12-byte array, four bytes each in that order.
 * getuavRateTurn is the public entry point, and each call builds a new array from the current
 * field values.
 */
using System;
using System.Linq;
using System.Text;

namespace AP04_Gateway
{
    [Serializable]
    class UavRateTurn
    {
        public float X;
        public float Y;
        public float Z;

        public UavRateTurn()
        {

        }

        public UavRateTurn(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        private byte[] concatenate()
        {
            byte[] _rolla = BitConverter.GetBytes(X);
            byte[] _pitcha = BitConverter.GetBytes(Y);
            byte[] _heada = BitConverter.GetBytes(Z);

            // Reversing each 4-byte group on big-endian hosts keeps the output little-endian
            // regardless of the machine.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(_rolla, 0, _rolla.Length);
                Array.Reverse(_pitcha, 0, _pitcha.Length);
                Array.Reverse(_heada, 0, _heada.Length);
            }


            // Offsets are 0 for X, 4 for Y and 8 for Z, since j continues from where the previous
            // loop stopped.
            byte[] outarray = new byte[_rolla.Length + _pitcha.Length + _heada.Length];
            int j = 0;

            for (int i = 0; i < _rolla.Length; i++)
                outarray[j++] = _rolla[i];

            for (int i = 0; i < _pitcha.Length; i++)
                outarray[j++] = _pitcha[i];

            for (int i = 0; i < _heada.Length; i++)
                outarray[j++] = _heada[i];


            return outarray;
        }

        public byte[] getuavRateTurn()
        {
            return this.concatenate();
        }
    }
}
