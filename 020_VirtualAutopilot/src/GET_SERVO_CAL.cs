/*
 * Builds a three-byte request: the two fixed header bytes 0x3A and 0x02, then one byte carrying
 * the servo index. Create stores the index and copies the header bytes and the index into one
 * array. Each header helper allocates a new one-byte array on every call and also stores it in id1
 * or id2.
 */
namespace VirtualAutopilot
{
    class GET_SERVO_CAL
    {
        /// <summary>
        /// Calibration servo request
        /// length = 3
        /// </summary>
        public byte ServoIndex; public byte[] id1, id2;
        public GET_SERVO_CAL()
        {
        }
        public byte[] Create(int index)
        {
            // The cast keeps only the low 8 bits, so an index of 260 is sent as 4 and -1 is sent
            // as 255.
            this.ServoIndex = (byte)index;
            byte[] byte1; byte[] byte4;
            byte[] tempByte1 = new byte[] { this.ServoIndex };
            byte1 = tempByte1;
            byte4 = new byte[create_Id1().Length + create_Id2().Length + byte1.Length];
            int i = 0;

            for (int j = 0; j < create_Id1().Length; j++)
                byte4[i++] = create_Id1()[j];
            for (int j = 0; j < create_Id2().Length; j++)
                byte4[i++] = create_Id2()[j];
            for (int j = 0; j < byte1.Length; j++)
                byte4[i++] = byte1[j];
            return byte4;
        }
        private byte[] create_Id1()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x3A }; byte5 = tempByte5;
            this.id1 = byte5;
            return byte5;
        }
        private byte[] create_Id2()
        {
            byte[] byte5; byte[] tempByte5 = new byte[] { 0x02 }; byte5 = tempByte5;
            this.id2 = byte5;
            return byte5;
        }

}
}
