/*
 * Defines the headers placed in front of serial data, plus a holder for data that is waiting for
 * an acknowledgement. SerialHeader packs a magic byte, a 16-bit length and a 32-bit CRC, in host
 * byte order, into 7 bytes. SafeSerialHeader adds a sequence byte, making an 8-byte header.
 * Populate reads a header back and expects offset to point just past the magic byte.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;

namespace Marea
{
    public class SerialHeader
    {
        /// <summary>
        /// Base, Generic header
        /// </summary>
        /// <seealso cref="SafeSerialHeader"/>
        public byte magic;
        public UInt16 length;
        public UInt32 CRC;
        public UInt16 size;

        public SerialHeader()
        {
                magic = 0xab;
                length = 0;
                CRC = 0;
                // The 7 bytes are 1 magic, 2 length and 4 CRC.
                size = 7;
        }

        public virtual byte[] GetBytes()
        {
            byte[] dest = new byte[size];
            dest[0] = magic;
            BitConverter.GetBytes(length).CopyTo(dest, 1);
            BitConverter.GetBytes(CRC).CopyTo(dest, 3);
            return dest;
        }
        /// <summary>
        /// offset is the position of the length field, one byte after the magic. A length above
        /// 65535 minus size (65528 for the 7-byte header) returns false before the CRC is read. On
        /// success, the four CRC bytes in the caller's buffer are overwritten with zero.
        /// </summary>
        public virtual bool Populate(byte[] buffer, int offset)
        {
            length = BitConverter.ToUInt16(buffer, offset);
            if (length > (UInt16.MaxValue - this.size)) return false;
            CRC = BitConverter.ToUInt32(buffer, 2 + offset);

            //Clean
            buffer[2 + offset] = 0;
            buffer[3 + offset] = 0;
            buffer[4 + offset] = 0;
            buffer[5 + offset] = 0;
            return true;
        }
    }

    public class SafeSerialHeader : SerialHeader
    {
        /// <summary>
        /// Safe version of serial data, including sequence and ACK tag
        /// </summary>
        /// <seealso cref="SerialHeader"/>
        public static UInt16 Size = 8;

        public byte sequence;

        public SafeSerialHeader()
        {
            magic = 0x12;
            length = 0;
            CRC = 0;
            size = Size;
        }

        public override byte[]  GetBytes()
        {
            byte[] dest = new byte[size];
            base.GetBytes().CopyTo(dest, 0);
            dest[size-1] = sequence;
            return dest;
        }

        public override bool Populate(byte[] buffer, int offset)
        {
             bool ret = base.Populate(buffer, offset);
             // size-2 is 6, which counted from offset (one past the magic) is header byte 7, where
             // GetBytes put the sequence. It is read even when the base length check fails.
             sequence = buffer[size-2+offset];
             return ret;
        }
    }

    public class SafeData
    {
        /// <summary>
        /// Keeps information of safe data
        /// </summary>
        public byte[] data;
        public UInt32 delay;
        public UInt32 count;
        public SafeData(byte[] data)
        {
            this.data = data;
            this.delay = 2000;//How many ms we wait for the ack
            this.count = this.delay;
        }
    }
}
