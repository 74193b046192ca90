/*
 * Builds a bearing packet made of two fixed marker bytes followed by the bearing float. Create
 * stores the bearing and packet_out assembles the bytes, filling id1 and id2 along the way.
 */
namespace VirtualAutopilot
{
    internal class SET_BRG
    {
        public float bearing;
        public byte[] id1;
        public byte[] id2;

        public SET_BRG()
        { 
        
        }

        public byte[] Create(float bearing)
        {
            this.bearing = bearing;
            return packet_out();
        }

        private byte[] create_Id1()
        {
            byte id1_out = 0XAA;
            byte[] id = { id1_out };
            id1 = id;
            return id;
        }

        private byte[] create_Id2()
        {
            byte id2_out = 0X09;
            byte[] id = { id2_out };
            id2 = id;
            return id;
        }

        private byte[] concatenate()
        {
            // BitConverter gives four bytes in the machine's byte order, so the packet is six
            // bytes long; for example, bearing 0 yields AA 09 00 00 00 00.
            byte[] bearingraw =  System.BitConverter.GetBytes(bearing);
            byte[] concatenate = new byte[this.create_Id1().Length + this.create_Id2().Length + bearingraw.Length];

            int i = 0;
            for (int n = 0; n < this.create_Id1().Length; n++)
                concatenate[i++] = this.create_Id1()[n];

            for (int n = 0; n < this.create_Id2().Length; n++)
                concatenate[i++] = this.create_Id2()[n];

            for (int n = 0; n < bearingraw.Length; n++)
                concatenate[i++] = bearingraw[n];

            return concatenate;
        }
        
        public byte[] packet_out()
        {
            return concatenate();
        }
    }
}
