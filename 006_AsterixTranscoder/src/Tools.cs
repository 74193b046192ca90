/*
 * Converts between big-endian octet fields and scaled numbers for the data item classes.
 * ProcessOctet decodes: it masks the first octet, reads the bytes as an unsigned big-endian
 * integer, multiplies by the resolution and can subtract the two's-complement range. The public
 * GetBytes overloads encode the other way: they divide by the resolution, floor to an int and pass
 * it to the private GetBytes. That method trims the int's big-endian bytes to the field width and
 * can shift them left by a bit offset. GetBytes(bool, pos) yields one flag bit for callers to OR
 * into an octet.
 */
using System;
using System.Linq;
using System.Text;

namespace AsterixTranscoder
{
    /// <summary>
    /// This is a list of the most used methods to encode/decode data from this version of ASTERIX
    /// </summary>
    public abstract class Tools
    {
        /// <summary>
        /// Processes an octet containing an FRN and returns the time in double
        /// precision floating point format in seconds.
        /// </summary>
        /// <param name="octet">The octets to process</param>
        /// <param name="resolution">The resolution</param>
        /// <param name="m">The mask</param>
        /// <param name="isTwosComplement">If you want negative values</param>
        /// <returns>The number in its normal value</returns>
        public static double ProcessOctet(byte[] octet, double resolution, int m, Boolean isTwosComplement)
        {
            byte[] tmpOctet = new byte[octet.Length];
            double result = 0;

            // The mask applies only to the first octet; later octets are copied as they are. When
            // m is 0 the input array itself is read, not a copy.
            if (m != 0)
            {
                tmpOctet[0] = (byte)(octet[0] & BitConverter.GetBytes(m)[0]);
                Array.Copy(octet, 1, tmpOctet, 1, octet.Length - 1);
            }
            else
                tmpOctet = octet;

            byte octetMask = (byte)0x80;
            // Walks from the last (least significant) byte to the first, adding each set bit
            // weighted by its byte position; e.g. {0x01, 0x02} gives 256 + 2 = 258.
            for (short j = (short)(tmpOctet.Length - 1); j >= 0; j--)
            {
                for (short i = 0; i < 8; i++)
                {
                    if ((tmpOctet[j] & octetMask) == octetMask)
                        result += Math.Pow(2, 8 * (tmpOctet.Length - 1 - j)) * octetMask;
                    // After the eighth bit the division gives 0.5, which casts to 0; the mask is
                    // reset below for the next byte.
                    octetMask = (byte)(0x80 / Math.Pow(2, i + 1));
                }
                octetMask = (byte)0x80;
            }

            result *= resolution;

            if(isTwosComplement)
            {
                // The sign is the highest bit of the mask (of the whole first octet when m is 0).
                int signBit = 0x80;
                while (m != 0 && (m & signBit) == 0)
                    signBit >>= 1;
                // Example: {0xFF} with m 0 and resolution 1 decodes to 255, and with the sign bit
                // set gives 255 - 256 = -1; with m 0xFE it gives 254 - 256 = -2.
                if ((octet[0] & signBit) == signBit)
                    result -= 2 * signBit * Math.Pow(2, 8 * (octet.Length - 1)) * resolution;
            }

            return result;
        }

        /// <summary>
        /// pos 7 gives 0x80 and pos 0 gives 0x01; false gives 0 at any pos.
        /// </summary>
        public static byte GetBytes(Boolean b, int pos)
        {
            if(b)
                return (byte)(Math.Pow(2,pos));
            else
                return (byte)0;
        }
        
        /// <summary>
        /// Keeps the last n bytes, which after the big-endian reversal are the least significant
        /// ones.
        /// </summary>
        private static byte[] SelectBytes(byte[] b, int n)
        {
            byte[] tmp = new byte[n];
            for (int i = 0; i < n; i++)
                tmp[i] = b[b.Length - n + i];
            return tmp;
        }
    

        public static byte[] GetBytes(short data, int nBits, int offset, double resolution, bool isTwosComplement)
        {
            int tmp = (int)(Math.Floor(data / resolution));
            return GetBytes(tmp, nBits, offset, isTwosComplement);
        }

        public static byte[] GetBytes(int data, int nBits, int offset, double resolution, bool isTwosComplement)
        {
            int tmp = (int)(Math.Floor(data / resolution));
            return GetBytes(tmp, nBits, offset, isTwosComplement);
        }

        /// <summary>
        /// Floor rounds toward negative infinity, so 1000 / 6.25 encodes as 160 but -1 / 6.25 =
        /// -0.16 encodes as -1.
        /// </summary>
        public static byte[] GetBytes(double data, int nBits, int offset, double resolution, bool isTwosComplement)
        {
            int tmp = (int)(Math.Floor(data / resolution));
            return GetBytes(tmp, nBits, offset, isTwosComplement);
        }

        public static byte[] GetBytes(ushort data, int nBits, int offset, double resolution)
        {
            int tmp = (int)(Math.Floor(data / resolution));
            return GetBytes(tmp, nBits, offset, false);
        }

        public static byte[] GetBytes(uint data, int nBits, int offset, double resolution)
        {
            int tmp = (int)(Math.Floor(data / resolution));
            return GetBytes(tmp, nBits, offset, false);
        }

        private static byte[] GetBytes(int data, int nBits, int offset, Boolean isTwosComplement)
        {
            // The reversal puts the int's most significant byte at index 0, so the field's bytes
            // end up at the end of the array.
            byte[] tmp = BitConverter.GetBytes(data);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(tmp);

            int size;
            // The byte count rounds bits up: 7 bits gives 1, 15 gives 2, 24 gives 3.
            if (nBits % 8 == 0)
                size = (int)(Math.Floor((double)nBits / 8));
            else
                size = (int)(Math.Floor((double)nBits / 8)) + 1;

            if (isTwosComplement)
            {
                // For a negative value the int's bytes already hold its two's complement; when
                // nBits is a multiple of 8 the OR adds 0, so the trimmed low bytes keep the sign
                // as they are.
                if ((tmp[0] & 0x80) == 0x80)
                {
                    nBits %= 8;
                    tmp[size] = (byte)(tmp[size] | nBits);
                }
            }

            // Shifts the whole int left by offset bits, last byte first, carrying overflow into
            // the byte before it; one extra byte is returned to hold it. Example: TI 2 with offset
            // 6 gives 128, returned as {0x00, 0x80}, and callers take index 1.
            if (offset != 0)
            {
                int prev = 0;
                for (int i = tmp.Length - 1; i >= 0; i--)
                {
                    int tmp2 = (int)((tmp[i] - prev) * Math.Pow(2, offset)) + prev;
                    tmp[i] = (byte)(tmp2 % 256);
                    if (tmp2 > 255)
                    {
                        tmp[i - 1] += (byte)(Math.Floor((double)tmp2 / 256));
                        prev = tmp[i - 1];
                    }
                    else
                        prev = 0;
                }
                return SelectBytes(tmp, size + 1);
            }
            else
                return SelectBytes(tmp, size);
        }
    }
}
