/*
 * Builds byte commands for the autopilot. Each message has the same two-byte header, 170 followed
 * by a per-message code, and then any payload. SET_MODE adds one mode byte, GOTO_WP adds one
 * waypoint-index byte, and GET_DIRECTION adds none. The header helpers also store the arrays they
 * return in the public id1 and id2 fields, so those fields stay null until Create has run.
 */
namespace VirtualAutopilot{
    class SET_MODE
    {
        public byte Mode;
        public byte[] id1, id2;

        public SET_MODE()
        { }
        public byte[] Create(byte Mode)
        {
            // The mode is stored in the field first because concatenate reads Mode from the field,
            // not from this parameter.
            this.Mode = Mode;
            return packet_out();
        }
        private byte[] create_Id1()
        {
            byte[] ID1 = {170};
            id1 = ID1;
            return ID1;
        }
        private byte[] create_Id2()
        {
            byte[] ID2 = {11};
            id2 = ID2;
            return ID2;
        }
        private byte[] concatenate()
        {
            byte[] data1 = { Mode };
            // Length is 1 + 1 + 1 = 3, so Create(2) yields {170, 11, 2}.
            byte[] data = new byte[create_Id1().Length + create_Id2().Length + data1.Length];
            int k = 0;
            for (int i = 0; i < create_Id1().Length; i++)
                data[k++] = create_Id1()[i];
            for (int i = 0; i < create_Id2().Length; i++)
                data[k++] = create_Id2()[i];
            for (int i = 0; i < data1.Length; i++)
                data[k++] = data1[i];
            return data;
        }
        public byte[] packet_out()
        {
            return concatenate();
        }
    }

    class GOTO_WP
    {
        public byte WaypointIndex;
        public byte[] id1, id2;

        public GOTO_WP()
        { }

        public byte[] Create(int index)
        {
            // The cast keeps only the low 8 bits: index 5 gives {170, 5, 5}, index 256 wraps to 0,
            // and -1 becomes 255.
            WaypointIndex = (byte)index;
            byte[] data1 = { WaypointIndex };
            byte[] data = new byte[create_Id1().Length + create_Id2().Length + data1.Length];
            int k = 0;
            for (int i = 0; i < create_Id1().Length; i++)
                data[k++] = create_Id1()[i];
            for (int i = 0; i < create_Id2().Length; i++)
                data[k++] = create_Id2()[i];
            for (int i = 0; i < data1.Length; i++)
                data[k++] = data1[i];

            return data;
        }

        private byte[] create_Id1()
        {
            byte[] ID1 = { 170 };
            id1 = ID1;
            return ID1;
        }
        private byte[] create_Id2()
        {
            byte[] ID2 = { 5 };
            id2 = ID2;
            return ID2;
        }
    }

    class GET_DIRECTION
    {
        public byte[] id1, id2;
        public GET_DIRECTION()
        { }
        public byte[] Create()
        {
            // No payload, so the result is always the two bytes {170, 10}.
            byte[] data = new byte[create_Id1().Length + create_Id2().Length ];
            int k = 0;
            for (int i = 0; i < create_Id1().Length; i++)
                data[k++] = create_Id1()[i];
            for (int i = 0; i < create_Id2().Length; i++)
                data[k++] = create_Id2()[i];
            
            return data;
        }

        private byte[] create_Id1()
        {
            byte[] ID1 = { 170 };
            id1 = ID1;
            return ID1;
        }
        private byte[] create_Id2()
        {
            byte[] ID2 = { 10 };
            id2 = ID2;
            return ID2;
        }
    }
}
