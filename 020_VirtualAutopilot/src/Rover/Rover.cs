/*
 * Drives a rover controller over two links: a UDP pair for servo packets and incoming data, and a
 * TCP stream carrying '\0'-terminated text commands. ListenAP opens both UDP connections, sends a
 * first packet and hands the input connection to a reading loop. ChangeState(BOOT), with its
 * responsibility flag set, starts an external script, opens TCP and keeps its stream. SendWP,
 * ManualNavigation and the taxi and takeoff transitions write to that stream, so they depend on
 * that BOOT step. ManualNavigation also sends on the UDP output that only ListenAP assigns.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;
using USAL;

using VirtualAutopilotInterface;

namespace VirtualAutopilot.Rover
{
    class Rover : IAutopilot
    {
        protected VirtualAutopilotService VAS;
        Connections conn = Connections.getInstance();
        protected GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
        RoverStates RoverStates = new RoverStates();
        UDP_Packet firstPacket = new UDP_Packet();
        ServosControl servosControl = new ServosControl();
        Formulation calc = new Formulation();
        ListAP listAP = GlobalArea_Rover.getInstance().listap;

        UdpClient output;
        NetworkStream RoverCommandsData;

        public void Start(VirtualAutopilotService VAS)
        {
            this.VAS = VAS;
        }
        
        public void ListenAP()
        {
            conn.Create_Input_UDP_Connection();
            Reading_Area readingLoop = new Reading_Area(conn.Get_UDP_input_Connecction());

            conn.Create_Output_UDP_Connection();
            output = conn.Get_UDP_Output_Connecction();
            output.Send(firstPacket.Create_UDP_Packet(), firstPacket.Create_UDP_Packet().Length);

            readingLoop.Listen_Reflection_Arch();
            }

        public int SendWP(Waypoint wp)
        {
            NEDWaypoint wp_ned = new NEDWaypoint();

            if (!listAP.IsFull())
            {
                // The index returned by listAP.Add is the first argument of the text command. When
                // the list is full, 0 is returned and nothing is written.
                int index = listAP.Add(wp.id);
                wp_ned = calc.RoundEarthLatLon_2_NED(wp.latitude, wp.longitude);
            // Invariant culture keeps '.' as the decimal separator whatever the machine locale.
            // North and east come from the NED conversion, and the trailing 0, 60.0 and 5.0 are
            // sent unchanged.
            string s = String.Format(CultureInfo.InvariantCulture, "objFMC.AddWaypoint_FlyToTrack({0},{1},{2},0, 60.0, 5.0);", index, wp_ned.posNorth_ft, wp_ned.posEast_ft);
            // The command ends with '\0' before ASCII encoding, the same terminator every other
            // text command in this class uses.
            string end = s + '\0';
            byte[] bytes_data = Encoding.ASCII.GetBytes(end);
            RoverCommandsData.Write(bytes_data, 0, bytes_data.Length);
                   return 1;
            }
            else
            {
                return 0;

            }
        }

        public void SendRWY(Runway rwy)
        {
        }

        public void ASKState()
        {
        }

        public void ManualNavigation(SetDeflecSurfCont deflecSurfCont)
        {
            // Raw deflections are scaled by fixed divisors. Throttle 9216 / 0x4800 (18432) gives
            // 0.5, and aileron 10750 / 21500 gives 0.5.
            double ThrottleAuxDeflec = (double)deflecSurfCont.ThrottleServoDeflec / 0x4800;
            double AileronAuxDeflec2 = (double)deflecSurfCont.AileronServoDeflec / 21500;

            // Small positive steering is raised to 0.05 before either send, e.g. 500 / 21500 ≈
            // 0.023.
            if (AileronAuxDeflec2 < 0.05 && AileronAuxDeflec2 > 0)
            {
                AileronAuxDeflec2 = 0.05;
            }
            // Both values must lie strictly inside (-1, 1). A throttle of 18432 gives exactly 1.0,
            // and then nothing is sent on either link.
            if (ThrottleAuxDeflec > -1 && ThrottleAuxDeflec < 1 && AileronAuxDeflec2 > -1 && AileronAuxDeflec2 < 1)
            {
                // Three assignments go out in one write, separated and ended by '\0'. Front
                // steering gets the negated value and rear steering gets the value itself.
                string startCommand = String.Format(CultureInfo.InvariantCulture, "objModem2GS.m_cs_thr_m1p1={0};\0objModem2GS.m_cs_steerF_m1p1={1};\0objModem2GS.m_cs_steerR_m1p1={2};", ThrottleAuxDeflec, AileronAuxDeflec2 * -1, AileronAuxDeflec2);
                string s = startCommand + '\0';
                byte[] bytes_data = Encoding.ASCII.GetBytes(s);
                RoverCommandsData.Write(bytes_data, 0, bytes_data.Length);
            }

            // Small negative steering becomes -0.05 only after the TCP write. So the text command
            // carries the unadjusted value, e.g. -0.02, while the UDP packet carries -0.05.
            if (AileronAuxDeflec2 > -0.05 && AileronAuxDeflec2 < 0)
            {
                AileronAuxDeflec2 = -0.05;
            }

            if (ThrottleAuxDeflec > -1 && ThrottleAuxDeflec < 1 && AileronAuxDeflec2 > -1 && AileronAuxDeflec2 < 1)
            {
                servosControl.m_cs_steerF_m1p1 = AileronAuxDeflec2 * -1;
                servosControl.m_cs_steerR_m1p1 = AileronAuxDeflec2;
                servosControl.m_cs_thr_m1p1 = ThrottleAuxDeflec;
                // time starts at 0 in ServosControl and is bumped once per packet, so the first
                // packet carries 1.
                servosControl.time++;

                output.Send(servosControl.Create_UDP_Packet(), servosControl.Create_UDP_Packet().Length);
            }
        }

        public void Stop()
        {
            conn.Close();
        }

        public void ClearAllWP()
        {
        }

        public void RemoveWP(id_wp WP_id)
        {
        }

        public void SendIAS(float ias)
        {
        }

        public void SendALT(float alt)
        {
        }

        public void SendBRG(float brg)
        {
        }

        public void ChangeState(VasStates State)
        {
            // NextState is set for every state passed in, including states with no case below,
            // before any command is sent.
            globalArea_VAS.vas_States_Manager.NextState = State.GetVasStateType();
            switch (State.GetVasStateType())

            {
                case VasStateType.BOOT:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Confiure_Check_Responsibility)
                    {
                        Process Ap04_Process;
                        Ap04_Process = new Process();
						// The script path comes from settings. The TCP connection is attempted
						// only after a fixed 2000 ms pause following the process start.
						Ap04_Process.StartInfo.FileName = globalArea_VAS.appoperties.script;
                        Ap04_Process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                        Ap04_Process.Start();
                        Thread.Sleep(2000);

                        conn.Create_TCP_Connection();
                        // This is the only place RoverCommandsData is assigned.
                        RoverCommandsData = conn.TCPstream;

                        System.Console.WriteLine("TCP connection Ready");

                        VAS.publisher.CurrentState(new VasStates(VasStateType.BOOT, (StateParameters)null));
                    }
                    else
                    {
                        // Without the configure-check responsibility, no process or TCP link is
                        // started and BOOT is not published from here.
                        RoverStates.CONFIGURE_CHECK();
                    }
                    break;
                case VasStateType.INITENG:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Parking_Responsibility)
                    {

                        VAS.publisher.CurrentState(new VasStates(VasStateType.INITENG, (StateParameters)null));
                    }
                    break;
                case VasStateType.RDY2TXI:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Auto_Taxi_Responsibility)
                    {
                        // Engaging the autopilot switch here (1) and disengaging it in TAKEOFF (0)
                        // are both gated by the auto-taxi responsibility flag.
                        string s = "objModem2GS.m_cs_switchEngageAP=1;";
                        string s2 = s + '\0';
                        byte[] bytes_data = Encoding.ASCII.GetBytes(s2);
                        RoverCommandsData.Write(bytes_data, 0, bytes_data.Length);

                        VAS.publisher.CurrentState(new VasStates(VasStateType.RDY2TXI, (StateParameters)null));
                    }
                    break;
                case VasStateType.TAKEOFF:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Auto_Taxi_Responsibility)
                    {
                        string s = "objModem2GS.m_cs_switchEngageAP=0;";
                        string s2 = s + '\0';
                        byte[] bytes_data = Encoding.ASCII.GetBytes(s2);
                        RoverCommandsData.Write(bytes_data, 0, bytes_data.Length);
                        VAS.publisher.CurrentState(new VasStates(VasStateType.TAKEOFF, (StateParameters)null));
                    }
                    break;
            }
		}

        
        }
}
