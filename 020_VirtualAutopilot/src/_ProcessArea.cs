/*
 * Routes decoded autopilot packets by their runtime class: processPacket tests each packet against
 * six classes in turn and passes it to the matching handler. For high-level telemetry, the handler
 * stores the raw bytes as a hex string in GlobalArea_VAS, decodes them into the matching structure
 * in Packet_Structures, and then asks the shared Publisher to publish. A 1 Hz guidance packet is
 * decoded into Packet_Structures only while the AP04 is in AUTOMATIC mode.
 */
using System;
using Marea.Proprietary.AP04GCS02;

namespace VirtualAutopilot
{
    /// <summary>
    /// Holds no per-packet state, only the publisher reference, so one instance can process every
    /// incoming packet.
    /// </summary>
    class _ProcessArea
    {
        // PACKET IDS LEVEL1

        // Proprietary packets

        private const byte
          // Telemetry and Tele-Command (low Level)
          Telemetry_LowLevel = 160,
          // Control (low Level)
          Servos_Control = 58,
          // Telemetry and Tele-Command (High Level)
          Telemetry_HighLevel = 165,
          // Guidance and Navigation
          Guidance = 170,
          // Payload
          Payload = 90,
          // GCS
          GCS = 225;


        // IDS LEVEL2
        // Proprietary packets

        // TMTC and CTRL-LL id operations
        private const byte
          // Acknowledges
          ACK = 1,
          // Low Level Generic Operations
          IDLE = 2,
          // SYSTEM
          SET_TIME = 4,
          SYSTEM = 5,
          COMM_ON = 12,
          COMM_OFF = 13,
          // Set Alarms
          CLR_ALARMS = 14,
          // AIR DATA
          SET_QNH = 24,
          GET_QNH = 25,
          GET_LCL_MAG_FIELD = 19,
          // Version Numbers
          GET_VERSION = 26,
          // TUNNELS
          TUNNEL_COM_TX = 27,
          TUNNEL_COM_RX = 28,
          SET_TUNNEL_CFG = 29,
          GET_TUNNEL_CFG = 30,
          //FOR TESTE
          PROBE = 20,
          USER1_ACTION = 21,
          USER2_ACTION = 22,
          USER3_ACTION = 23,
          SET_GND_LEVEL = 39,
          UTC_TODS = 41;

        // Control - low Level
        private const byte
          SET_SERVO_CAL = 1,
          GET_SERVO_CAL = 2;


        // TM-4 Protocol
        // Telemetry and Tele-command - High Level (Telemetry)
        private const byte T20Hz_A = 13,
          T5Hz_A = 9,
          T5Hz_B = 10,
          T5Hz_C = 11, // Compensated Baro Altitude
          T5Hz_D = 12,
          T1Hz_A = 5;

        // Guidance and Navigation (Guidance in AP04<->VAS)
        private const byte
          CONTROL = 18,
          SITUATION = 20;
        // Guidance and Navigation - Flight Plan Units
        private const byte
          // set waypoint
          SET_WP = 1,
          // get waypoint
          GET_WP = 2,
          // set takeoff landing
          SET_RWY = 3,
          // get takeoff landing
          GET_RWY = 4,
          // Take to waypoint
          GOTO_WP = 5,
          // cancel waypoint_go_to
          WHERE_TO = 6,
          // Set indicated airspeed (navigation only)
          SET_IAS = 7,
          // Set Altitude
          SET_ALT = 8,
          // Set Heading/Bearing (navigation only)
          SET_BRG = 9,
          // Get Height/Bearing (navigation only)
          GET_DIRECTION = 10,
          SET_MODE = 11,
          GET_MODE = 12,
          CLEAR_FP = 14,
          //1 HZ PACKETS
          GUIDANCE_1HZ = 18,
          GUIDANCE_5HZ = 17;

        // Payload
        private const byte
          // Payload Configuration Units
          SET_AIM_AIR = 1,
          GET_AIM_AIR = 2,
          SET_AIM_GND = 3,
          GET_AIM_GND = 4,
          SET_GEO = 5,
          GET_GEO = 6,
          SET_AIM_MODE = 10,
          GET_AIM_MODE = 7,
          SET_ZOOM = 8,
          GET_ZOOM = 9,
          PAYLOAD_RESET = 11,
          DELTA_AIR = 12,
          // CAMERA SETUP
          AUTO_AIM_OFF = 3,
          AUTO_AIM_ON = 4,
          SET_ANTAIM = 9,
          GET_ANTAIM = 14,
          SET_ANTCAL = 10,
          GET_ANTCAL = 11;

        // GCS
        private const byte
          // GCS Status
          GCS_STATUS = 12,
          GCS_VOLTAGE = 15;


        /// <summary>
        /// Shared Publisher singleton, fetched once when the instance is created.
        /// </summary>
        Publisher publisher = Publisher.getInstance();

        public _ProcessArea() { }
        /// <summary>
        /// processes received packet with odd button and data
        /// </summary>
        /// <param name="packet">packet received</param>
        public void processPacket(Packet packet)
        {
            // The first matching is-test wins. A packet of any other class throws
            // ArgumentException back to the caller instead of being dropped silently.
            if (packet is LowLevelTMCTC)
            {
                processLowLevelTMCTC((LowLevelTMCTC)packet);
            }
            else if (packet is ServoControl)
            {
                processServoControl((ServoControl)packet);
            }
            else if (packet is HighLevelTMTC)
            {
                processHighLevelTMTC((HighLevelTMTC)packet);
            }
            else if (packet is Marea.Proprietary.AP04GCS02.Guidance)
            {
                processGuidance((Marea.Proprietary.AP04GCS02.Guidance)packet);
            }
            else if (packet is Marea.Proprietary.AP04GCS02.Payload)
            {
                processPayload((Marea.Proprietary.AP04GCS02.Payload)packet);
            }
            else if (packet is Marea.Proprietary.AP04GCS02.GCS)
            {
                processGCS((Marea.Proprietary.AP04GCS02.GCS)packet);
            }
            else
            {
                throw new ArgumentException("Received unkown packet type class");
            }
        }
        #region "Process Packets per PacketId"
        private void processLowLevelTMCTC(LowLevelTMCTC packet)
        {
            LowLevelTMCTCPacket type = packet.type;
        }

        private void processServoControl(ServoControl packet)
        {
            ServoControlPacket type = packet.type;
        }

        private void processHighLevelTMTC(HighLevelTMTC packet)
        {

            // Only T20Hz_A, T5Hz_A and T1Hz_A are handled; any other type leaves the switch with
            // no effect.
            switch (packet.type)
            {
                case (HighLevelTMTCPacket.T20Hz_A):
                    // BitConverter.ToString writes each byte as two hex digits joined by hyphens,
                    // so {0x0A, 0xFF} becomes "0A-FF". The field keeps the raw form of the latest
                    // 20 Hz frame.
                    GlobalArea_VAS.getInstance().T20_word = System.BitConverter.ToString(packet.data); 
                    // The publisher calls follow Create, so they run after the new frame has been
                    // decoded.
                    Packet_Structures.getInstance().telemetry_20hz.Create(packet.data);
                    publisher.Uavangles();
                    publisher.Uavacceleration();
                    publisher.Uavrateturn();
                    publisher.Missiontime();
                    break;
                case (HighLevelTMTCPacket.T5Hz_A):
                    GlobalArea_VAS.getInstance().T5_word = System.BitConverter.ToString(packet.data); 
                    Packet_Structures.getInstance().telemetry_5hz.Create(packet.data);
                    // The 5 Hz frame drives the position, speed and airspeed publications; the 1
                    // Hz frame below drives the estimated wind.
                    publisher.Uavposition();
                    publisher.Uavspeed();
                    publisher.Airspeed();
                    break;
                case (HighLevelTMTCPacket.T1Hz_A):
                    GlobalArea_VAS.getInstance().T1_word = System.BitConverter.ToString(packet.data);
                    Packet_Structures.getInstance().telemetry_1hz.Create(packet.data);
                    publisher.Windestimated();
                    break;
            }
        }

        private void processGuidance(Marea.Proprietary.AP04GCS02.Guidance packet)
        {
            GuidancePacket type = packet.type;

            switch (type)
            {
                case (GuidancePacket.GUIDANCE_1HZ):
                    // In any AP04 mode other than AUTOMATIC the frame is dropped, and guidance_1hz
                    // keeps whatever it held before.
                    if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == VirtualAutopilotInterface.AP04StateType.AUTOMATIC)
                        Packet_Structures.getInstance().guidance_1hz.Create(packet.data);
                    break;
                // Every guidance type other than GUIDANCE_1HZ is ignored.
                default:
                    break;
            }
        }

        private void processPayload(Marea.Proprietary.AP04GCS02.Payload packet)
        {
            PayloadPacket type = packet.type;
        }

        private void processGCS(Marea.Proprietary.AP04GCS02.GCS packet)
        {
            GCSPacket type = packet.type;
        }

        #endregion "Process Packets per PacketId"
    }
}
