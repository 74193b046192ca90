/*
 * Builds and frames packets for a serial link protocol. On receipt, CreatePacket picks the packet
 * class from the family in the first byte, and SetPacketType then sets its subtype from the second
 * byte, so the two are called in that order on the same buffer. On sending, GetBytes lays out the
 * family, type and payload and appends a CRC in little-endian order. It then wraps the result in a
 * 0x10 start byte, doubles every 0x10 inside, and adds a 0x10 0x03 trailer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Marea.Proprietary.AP04GCS02
{
    class RawData
    {
        public static Packet CreatePacket(byte[] buffer)
        {
            // Enum.ToObject accepts any byte, so a family value with no matching case falls to
            // default and returns null instead of throwing.
            switch ((PacketFamily)Enum.ToObject(typeof(PacketFamily), buffer[0]))
            {
                case PacketFamily.LowLevelTMTC:
                    return new LowLevelTMCTC();
                case PacketFamily.ServoControl:
                    return new ServoControl();
                case PacketFamily.HighLevelTMTC:
                    return new HighLevelTMTC();
                case PacketFamily.Guidance:
                    return new Guidance();
                case PacketFamily.Payload:
                    return new Payload();
                case PacketFamily.GCS:
                    return new GCS();
                case PacketFamily.MareaMessage:
                    return new MareaMessage();
                default:
                    return null;
            }

        }

        /// <summary>
        /// Returns the same packet with its type set, or null when the second byte is not a defined
        /// member of that family's subtype enum. A packet of any other class, or a null packet,
        /// matches no branch and throws ArgumentException.
        /// </summary>
        public static Packet SetPacketType(Packet packet, byte[] buffer)
        {
            if (packet is LowLevelTMCTC)
            {
                if (Enum.IsDefined(typeof(LowLevelTMCTCPacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(LowLevelTMCTCPacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is ServoControl)
            {
                if (Enum.IsDefined(typeof(ServoControlPacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(ServoControlPacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is HighLevelTMTC)
            {
                if (Enum.IsDefined(typeof(HighLevelTMTCPacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(HighLevelTMTCPacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is Guidance)
            {
                if (Enum.IsDefined(typeof(GuidancePacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(GuidancePacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is Payload)
            {
                if (Enum.IsDefined(typeof(PayloadPacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(PayloadPacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is GCS)
            {
                if (Enum.IsDefined(typeof(GCSPacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(GCSPacket), buffer[1]));
                    return packet;
                }
            }
            else if (packet is MareaMessage)
            {
                if (Enum.IsDefined(typeof(MareaMessagePacket), buffer[1]))
                {
                    packet.SetType(Enum.ToObject(typeof(MareaMessagePacket), buffer[1]));
                    return packet;
                }
            }
            else throw new ArgumentException("Unkown packet type class");
            return null;
        }

        public static byte[] GetBytes(Packet p)
        {
            List<byte> bytes = new List<byte>();
            // MareaMessage is tested first. A class that matches no branch yields null, and
            // nothing is framed.
            if (p is MareaMessage)
            {
                bytes.Add((byte)PacketFamily.MareaMessage);
                bytes.Add((byte)((MareaMessage)p).type);
            }
            else if (p is LowLevelTMCTC)
            {
                bytes.Add((byte)PacketFamily.LowLevelTMTC);
                bytes.Add((byte)((LowLevelTMCTC)p).type);
            }
            else if (p is ServoControl)
            {
                bytes.Add((byte)PacketFamily.ServoControl);
                bytes.Add((byte)((ServoControl)p).type);
            }
            else if (p is Guidance)
            {
                bytes.Add((byte)PacketFamily.Guidance);
                bytes.Add((byte)((Guidance)p).type);
            }
            else if (p is HighLevelTMTC)
            {
                // The ground's servo commands to the CPU (CONTROL) travel in this family too.
                bytes.Add((byte)PacketFamily.HighLevelTMTC);
                bytes.Add((byte)((HighLevelTMTC)p).type);
            }
            else if (p is Payload)
            {
                bytes.Add((byte)PacketFamily.Payload);
                bytes.Add((byte)((Payload)p).type);
            }
            else if (p is GCS)
            {
                bytes.Add((byte)PacketFamily.GCS);
                bytes.Add((byte)((GCS)p).type);
            }
            else return null;

            bytes.AddRange(p.data);

            // The CRC covers only the family, type and payload bytes, before any start byte,
            // escaping or trailer is added.
            uint CRC = SerialCRC.Calculate(bytes.ToArray(), (uint)bytes.Count);
            byte[] CRCBytes = BitConverter.GetBytes(CRC);
            // BitConverter follows host byte order, so on big-endian hosts the four bytes are
            // fully reversed to keep the least significant CRC byte first.
            if (!BitConverter.IsLittleEndian)
            {
                byte b0, b1;
                //swap 1st-->4th
                b0 = CRCBytes[3];
                b1 = CRCBytes[2];
                CRCBytes[3] = CRCBytes[0];
                CRCBytes[2] = CRCBytes[1];
                CRCBytes[1] = b1;
                CRCBytes[0] = b0;
            }

            bytes.AddRange(CRCBytes);

            //Insert header bytes before
            bytes.Insert(0, 0x10);

            // Scanning from the end down to index 1 doubles every 0x10 in the body and CRC while
            // leaving the start byte at index 0 single. Going backwards means inserted bytes are
            // never revisited. For example, the body 05 10 07 becomes 10 05 10 10 07.
            for (int i = bytes.Count - 1; i > 0; i--)
            {
                if (bytes[i] == 0x10)
                {
                    bytes.Insert(i, 0x10);
                }
            }
            // The trailer is appended after escaping, so its 0x10 stays single ahead of 0x03 and
            // ends the frame.
            bytes.AddRange(new byte[] { 0x10, 0x03 });

            return bytes.ToArray();
        }
    }
}
