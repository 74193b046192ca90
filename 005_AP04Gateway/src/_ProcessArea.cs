/*
 * Checks frames received from the link and dispatches them. processPacket turns the received list
 * into bytes, verifies the trailing 4-byte CRC and passes the whole frame on; postProcessPacket
 * then switches on the id byte and then on the sid byte. Handled frames either decode into the
 * shared Packet_Structures objects and update GlobalArea, or build a reply that Answer frames and
 * sends through Run.SendToVas. Sids with an empty case are dropped.
 */
using System;
using System.Collections;

namespace AP04_Gateway
{
    class _ProcessArea
    {
        /// <summary>
        /// The same structure objects serve every frame, so each one keeps the values of the last
        /// frame that filled it.
        /// </summary>
        Packet_Structures structures = Packet_Structures.getInstance();
        /// <summary>
        /// First-byte ids, one for each message group.
        /// </summary>
        const byte Telemetry_LowLevel = 0xA0;
        const byte Servos_Control = 0x3A;
        const byte Telemetry_HighLevel = 0xA5;
        const byte Guidance = 0xAA;
        const byte Payload = 0x5A;
        const byte GCS = 0xE1;
        /// <summary>
        /// From here on the constants are sid values, and the same value recurs across groups: 0x01
        /// is ACK, SET_SERVO_CAL, SET_WP and SET_AIM_AIR. A sid therefore only has meaning inside
        /// the case for its id.
        /// </summary>
        const byte ACK = 0x01;
        const byte IDLE = 0x02;
        const byte SET_TIME = 0x04;
        const byte SYSTEM = 0x05;
        const byte COMM_ON = 0x0C;
        const byte COMM_OFF = 0x0D;
        const byte CLR_ALARMS = 0x0E;
        const byte SET_QNH = 0x18;
        const byte GET_QNH = 0x19;
        const byte GET_LCL_MAG_FIELD = 0x13;
        const byte GET_VERSION = 0x1A;
        const byte TUNNEL_COM_TX = 0x1B;
        const byte TUNNEL_COM_RX = 0x1C;
        const byte SET_TUNNEL_CFG = 0x1D;
        const byte GET_TUNNEL_CFG = 0x1E;
        const byte PROBE = 0x14;
        const byte USER1_ACTION = 0x15;
        const byte USER2_ACTION = 0x16;
        const byte USER3_ACTION = 0x17;
        const byte SET_GND_LEVEL = 0x27;
        const byte UTC_TODS = 0x29;
        /// <summary>
        /// Several constants share a name with a class, such as SET_SERVO_CAL, CONTROL, SITUATION,
        /// SET_IAS and GET_WP. As a case label the name means the constant; in a type position,
        /// such as a local declaration or a new expression, it means the class.
        /// </summary>
        const byte SET_SERVO_CAL = 0x01;
        const byte GET_SERVO_CAL = 0x02;
        const byte T20Hz_A = 0x0D;
        const byte T5Hz_A = 0x09;
        const byte T5Hz_B = 0x0A;
        const byte T5Hz_C = 0x0B;
        const byte T5Hz_D = 0x0C;
        const byte T1Hz_A = 0x05;
        const byte CONTROL = 0x12;
        const byte SITUATION = 0x14;
        const byte SET_WP = 0x01;
        const byte GET_WP = 0x02;
        const byte SET_RWY = 0x03;
        const byte GET_RWY = 0x04;
        const byte GOTO_WP = 0x05;
        const byte WHERE_TO = 0x06;
        const byte SET_IAS = 0x07;
        const byte SET_ALT = 0x08;
        const byte SET_BRG = 0x09;
        const byte GET_DIRECTION = 0x0A;
        const byte SET_MODE = 0x0B;
        const byte GET_MODE = 0x0C;
        const byte CLEAR_FP = 0x0E;
        const byte GUIDANCE_1HZ = 0x12;
        const byte GUIDANCE_5HZ = 0x11;
        const byte SET_AIM_AIR = 0x01;
        const byte GET_AIM_AIR = 0x02;
        const byte SET_AIM_GND = 0x03;
        const byte GET_AIM_GND = 0x04;
        const byte SET_GEO = 0x05;
        const byte GET_GEO = 0x06;
        const byte SET_AIM_MODE = 0x0A;
        const byte GET_AIM_MODE = 0x07;
        const byte SET_ZOOM = 0x08;
        const byte GET_ZOOM = 0x09;
        const byte PAYLOAD_RESET = 0x0B;
        const byte DELTA_AIR = 0x0C;
        const byte AUTO_AIM_OFF = 0x03;
        const byte AUTO_AIM_ON = 0x04;
        const byte SET_ANTAIM = 0x09;
        const byte GET_ANTAIM = 0x0E;
        const byte SET_ANTCAL = 0x0A;
        const byte GET_ANTCAL = 0x0B;
        const byte GCS_STATUS = 0x0C;
        const byte GCS_VOLTAGE = 0x0F;
        public _ProcessArea() { }
        //criar pacote a partir da recections.TCPiReceiveData
        public void processPacket(ArrayList buffer)
        {
            _Converter_ArrayList_to_Bytes converter = new _Converter_ArrayList_to_Bytes();
            byte[] buf = converter.Convert_ToBytes(buffer);
            if (buf == null || buf.Length < 6) //id + sid + CRC
            {
                Console.WriteLine("[processPacket] Packet too short. Ignoring packet.\n");
                return;
            }
            _CRC crc_init = new _CRC();
            // Example: in a 14-byte CONTROL frame the CRC sits in bytes 10 to 13, and the check
            // covers bytes 0 to 9.
            byte[] buf_nocrc = new byte[buf.Length - 4];

            for (int i = 0; i < buf_nocrc.Length; i++) //copiar pacote menos os ultimos bytes do CRC
            {
                buf_nocrc[i] = buf[i];
            }

            // BitConverter reads the trailer in the machine's byte order, so on a little-endian
            // host the first CRC byte is the lowest.
            uint crc_resceived = BitConverter.ToUInt32(buf, buf.Length - 4); //converter ultimos 4 bytes numa var uint
            uint crc_calculate = crc_init.return_CRCvalues(buf_nocrc); //calcular o crc

            if (crc_calculate == crc_resceived)
            {
                // The frame still carries its 4 CRC bytes here, so the length tests in
                // postProcessPacket count them.
                postProcessPacket(buf);
            }
            else
            {
                // A failed check drops the frame with only console output; no reply is sent.
                Console.WriteLine("[processPacket] Bad CRC. Ignoring packet.\n");
                Console.WriteLine("[processPacket] expected CRC = {0:x} \r\n", crc_calculate);
                Console.WriteLine("[processPacket] current  CRC = {0:x} \r\n", crc_resceived);
            }
        }

        /// <summary>
        /// Public entry point with no CRC check; only the 2 bytes of id and sid are tested here.
        /// Some cases test longer payloads themselves, while others leave the test to the
        /// structure's Create.
        /// </summary>
        public void postProcessPacket(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 2)
                return;
            byte id = buffer[0];
            byte sid = buffer[1];

            switch (id)
            {
                // Every low-level telemetry sid is accepted and ignored.
                case Telemetry_LowLevel:
                    switch (sid)
                    {
                        case ACK: break;
                        case IDLE: break;
                        case SET_TIME: break;
                        case SYSTEM: break;
                        case COMM_ON: break;
                        case COMM_OFF: break;
                        case CLR_ALARMS: break;
                        case SET_QNH: break;
                        case GET_QNH: break;
                        case GET_LCL_MAG_FIELD: break;
                        case GET_VERSION: break;
                        case TUNNEL_COM_TX: break;
                        case TUNNEL_COM_RX: break;
                        case SET_TUNNEL_CFG: break;
                        case GET_TUNNEL_CFG: break;
                        case PROBE: break;
                        case USER1_ACTION: break;
                        case USER2_ACTION: break;
                        case USER3_ACTION: break;
                        case SET_GND_LEVEL: break;
                        case UTC_TODS: break;
                    }
                    break;

                case Servos_Control:
                    switch (sid)
                    {
                        case SET_SERVO_CAL:
                            // 14 bytes cover the payload up to the config byte at offset 13;
                            // SET_SERVO_CAL.Create repeats the same test.
                            if (buffer.Length < 14)
                                break;
                            structures.set_servo_cal.Create(buffer);
                            break;

                        case GET_SERVO_CAL:
                            SET_SERVO_CAL cal = structures.set_servo_cal;
                            // Only the last calibration set is kept: other servos answer zeros.
                            if (buffer[2] == cal.ServoIndex)
                                Answer(new GET_SERVO_CAL().Create(cal.ServoIndex, cal.minPWM, cal.ctrPWM, cal.maxPWM, (int)cal.range, cal.cfg));
                            else
                                Answer(new GET_SERVO_CAL().Create(buffer[2], 0, 0, 0, 0, 0));
                            break;
                    }
                    break;

                case Telemetry_HighLevel:
                    switch (sid)
                    {
                        case T20Hz_A: break;
                        case T5Hz_A: break;
                        case T5Hz_B: break;
                        case T5Hz_C: break;
                        case T5Hz_D: break; 
                        case T1Hz_A: break;

                        case CONTROL:
                            if (buffer.Length < 10)
                                break;
                            // Create reads offsets 2 to 9, which the 10-byte test above
                            // guarantees.
                            structures.control.Create(buffer);
                            // The arguments go aileron, elevator, throttle, rudder, which differs
                            // from the field order of CONTROL.
                            GlobalArea.getInstance().ToFGparameters.actualize_control_data(structures.control.aileron,
                                                                          structures.control.elevator,
                                                                          structures.control.throttle,
                                                                          structures.control.rudder);
                            break;

                        // Incoming SITUATION frames are ignored; the SITUATION class builds
                        // outgoing frames with this same id and sid.
                        case SITUATION: break;
                    }
                    break;

                case Guidance:
                    switch (sid)
                    {
                        // Create decodes the frame into the shared waypoint. An activated waypoint
                        // is copied into its slot by Add_Waypoint, which throws for an index
                        // outside 0 to 15; an inactive one empties the slot at its index.
                        case SET_WP:
                            structures.waypoint.Create(buffer);
                            if(structures.waypoint.activated)
                                GlobalArea.getInstance().FPqueue.Add_Waypoint(structures.waypoint);
                            else
                                GlobalArea.getInstance().FPqueue.RemovePreviousWayPoint(structures.waypoint.index);
                            break;
                        
                        case GET_WP:
                            // The queue holds degrees; the answer carries radians, as SET_WP does.
                            Waypoint_Queue queue = GlobalArea.getInstance().FPqueue;
                            // The index is tested against Count, which is 25, so a request for
                            // slots 16 to 24 can also return landing waypoints; 25 and above are
                            // answered as not set.
                            Waypoint wp = buffer[2] < queue.FPQueue.Count ? (Waypoint)queue.FPQueue[buffer[2]] : null;
                            // An empty slot is answered with a blank Waypoint and the valid flag
                            // false. A filled slot is answered with a new Waypoint, so the stored
                            // one is not changed.
                            if (wp == null)
                                Answer(new GET_WP().Create(new Waypoint(), false, buffer[2]));
                            else
                                Answer(new GET_WP().Create(new Waypoint(wp.target_lat * Global.DEG_TO_RAD, wp.target_lon * Global.DEG_TO_RAD, wp.target_alt), true, buffer[2]));
                            break;

                        case SET_RWY: 
                            // Actualize copies the decoded runway into GlobalArea's runway, and
                            // GET_RWY answers from that copy.
                            structures.runway.Create(buffer);
                            GlobalArea.getInstance().runway.Actualize(structures.runway);
                            break;

                        case GET_RWY:
                            Answer(new GET_RWY().Create(GlobalArea.getInstance().runway));
                            break;

                        case GOTO_WP: break;

                        case WHERE_TO: break;

                        case SET_IAS:
                            // For a frame under 6 bytes, Create keeps the previous speed and
                            // Actualize pushes it again.
                            structures.airspeed.Create(buffer);
                            structures.airspeed.Actualize();
                            break;

                        case SET_ALT:
                            // Altitude and bearing follow the same decode-then-apply order, each
                            // with its own structure.
                            structures.altitude.Create(buffer);
                            structures.altitude.Actualize();
                            break;

                        case SET_BRG:
                            structures.bearing.Create(buffer);
                            structures.bearing.Actualize();
                            break;

                        case GET_DIRECTION:
                            CurrentApParameters fix = GlobalArea.getInstance().CurrentAP04Parameters;
                            // The three fixed setpoints are narrowed to float for the reply, in
                            // the order speed, altitude, course.
                            Answer(new GET_DIRECTION().Create((float)fix.GetFixSpeed(), (float)fix.GetFixAltitude(), (float)fix.GetFixCourse()));
                            break;

                        case SET_MODE:
                            // There is no Create step here, unlike the other setters; the raw
                            // frame goes straight to Check_States.
                            structures.set_mode.Check_States(buffer);
                            break;

                        case GET_MODE:
                            Answer(new GET_MODE().Create(GlobalArea.getInstance().ap04States.get_AP04bytemode()));
                            break;

                        case CLEAR_FP:
                            // Only plan slots 0 to 15 are cleared; the landing slots stay.
                            GlobalArea.getInstance().FPqueue.ClearFP();
                            break;

                        case GUIDANCE_1HZ: break;
                        case GUIDANCE_5HZ: break;
                    }
                    break;

                // Every Payload and GCS sid is accepted and ignored.
                case Payload:
                    switch (sid)
                    {                        
                        case SET_AIM_AIR: break;
                        case GET_AIM_AIR: break;

                        case SET_AIM_GND: break;

                        case GET_AIM_GND: break;

                        case SET_GEO: break;

                        case GET_GEO: break;

                        case SET_AIM_MODE: break;

                        case GET_AIM_MODE: break;

                        case SET_ZOOM: break;

                        case GET_ZOOM: break;

                        case PAYLOAD_RESET: break;

                        case DELTA_AIR: break;
                    }
                    break;

                case GCS:
                    switch (sid)
                    {
                        case AUTO_AIM_OFF: break;
                        case AUTO_AIM_ON: break;
                        case SET_ANTAIM: break;
                        case GET_ANTAIM: break;
                        case SET_ANTCAL: break;
                        case GET_ANTCAL: break;
                        case GCS_STATUS: break;
                        case GCS_VOLTAGE: break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends an answer frame (CRC + DLE/ETX) to the VAS on the serial line.
        /// </summary>
        private void Answer(byte[] packet)
        {
            Run.SendToVas(new _FullProcess().Create_FullPacket(packet));
        }
    }
}
