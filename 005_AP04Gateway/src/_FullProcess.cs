/*
 * Builds an outgoing packet in two stages. The payload goes through _CRC's create_CRCPacket, and
 * that result goes through _DLE_ETX's Create_DLE_ETX, which gives the returned array.
 */
namespace AP04_Gateway
{
    class _FullProcess
    {
        private _DLE_ETX DLEETXConverter = new _DLE_ETX();
        private _CRC CRCConverter = new _CRC();

        public _FullProcess()
        {

        }

        /// <summary>
        /// Create packet.
        /// CRC + DLE/ETX
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        public byte[] Create_FullPacket(byte[] packet)
        {
            // Order matters, because the DLE/ETX step receives the CRC step's output rather than
            // the raw payload.
            byte[] temp_packet = CRCConverter.create_CRCPacket(packet);
            byte[] DLE_ETXPacket = DLEETXConverter.Create_DLE_ETX(temp_packet);
            return DLE_ETXPacket;
        }

    }
}
