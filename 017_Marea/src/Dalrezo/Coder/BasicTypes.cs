/*
 * Encodes primitive values into byte arrays, and decodes them, at offsets the caller gives,
 * putting the least significant byte first. The fixed-size types are short, ushort, int, uint,
 * long, bool and DateTime. Their methods write a set number of bytes and return nothing, so the
 * caller must advance the offset itself by 2, 4, 8 or 1. Strings, floats and doubles vary in
 * length: each is a 4-byte length prefix followed by UTF-8 text, and floats and doubles are
 * written as invariant-culture text. The string, float and double methods report how many bytes
 * they used. No writer checks for room in the buffer, and the readers reject a bad string length
 * or boolean byte with FormatException.
 */
namespace Dalrezo.Coder
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using log4net;

    public static class BasicTypes
    {
        private static readonly ILog log = LogManager.GetLogger("Dalrezo.Coder.BasicTypes");
        #region Strings

        /// <summary>
        /// Writes a C# String into a byte array
        /// </summary>
        public static int FromString(string theString, byte[] buffer, int offset)
        {
            // String
            byte[] stringBytes = Encoding.UTF8.GetBytes(theString);
            // The length prefix counts UTF-8 bytes, not characters, so "é" gets a prefix of 2; the
            // reader relies on this to know how many bytes to take.
            FromInt(stringBytes.Length, buffer, offset);
            int writedSofar = 4;

            Array.Copy(stringBytes, 0, buffer, offset + writedSofar, stringBytes.Length);
            writedSofar += stringBytes.Length;
            // Returns the bytes written from offset: "abc" gives 4 + 3 = 7, which the caller adds
            // to offset before the next write.
            return writedSofar;
        }

        /// <summary>
        /// Reads a C# String from a byte array
        /// </summary>
        public static int ToString(byte[] buffer, int offset, out string theString)
        {
            // String
            int lenght = ToInt(buffer, offset);
            // A negative length, or one that runs past the end of the buffer, is rejected with
            // FormatException instead of reading outside the array. A zero length is allowed and
            // yields an empty string.
            if (lenght < 0 || lenght > buffer.Length - offset - 4)
            {
                throw new FormatException("Message corrupted!!");
            }

            byte[] stringBytes = new byte[lenght];
            int readedSofar = offset + 4;
            Array.Copy(buffer, readedSofar, stringBytes, 0, lenght);
            theString = new string(Encoding.UTF8.GetChars(stringBytes));
            // As in FromString, the result is a count relative to offset (4 + length), not an
            // absolute position.
            return readedSofar + lenght - offset;
        }
        #endregion

        #region Ints

        /// <summary>
        /// Convert from an int to a byte array
        /// </summary>
        public static void FromInt(int theInt, byte[] buffer, int offset)
        {
            // -1 writes FF FF FF FF, and 258 writes 02 01 00 00.
            buffer[offset] = (byte)theInt;
            buffer[offset + 1] = (byte)(theInt >> 8);
            buffer[offset + 2] = (byte)(theInt >> 16);
            buffer[offset + 3] = (byte)(theInt >> 24);
        }

        /// <summary>
        /// Rebuilds the four bytes written by FromInt; the top byte, shifted by 24, carries the
        /// sign bit, so negative values come back intact.
        /// </summary>
        public static int ToInt(byte[] buffer, int offset)
        {
            // ints are 32 bits
            return ((buffer[offset] & 0x000000FF) |
                    ((buffer[offset + 1] << 8) & 0x0000FF00) |
                    ((buffer[offset + 2] << 16) & 0x00FF0000) |
                    ((buffer[offset + 3] << 24)));
        }

        #endregion

        #region Shorts

        public static void FromShort(short theShort, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)theShort;
            buffer[offset + 1] = (byte)(theShort >> 8);
        }

        /// <summary>
        /// The cast to short restores the sign: bytes FF FF give 0xFFFF, which becomes -1.
        /// </summary>
        public static short ToShort(byte[] buffer, int offset)
        {
            // shorts are 16 bits
            return (short)((buffer[offset] & 0x000000FF) |
                    ((buffer[offset + 1] << 8) & 0x0000FF00));
        }

        #endregion

        #region Floats

        public static int FromFloat(float theFloat, byte[] buffer, int offset)
        {
            // The value is stored as text rather than raw bits, so its size varies: 1.5f becomes
            // "1.5" and takes 4 + 3 = 7 bytes.
            int readed = BasicTypes.FromString(theFloat.ToString(CultureInfo.InvariantCulture), buffer, offset);
            return readed;
        }

        public static float ToFloat(byte[] buffer, int offset, out int Readed)
        {
            // Unlike FromFloat, which returns a count, this sets Readed to offset plus the bytes
            // consumed, an absolute position ready for the next read.
            Readed = offset;
            string data;
            Readed += BasicTypes.ToString(buffer, offset, out data);
            // The text is parsed as a double and then narrowed to float; text that does not parse
            // makes double.Parse throw FormatException.
            float result = (float)double.Parse(data, CultureInfo.InvariantCulture);
            return result;
        }
        #endregion

        #region Doubles

        public static int FromDouble(double theDouble, byte[] buffer, int offset)
        {
            int readed = BasicTypes.FromString(theDouble.ToString(CultureInfo.InvariantCulture), buffer, offset);
            return readed;
        }

        public static double ToDouble(byte[] buffer, int offset, out int Readed)
        {
            // As in ToFloat, Readed becomes the absolute position just after the value.
            Readed = offset;
            string data;
            Readed += BasicTypes.ToString(buffer, offset, out data);
            double result = double.Parse(data, CultureInfo.InvariantCulture);
            return result;
        }
        #endregion

        #region UShorts

        public static void FromUShort(ushort theUShort, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)theUShort;
            buffer[offset + 1] = (byte)(theUShort >> 8);
        }

        #endregion

        #region DateTime

        public static void FromDateTime(DateTime theDateTime, byte[] buffer, int offset)
        {
            // Only Ticks are stored, so the DateTime's Kind is lost; ToDateTime gives back a value
            // of Unspecified kind.
            FromLong(theDateTime.Ticks, buffer, offset);
        }

        public static DateTime ToDateTime(byte[] buffer, int offset)
        {
            return new DateTime(ToLong(buffer, offset));
        }

        #endregion

        #region UShorts

        /// <summary>
        /// Same byte layout as FromUShort; with no sign, bytes FF FF read back as 65535.
        /// </summary>
        public static ushort ToUShort(byte[] buffer, int offset)
        {
            // ushorts are 16 bits
            return (ushort)((buffer[offset] & 0x000000FF) |
                    ((buffer[offset + 1] << 8) & 0x0000FF00));
        }

        #endregion

        #region UInts

        public static void FromUInt(uint theUInt, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)theUInt;
            buffer[offset + 1] = (byte)(theUInt >> 8);
            buffer[offset + 2] = (byte)(theUInt >> 16);
            buffer[offset + 3] = (byte)(theUInt >> 24);
        }

        public static uint ToUInt(byte[] buffer, int offset)
        {
            // ints are 32 bits
            return (uint)((buffer[offset] & 0x000000FF) |
                    ((buffer[offset + 1] << 8) & 0x0000FF00) |
                    ((buffer[offset + 2] << 16) & 0x00FF0000) |
                    ((buffer[offset + 3] << 24)));
        }
        #endregion

        #region Longs

        public static void FromLong(long theLong, byte[] buffer, int offset)
        {
            buffer[0 + offset] = (byte)theLong;
            buffer[1 + offset] = (byte)(theLong >> 8);
            buffer[2 + offset] = (byte)(theLong >> 16);
            buffer[3 + offset] = (byte)(theLong >> 24);
            buffer[4 + offset] = (byte)(theLong >> 32);
            buffer[5 + offset] = (byte)(theLong >> 40);
            buffer[6 + offset] = (byte)(theLong >> 48);
            buffer[7 + offset] = (byte)(theLong >> 56);
        }

        public static long ToLong(byte[] buffer, int offset)
        {
            // longs are 64 bits
            long theLong = 0;
            // Walks from the last byte to the first, shifting the total left 8 bits before adding
            // each byte, so the byte at offset ends up lowest: bytes 01 02 followed by six zeros
            // give 0x0201 = 513.
            for (int i = 7 + offset; i > -1 + offset; i--)
            {
                theLong <<= 8;
                theLong += buffer[i];
            }

            return theLong;
        }
        #endregion

        #region Booleans

        public static void FromBoolean(bool theBool, byte[] buffer, int offset)
        {
            if (theBool == true)
            {
                buffer[offset] = 1;
            }
            else
            {
                buffer[offset] = 0;
            }
        }

        public static bool ToBoolean(byte[] buffer, int offset)
        {
            byte byteValue = buffer[offset];
            // Only 0 and 1 are valid; any other byte, such as 2, is treated as corruption rather
            // than read as true.
            if (byteValue == 1)
            {
                return true;
            }
            else if (byteValue == 0)
            {
                return false;
            }
            else
            {
                throw new FormatException("Message corrupted!!");
            }
        }
        #endregion
    }
}
