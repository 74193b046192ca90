/*
 * Builds a two-byte request packet from two fixed header bytes. Each helper also stores its byte
 * array in the matching public field.
 */
namespace VirtualAutopilot
{
    class GET_MODE
    {
        public byte[] id1;
        public byte[] id2;

        public byte[] Create()
        {
            // Each call to create_Id1 or create_Id2 makes a new one-byte array and overwrites id1
            // or id2. The result is always the first header byte followed by the second.
            byte[] packet_answer = new byte[create_Id1().Length + create_Id2().Length];
            int i = 0;
            for (int j=0; j < (create_Id1().Length); j++)
                packet_answer[i++] = create_Id1()[j];
            for (int j = 0; j < (create_Id2().Length); j++)
                packet_answer[i++] = create_Id2()[j];
            return packet_answer;
        }

        private byte[] create_Id1()
        {
            byte[] id1 = new byte[] { 170 };
            this.id1 = id1;
            return id1;
        }

        private byte[] create_Id2()
        {
            byte[] id2 = new byte[] { 12 };
            this.id2 = id2;
            return id2;
        }
        
    }
}
