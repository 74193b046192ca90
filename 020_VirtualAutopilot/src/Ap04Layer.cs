/*
 * Ap04Layer is the IAutopilot that talks to the AP04 through the AP04Relay singleton. Each
 * outgoing call builds one Guidance or HighLevelTMTC packet and sends it to the CPU, while
 * ListenAP loops on ReceivePacketFromCPU and hands each packet to a _ProcessArea. Start must run
 * first, since it creates that processor and stores the service whose publisher ChangeState uses.
 * Waypoint ids are mapped to AP04 slot ids through the shared listAP, which SendWP fills and
 * RemoveWP empties. ChangeState records the requested state, then either leaves the state to the
 * VAS, when the settings give the VAS that responsibility, or commands the AP04 through
 * AP04States.
 */
using System;
using log4net;
using log4net.Config;
using System.Reflection;
using System.IO;
using Marea.Proprietary.AP04GCS02;
using System.Threading;
using USAL;
using VirtualAutopilotInterface;
namespace VirtualAutopilot
{
    class Ap04Layer : IAutopilot
    {
        /// <summary>
        /// Process-wide relay returned by GetInstance, so it is shared with any other caller; every
        /// send and receive in this class goes through it.
        /// </summary>
        private Marea.Proprietary.AP04GCS02.AP04Relay ap04Relay = Marea.Proprietary.AP04GCS02.AP04Relay.GetInstance();
        private GlobalArea_VAS globalArea_VAS = GlobalArea_VAS.getInstance();
        
        
        protected VirtualAutopilotService VAS;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created by Start; ListenAP dereferences it, so ListenAP must not run before Start.
        /// </summary>
        private _ProcessArea process;
        private Packet_Structures structures = Packet_Structures.getInstance();
        private AP04States ap04states = new AP04States();
        /// <summary>
        /// Volatile so that a Stop called from another thread is seen by the ListenAP loop.
        /// </summary>
        private volatile bool end;
        /// <summary>
        /// Shared mapping between waypoint ids and AP04 slot ids, taken from GlobalArea_AP04 so
        /// that other code sees the same entries.
        /// </summary>
        private ListAP listAP =  GlobalArea_AP04.getInstance().listap;
        


        /// <summary>
        /// Stores the service, builds the packet processor and clears the stop flag, so a later
        /// ListenAP loop runs again after an earlier Stop.
        /// </summary>
        public void Start(VirtualAutopilotService VAS)
        {
            this.VAS = VAS;
            process = new _ProcessArea();
            end = false;
        }

        /// <summary>
        /// Blocks on the relay for each packet and processes it on the calling thread. The end flag
        /// is checked only between packets, so after Stop the loop ends only once the next packet
        /// has arrived and been processed.
        /// </summary>
        public void ListenAP()
        {
            log.Info("Thread de Telemetria Arrancado");
            while (!end)
            {
                Marea.Proprietary.AP04GCS02.Packet packet = ap04Relay.ReceivePacketFromCPU();
                process.processPacket(packet);
               
            }
        }

        public void Stop()
        {
            end = true;     
        }

        /// <summary>
        /// Returns 1 when a SET_WP packet was sent and 0 when listAP is full; in that case nothing
        /// is sent and no slot is taken.
        /// </summary>
        public int SendWP(Waypoint wp)
        {
            if (!listAP.IsFull())
            {
                // The slot id is taken before the packet is built because the packet carries it;
                // the AP04 knows the waypoint only by this id.
                int id_AP04 = listAP.Add(wp.id);

                // The true flag passed to SET_WP.Create here, against false with an empty Waypoint
                // in RemoveWP, is the only difference between adding and deleting a waypoint slot.
                Guidance send = new Guidance();
                send.data = SET_WP.Create(wp, true, id_AP04); //create a package
                send.type = GuidancePacket.SET_WP;
                ap04Relay.SendPacketToCPU(send); //send to the CPU
                return 1;
               
            }
            else return 0;
            

           
        }

        /// <summary>
        /// Deletes a waypoint on the AP04 by resending its slot with the false flag, then frees the
        /// slot in listAP. An id_ref of 999, or an id with no slot (get_id_AP returns -1), leaves
        /// both the AP04 and the list untouched.
        /// </summary>
        public void RemoveWP(USAL.id_wp WP_id)
        {
            if (WP_id.id_ref == 999) { }
            else
            {
                int id_AP04 = listAP.get_id_AP(WP_id);
                if (id_AP04 != -1)
                {
                
                    //delete in ap04
                    Guidance send = new Guidance();
                    send.data = SET_WP.Create(new Waypoint(), false, id_AP04);
                    send.type = GuidancePacket.SET_WP;
                    // The packet goes out before the slot is freed, so the slot cannot be handed
                    // to another waypoint before the AP04 has been told.
                    ap04Relay.SendPacketToCPU(send); 

                    // delete in list
                    listAP.Remove(listAP.get_id_AP(WP_id));
                }
                else
                {

                }
            }
            
        }

        /// <summary>
        /// Sends the runway as one SET_RWY packet; no state is kept here.
        /// </summary>
        public void SendRWY(Runway rwy)
        {
            Guidance send = new Guidance();
            send.data = SET_RWY.Create(rwy);
            send.type = GuidancePacket.SET_RWY;
            ap04Relay.SendPacketToCPU(send);
        }

        /// <summary>
        /// The payload is the four bytes of the float in the machine's byte order, from
        /// BitConverter. SendALT and SendBRG build their packets the same way, with SET_ALT and
        /// SET_BRG.
        /// </summary>
        public void SendIAS(float ias)
        {
            Guidance servoControlAP04 = new Guidance();
            servoControlAP04.data = BitConverter.GetBytes(ias);
            servoControlAP04.type = GuidancePacket.SET_IAS;
            ap04Relay.SendPacketToCPU(servoControlAP04);
        }

        public void SendALT(float alt)
        {
            Guidance servoControlAP04 = new Guidance();
            servoControlAP04.data = BitConverter.GetBytes(alt);
            servoControlAP04.type = GuidancePacket.SET_ALT;
            ap04Relay.SendPacketToCPU(servoControlAP04);
        }


        public void SendBRG(float brg)
        {
            Guidance servoControlAP04 = new Guidance();
            servoControlAP04.data = BitConverter.GetBytes(brg);
            servoControlAP04.type = GuidancePacket.SET_BRG;
            ap04Relay.SendPacketToCPU(servoControlAP04);
        }



        /// <summary>
        /// Sends CLEAR_FP with an empty, not null, payload.
        /// </summary>
        public void ClearAllWP()
        {
            Guidance send = new Guidance();
            send.type = GuidancePacket.CLEAR_FP;
            send.data = new byte[0];
            ap04Relay.SendPacketToCPU(send);
        }

        /// <summary>
        /// Converts the four deflections with CONTROL.Create into eight bytes and sends them as a
        /// HighLevelTMTC CONTROL packet, not as a Guidance one.
        /// </summary>
        public void ManualNavigation(SetDeflecSurfCont deflecSurfCont)
        {
            // The servo commands are the high-level CONTROL packet (0xA5 0x12), as the AP04 reads them.
            HighLevelTMTC servoControlAP04 = new HighLevelTMTC();
            servoControlAP04.data = CONTROL.Create(deflecSurfCont.AileronServoDeflec, deflecSurfCont.ElevatorServoDeflec, deflecSurfCont.RuderServoDeflec, deflecSurfCont.ThrottleServoDeflec);
            servoControlAP04.type = Marea.Proprietary.AP04GCS02.HighLevelTMTCPacket.CONTROL;
            ap04Relay.SendPacketToCPU(servoControlAP04);
        }

        public void ASKState()
        {
        }

        /// <summary>
        /// NextState is set first, for every state and whatever follows. Each case then reads its
        /// responsibility flag from the VAS settings: true means the VAS handles the state itself,
        /// and false means the AP04 is asked to change mode through AP04States. Cases that publish
        /// CurrentState here report the state at once; LAND, TAKEOFF, DIRECTED, HOLD_AT and
        /// WAYPOINT_NAV publish nothing here.
        /// </summary>
        public void ChangeState(VasStates State)
        {
            globalArea_VAS.vas_States_Manager.NextState = State.GetVasStateType();

            switch(State.GetVasStateType())
            {
                #region STOP
                case VasStateType.LAND:
                    // When the VAS owns landing, the AP04 gets no command; otherwise it is put
                    // into its LAND mode.
                    if (globalArea_VAS.vassettings.statesResponsabilities.Auto_Land_Responsibility)
                    { 
                        //I am Autonomous dont tell me
                    }
                    else 
                        ap04states.LAND();
                        
                    break;

                case VasStateType.TAKEOFF:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Auto_Take_Off_Responsibility)
                    { 
                        //I am Autonomous dont tell me
                    }
                    else 
                        ap04states.TAKEOFF();

                    break;                
                
                // Both branches of the flag test are empty, so TAXI is published at once whatever
                // the setting; CONFIGURE_CHECK, LAND_ABORT, LAND_PATTERN, PARKING_CHECK and STOP
                // behave the same way.
                case VasStateType.TAXI:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Auto_Taxi_Responsibility)
                    {
                    
                    }
                    else 
                    {
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.TAXI, null));
                    break;

                case VasStateType.CONFIGURE_CHECK:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Confiure_Check_Responsibility)
                    {

                    }
                    else
                    {
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.CONFIGURE_CHECK, null));
                    break;

                case VasStateType.DIRECTED:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Directed_Responsibility)
                    {
                        //I am Autonomous dont tell me
                    }
                    else 
                        ap04states.DIRECTED();

                    break;

                case VasStateType.HOLD_AT:
                    // HOLD_AT and MANUAL_TAXI are the two cases where a true flag runs VAS code.
                    // Here a new Hold runs Run_Hold; with a false flag nothing is sent to the
                    // AP04.
                    if (globalArea_VAS.vassettings.statesResponsabilities.Hold_Responsibility)
                    {
                        //I am Autonomous dont tell me
                        VirtualAutopilot.VASStatesImplementation.Hold hold = new VirtualAutopilot.VASStatesImplementation.Hold();
                        hold.Run_Hold();
                    }
                    else
                    {
                    }
                    break;

                case VasStateType.LAND_ABORT:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Land_Abort_Responsibility)
                    {

                    }
                    else
                    {
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.LAND_ABORT, null));
                    break;

                case VasStateType.LAND_PATTERN:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Land_Pattern_Responsibility)
                    {

                    }
                    else
                    {
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.LAND_PATTERN, null));
                    break;

                // With the VAS responsible, MANUAL is published directly. Otherwise it is
                // published only if the AP04 already reports MANUAL or MANUAL_HOT; any other mode
                // gets a MANUAL_HOT request and nothing is published. For example, with the flag
                // false and currentAPmode AUTOMATIC, MANUAL_HOT is requested; a repeated call made
                // once currentAPmode reads MANUAL publishes MANUAL.
                case VasStateType.MANUAL:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Manual_Responsibility) {
                        VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL, null));
                    }
                    else
                    {
                        if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL_HOT || GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL)
                        {
                            VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL, null));
                        }
                        else
                        {
                            ap04states.MANUAL_HOT();
                        }
                    }
                    break;

                // Same check as MANUAL in the false branch, but a true flag leads to neither a
                // command nor a published state; MANUAL_NAV and MANUAL_TAKEOFF below behave the
                // same way.
                case VasStateType.MANUAL_LAND:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Manual_Land_Responsibility)
                    {
                  
                    }
                    else
                    {
                        if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL_HOT || GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL)
                        {
                            VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_LAND, null));
                        }
                        else
                        {
                            ap04states.MANUAL_HOT();
                        }
                    }
                    break;

                case VasStateType.MANUAL_NAV:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Manual_Navitagion_Responsibility)
                    {

                    }
                    else
                    {
                        if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL_HOT || GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL)
                        {
                            VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_NAV, null));
                        }
                        else
                        {
                            ap04states.MANUAL_HOT();
                        }
                    }
                    break;

                case VasStateType.MANUAL_TAKEOFF:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Manual_Take_Off_Responsibility)
                    {

                    }
                    else
                    {
                        if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL_HOT || GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL)
                        {
                            VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_TAKEOFF, null));
                        }
                        else
                        {
                            ap04states.MANUAL_HOT();
                        }
                    }
                    break;

                case VasStateType.MANUAL_TAXI:
                    // A true flag runs ManualTaxi before MANUAL_TAXI is published.
                    if (globalArea_VAS.vassettings.statesResponsabilities.Manual_Taxi_Responsibility)
                    {
                        VirtualAutopilot.VASStatesImplementation.ManualTaxi ManualTaxi = new VirtualAutopilot.VASStatesImplementation.ManualTaxi();
                        ManualTaxi.Run_ManualTaxi();
                        VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_TAXI, null));
                    }
                    else
                    {
                        if (GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL_HOT || GlobalArea_AP04.getInstance().ap04state.currentAPmode == AP04StateType.MANUAL)
                        {
                            VAS.publisher.CurrentState(new VasStates(VasStateType.MANUAL_TAXI, null));
                        }
                        else
                        {
                            ap04states.MANUAL_HOT();
                        }
                    }
                    break;

                case VasStateType.PARKING_CHECK:
                
                //FOR PARKING ALLOWED OR NOT
                    if (globalArea_VAS.vassettings.statesResponsabilities.Parking_Responsibility)
                    {
                        
                    }
                    else
                    {
                    }

                    VAS.publisher.CurrentState(new VasStates(VasStateType.PARKING_CHECK, null));
                    break;

                // All four SAFE_* cases map onto the single AP04 SAFE mode when the VAS is not
                // responsible, and each publishes its own state at once whatever the flag.
                case VasStateType.SAFE_HOLD:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Safe_Hold_Responsibility)
                    {

                    }
                    else
                    {
                        ap04states.SAFE();
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.SAFE_HOLD, null));
                    break;

                case VasStateType.SAFE_LAND:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Safe_Land_Responsibility)
                    {

                    }
                    else
                    {
                        ap04states.SAFE();
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.SAFE_LAND, null));
                    break;

                case VasStateType.SAFE_REACTION:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Safe_Reaction_Responsibility)
                    {

                    }
                    else
                    {
                        ap04states.SAFE();
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.SAFE_REACTION, null));
                    break;

                case VasStateType.SAFE_RETURN:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Safe_Return_Responsibility)
                    {

                    }
                    else
                    {
                        ap04states.SAFE();
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.SAFE_RETURN, null));
                    break;

                // STOP sends nothing to the AP04 and is published at once.
                case VasStateType.STOP:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Stop_Responsibility)
                    {

                    }
                    else
                    {
                    }
                    VAS.publisher.CurrentState(new VasStates(VasStateType.STOP, null));
                    break;

                // Waypoint navigation corresponds to the AP04 AUTOMATIC mode; nothing is published
                // here.
                case VasStateType.WAYPOINT_NAV:
                    if (globalArea_VAS.vassettings.statesResponsabilities.Waypoint_Navigation_Responsibility)
                    {
                        //I am Autonomous dont tell me
                    }
                    else
                        ap04states.AUTOMATIC();

                        
                    break;

                    #endregion
            }
        }
   
    }
}
