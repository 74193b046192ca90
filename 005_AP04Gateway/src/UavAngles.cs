/*
 * Packs a roll, pitch and yaw triple into a 12-byte array, laid out as the four bytes of Roll,
 * then Pitch, then Yaw. getuavAngles is the public entry point, and each call builds a new array
 * from the current field values.
 */
using System;
using System.Linq;
using System.Text;

namespace AP04_Gateway
{
    [Serializable]
    class UavAngles
    {
        public float Roll;
        public float Pitch;
        public float Yaw;

        public UavAngles()
        {

        }

        public UavAngles(float Roll, float Pitch, float Yaw)
        {
            this.Roll = Roll;
            this.Pitch = Pitch;
            this.Yaw = Yaw;           
        }

        private byte[] concatenate()
        {      
            byte[] _rolla = BitConverter.GetBytes(Roll);
            byte[] _pitcha = BitConverter.GetBytes(Pitch);
            byte[] _heada = BitConverter.GetBytes(Yaw);

            // BitConverter follows the host's byte order, so on big-endian hosts each float is
            // reversed; the output is then little-endian on every host.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(_rolla);
                Array.Reverse(_pitcha);
                Array.Reverse(_heada);
            }


            // Each float takes 4 bytes, so the array is 12 bytes long, and j advances through it
            // without gaps.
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

        public byte[] getuavAngles()
        {
            return this.concatenate();
        }

    }
}
