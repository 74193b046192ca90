using System;

namespace AP04_Gateway
{
    /// <summary>
    /// Checksum of the serial frames. The algorithm is Marea.SerialCRC, the one the container's
    /// serial links use, so both ends of the cable compute the same value.
    /// </summary>
    class _CRC
    {
        public _CRC() { }

        /// <summary>
        /// Returns the packet followed by its 4-byte CRC in host byte order, as _ProcessArea reads it.
        /// </summary>
        public byte[] create_CRCPacket(byte[] packet)
        {
            byte[] crc = BitConverter.GetBytes(return_CRCvalues(packet));
            byte[] result = new byte[packet.Length + crc.Length];
            packet.CopyTo(result, 0);
            crc.CopyTo(result, packet.Length);
            return result;
        }

        public uint return_CRCvalues(byte[] packet)
        {
            return Marea.SerialCRC.Calculate(packet, (uint)packet.Length);
        }
    }
}
