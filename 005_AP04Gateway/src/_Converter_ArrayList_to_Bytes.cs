/*
 * Copies bytes between an ArrayList of boxed bytes and a byte array, in both directions, keeping
 * the element order.
 */
using System.Collections;

namespace AP04_Gateway
{
    class _Converter_ArrayList_to_Bytes
    {
        public _Converter_ArrayList_to_Bytes()
        {
        }

        public byte[] Convert_ToBytes(ArrayList PacketArray)
        {
            byte[] outPacket = new byte[PacketArray.Count];
            for (int i = 0; i < PacketArray.Count; i++)
            {
                // Unboxing needs each element to be a boxed byte; a boxed int, for example, throws
                // InvalidCastException.
                outPacket[i] = (byte)PacketArray[i];
            }
            return outPacket;
        }

        public ArrayList Convert_ToArray(byte[] PacketByte)
        {
            ArrayList outPacket = new ArrayList();

            for (int i = 0; i < PacketByte.Length; i++)
            {
                // Adds boxed bytes, so the result can be passed back to Convert_ToBytes.
                outPacket.Add(PacketByte[i]);
            }
            return outPacket;
        }

    }
}
