/*
 * Builds the 20 Hz telemetry packet from the received parameter chunks and can also write the same
 * values to an XML file. Create fills fresh angle, acceleration, turn-rate, control-surface and
 * mission-time objects, sending roll, pitch, yaw and the three turn rates through the converter's
 * degree-to-radian call and copying the rest unchanged. packet_out then joins them behind the
 * header 0xA5, 0x0D, the Telemetry_HighLevel id and T20Hz_A sid used in _ProcessArea. Write_on_XML
 * reads fields that Create and packet_out set, so it must run after them.
 */
using System.Text;
using System.Xml;

namespace AP04_Gateway
{
    class Telemetry20Hz
    {
        public UavAngles uavAngles;
        public UavAcceleration uavAcceleration;
        public UavRateTurn uavRateTurn;
        public ControlSurface1 controlSurface1;
        public MissionTime missionTime;

        UnitConverter convert = new UnitConverter();

        /// <summary>
        /// id1 and id2 are set only when concatenate builds the header, so they stay null until
        /// packet_out has run.
        /// </summary>
        public byte[] id1;
        public byte[] id2;

        public Telemetry20Hz() { }

        /// <summary>
        /// Every call replaces all five sub-objects, so the packet reflects only the chunks passed
        /// to this call.
        /// </summary>
        public byte[] Create(Parameters All_Chunks)
        {
            uavAngles = new UavAngles();
            uavAcceleration = new UavAcceleration();
            uavRateTurn = new UavRateTurn();
            controlSurface1 = new ControlSurface1();
            missionTime = new MissionTime();

            // The angles go through the degree-to-radian call; the accelerations below are copied
            // as they are.
            this.uavAngles.Roll = convert.From_Degree_to_Radian(All_Chunks.Roll);
            this.uavAngles.Pitch = convert.From_Degree_to_Radian(All_Chunks.Pitch);
            this.uavAngles.Yaw = convert.From_Degree_to_Radian(All_Chunks.Yaw);
            this.uavAcceleration.X = All_Chunks.AccelerationX;
            this.uavAcceleration.Y = All_Chunks.AccelerationY;
            this.uavAcceleration.Z = All_Chunks.AccelerationZ;
            // The three turn rates get the same conversion as the angles.
            this.uavRateTurn.X = convert.From_Degree_to_Radian(All_Chunks.RateofTurnRoll);
            this.uavRateTurn.Y = convert.From_Degree_to_Radian(All_Chunks.RateofTurnPitch);
            this.uavRateTurn.Z = convert.From_Degree_to_Radian(All_Chunks.RateofTurnYaw);
            this.controlSurface1.Aileron = All_Chunks.Aileron;
            this.controlSurface1.Elevator = All_Chunks.Elevator;
            this.controlSurface1.Rudder = All_Chunks.Rudder;
            this.controlSurface1.Throttle = All_Chunks.Throttle;
            this.controlSurface1.Flaps = All_Chunks.Flaps;

            missionTime.Time = All_Chunks.Mission_time;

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
            byte[] id = { 0x0D };
            id2 = id;
            return id;
        }

        /// <summary>
        /// The layout is id1, id2, angles, acceleration, turn rate, the control-surface block twice
        /// in a row, then mission time. The size sum counts the control-surface length twice so
        /// that it matches the two copy loops.
        /// </summary>
        private byte[] concatenate()
        {
            byte[] newarr = new byte[create_Id1().Length +
                                     create_Id2().Length +
                                     this.uavAngles.getuavAngles().Length +
                                     this.uavAcceleration.getuavAcceleration().Length +
                                     this.uavRateTurn.getuavRateTurn().Length +
                                     this.controlSurface1.getControlSurface1().Length +
                                     this.controlSurface1.getControlSurface1().Length +
                                     this.missionTime.getmissionTime().Length
                                    ];

            // All the loops share k as the write position; each loop calls its getter again on
            // every pass, and the getter rebuilds the array each time.
            int k = 0;

            for (int i = 0; i < create_Id1().Length; i++)
                newarr[k++] = create_Id1()[i];

            for (int i = 0; i < create_Id2().Length; i++)
                newarr[k++] = create_Id2()[i];

            for (int i = 0; i < this.uavAngles.getuavAngles().Length; i++)
                newarr[k++] = this.uavAngles.getuavAngles()[i];

            for (int i = 0; i < this.uavAcceleration.getuavAcceleration().Length; i++)
                newarr[k++] = this.uavAcceleration.getuavAcceleration()[i];

            for (int i = 0; i < this.uavRateTurn.getuavRateTurn().Length; i++)
                newarr[k++] = this.uavRateTurn.getuavRateTurn()[i];

            // The first copy of the control-surface bytes.
            for (int i = 0; i < this.controlSurface1.getControlSurface1().Length; i++)
                newarr[k++] = this.controlSurface1.getControlSurface1()[i];

            // The second, identical copy; the XML dump lists it as controlSurface2.
            for (int i = 0; i < this.controlSurface1.getControlSurface1().Length; i++)
                newarr[k++] = this.controlSurface1.getControlSurface1()[i];

            for (int i = 0; i < this.missionTime.getmissionTime().Length; i++)
                newarr[k++] = this.missionTime.getmissionTime()[i];

            return newarr;
        }
        public byte[] packet_out()
        {
            return concatenate();
        }

        /// <summary>
        /// Writes one XML file per call, named Packet plus the mission time, in the current working
        /// directory; a second call with the same time overwrites that file.
        /// </summary>
        public void Write_on_XML()
        {
            XmlDocument doc = new XmlDocument();

            XmlTextWriter writer = new XmlTextWriter("Packet" + missionTime.Time.ToString() + ".xml", System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();

            writer.WriteStartElement("Telemetry");

            // These need packet_out to have run first, because id1 and id2 are null until then.
            writer.WriteElementString("id1", id1.ToString());
            writer.WriteElementString("id2", id2.ToString());
            writer.WriteElementString("uavAngles.Roll", uavAngles.Roll.ToString());
            writer.WriteElementString("uavAngles.Pitch", uavAngles.Pitch.ToString());
            writer.WriteElementString("uavAngles.Yaw", uavAngles.Yaw.ToString());
            writer.WriteElementString("uavAcceleration.X", uavAcceleration.X.ToString());
            writer.WriteElementString("uavAcceleration.Y", uavAcceleration.Y.ToString());
            writer.WriteElementString("uavAcceleration.Z", uavAcceleration.Z.ToString());
            writer.WriteElementString("uavRateTurn.X", uavRateTurn.X.ToString());
            writer.WriteElementString("uavRateTurn.Y", uavRateTurn.Y.ToString());
            writer.WriteElementString("uavRateTurn.Z", uavRateTurn.Z.ToString());
            writer.WriteElementString("controlSurface1.Aileron", controlSurface1.Aileron.ToString());
            writer.WriteElementString("controlSurface1.Elevator", controlSurface1.Elevator.ToString());
            writer.WriteElementString("controlSurface1.Rudder", controlSurface1.Rudder.ToString());
            writer.WriteElementString("controlSurface1.Throttle", controlSurface1.Throttle.ToString());
            writer.WriteElementString("controlSurface1.Flaps", controlSurface1.Flaps.ToString());
            // The controlSurface2 elements repeat controlSurface1's values, matching the second
            // copy in the packet.
            writer.WriteElementString("controlSurface2.Aileron", controlSurface1.Aileron.ToString());
            writer.WriteElementString("controlSurface2.Elevator", controlSurface1.Elevator.ToString());
            writer.WriteElementString("controlSurface2.Rudder", controlSurface1.Rudder.ToString());
            writer.WriteElementString("controlSurface2.Throttle", controlSurface1.Throttle.ToString());
            writer.WriteElementString("controlSurface2.Flaps", controlSurface1.Flaps.ToString());
            writer.WriteElementString("missionTime.Time", missionTime.Time.ToString());

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }
    }
}
