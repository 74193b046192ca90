/*
 * Builds the outgoing situation packet from the received parameter chunks. Create copies position,
 * three speed components and the autopilot mode into fresh sub-objects, then packet_out joins a
 * two-byte header with their byte forms. The header 0xA5, 0x14 equals the Telemetry_HighLevel id
 * and SITUATION sid that _ProcessArea dispatches on.
 */
namespace AP04_Gateway
{
    class SITUATION
    {
        public UavPosition uavPosition;
        public UavSpeed uavSpeed;
        public AutopilotMode autopilotMode;

        public byte[] id1;
        public byte[] id2;

        public SITUATION() { }

        /// <summary>
        /// Each call makes new sub-objects, so the last call wins; calling packet_out before any
        /// Create meets null fields.
        /// </summary>
        public byte[] Create(Parameters All_Chunks)
        {
            uavPosition = new UavPosition();
            uavSpeed = new UavSpeed();
            autopilotMode = new AutopilotMode();

            this.uavPosition.Latitude = All_Chunks.Latitude;
            this.uavPosition.Longitude = All_Chunks.Longitude;
            this.uavPosition.Altitude = All_Chunks.Altitude;

            this.uavSpeed.North = All_Chunks.Airspeed_north;
            this.uavSpeed.East = All_Chunks.Airspeed_east;
            this.uavSpeed.Down = All_Chunks.Airspeed_down;

            this.autopilotMode.Mode = All_Chunks.Autopilot_mode;

            return packet_out();
        }

        private byte[] create_Id1()
        {
            byte[] id = { 0xA5 };
            id1 = id;
            return id;
        }

        private byte[] create_Id2()
        {
            byte[] id = { 0x14 };
            id2 = id;
            return id;
        }

        /// <summary>
        /// Each getter builds a new array on every call, so the lengths summed here must match what
        /// the copy loops produce. The layout is id1, id2, position, speed, mode.
        /// </summary>
        private byte[] concatenate()
        {
            byte[] newarr = new byte[create_Id1().Length +
                                     create_Id2().Length +
                                       this.uavPosition.getUavPosition().Length +
                                       this.uavSpeed.getUavSpeed().Length +
                                       this.autopilotMode.getautopilotMode().Length
                                    ];
            // k is the next free byte, carried across all five copy loops.
            int k = 0;

            for (int i = 0; i < create_Id1().Length; i++)
                newarr[k++] = create_Id1()[i];

            for (int i = 0; i < create_Id2().Length; i++)
                newarr[k++] = create_Id2()[i];

            for (int i = 0; i < this.uavPosition.getUavPosition().Length; i++)
                newarr[k++] = this.uavPosition.getUavPosition()[i];

            for (int i = 0; i < this.uavSpeed.getUavSpeed().Length; i++)
                newarr[k++] = this.uavSpeed.getUavSpeed()[i];

            for (int i = 0; i < this.autopilotMode.getautopilotMode().Length; i++)
                newarr[k++] = this.autopilotMode.getautopilotMode()[i];

            return newarr;
        }
        public byte[] packet_out()
        {
            return concatenate();
        }
    }
}
