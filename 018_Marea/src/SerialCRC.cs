namespace Marea
{
	/// <summary>
	/// Checksum of the serial frames (AP04 and the container's serial links): the standard
	/// 32-bit CRC (IEEE 802.3, reflected polynomial 0xEDB88320, initial and final value 0xFFFFFFFF).
	/// Both ends of a link, the container and the AP04 gateway, call this one algorithm.
	/// </summary>
	public static class SerialCRC
	{
		private static readonly uint[] table = CreateTable();

		private static uint[] CreateTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		/// <summary>CRC of the first length bytes of data.</summary>
		public static uint Calculate(byte[] data, uint length)
		{
			uint crc = 0xFFFFFFFF;
			for (uint i = 0; i < length; i++)
				crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
