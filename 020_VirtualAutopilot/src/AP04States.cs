/*
 * Translates between the autopilot's numeric mode codes and mode names, sends mode-change
 * commands, and mirrors the autopilot mode into the VAS state. Each mode method passes a one-byte
 * code to CreateandSend, which wraps it in a SET_MODE guidance packet and hands it to the relay
 * singleton. ReturnAP04StateType decodes the same codes back into mode names.
 * CheckAPStateEquivalence reads currentAPmode, and for some modes also the states manager's
 * NextState. It then stores a matching VasStates as the current VAS state and publishes it through
 * the shared Publisher.
 */
using System.IO.Ports;
using VirtualAutopilotInterface;
using USAL;
using VirtualAutopilot;

namespace VirtualAutopilot
{
    class AP04States
    {
        /// <summary>
        /// AUTOMATIC and CheckAPStateEquivalence both read this field, but this class never assigns
        /// it, so callers must keep it in step with the autopilot before relying on either method.
        /// </summary>
        public AP04StateType currentAPmode;
        private byte[] setmode_packet;
        private byte[] final_packet;
        /// <summary>
        /// This is the process-wide Publisher, fetched when this object is built. CurrentState
        /// calls through its container, so Publisher.Add_container must have run before
        /// CheckAPStateEquivalence publishes anything.
        /// </summary>
        private Publisher publisher = Publisher.getInstance();
        private Packet_Structures structures = Packet_Structures.getInstance();

        public AP04States()
        { 
        
        }

       

        /// <summary>
        /// Decodes a mode code using the same numbers the mode methods below send; for example, 3
        /// gives AUTOMATIC and 7 gives MANUAL_HOT. The codes 1 and 6, negatives and anything above
        /// 8 all fall to Reserved.
        /// </summary>
        public AP04StateType ReturnAP04StateType(int state)
        {
            switch (state)
            {
                case 0: return AP04StateType.MANUAL; 
                case 2: return AP04StateType.DIRECTED;
                case 3: return AP04StateType.AUTOMATIC;
                case 4: return AP04StateType.LAND;
                case 5: return AP04StateType.TAKEOFF;
                case 7: return AP04StateType.MANUAL_HOT;
                case 8: return AP04StateType.SAFE;
                default: return AP04StateType.Reserved;
            }
        }

        public void MANUAL()
        {
            byte[] set_mode = new byte [1] {0};
            CreateandSend(set_mode);
        }

        public void DIRECTED()
        {
            byte[] set_mode = new byte[1] { 2 };
            CreateandSend(set_mode);
        }

        public void AUTOMATIC()
        {
            // The send is skipped when the stored mode is already AUTOMATIC, so repeated calls
            // don't resend code 3; every other mode method sends each time it is called.
            if (currentAPmode != AP04StateType.AUTOMATIC)
            {
                byte[] set_mode = new byte[1] { 3 };
            CreateandSend(set_mode);
            }
        }

        public void LAND()
        {
            byte[] set_mode = new byte[1] { 4 };
            CreateandSend(set_mode);
        }

        public void TAKEOFF()
        {
            byte[] set_mode = new byte[1] { 5 };
            CreateandSend(set_mode);
        }

        public void MANUAL_HOT()
        {
            byte[] set_mode = new byte[1] { 7 };
            CreateandSend(set_mode);
        }

        public void SAFE()
        {
            byte[] set_mode = new byte[1] { 8 };
            CreateandSend(set_mode);
        }

        /// <summary>
        /// Every mode method funnels its one-byte code through here, where the payload becomes the
        /// data of a new SET_MODE Guidance packet that the relay singleton forwards. The caller's
        /// array reference is stored in final_packet, not copied.
        /// </summary>
        private void CreateandSend(byte[] setmode_packet)
        {
            final_packet = setmode_packet;
            
            Marea.Proprietary.AP04GCS02.AP04Relay simulator = Marea.Proprietary.AP04GCS02.AP04Relay.GetInstance();
            Marea.Proprietary.AP04GCS02.Guidance s1 = new Marea.Proprietary.AP04GCS02.Guidance();
            s1.type = Marea.Proprietary.AP04GCS02.GuidancePacket.SET_MODE;
            s1.data = setmode_packet;
            simulator.SendPacketToCPU(s1);
        
        }
        
        
        /// <summary>
        /// Maps the current autopilot mode to a VAS state. AUTOMATIC, MANUAL and MANUAL_HOT consult
        /// NextState, while DIRECTED, LAND, SAFE and TAKEOFF map directly. Each match stores one
        /// new VasStates and publishes another of the same type. When nothing matches, including
        /// Reserved, the state is left unchanged and nothing is published.
        /// </summary>
        public void CheckAPStateEquivalence(){
            
            VasStateType nextState;

            switch(currentAPmode){

                case (AP04StateType.AUTOMATIC):

                    // In AUTOMATIC only CLIMB, DESCENT and CRUISE are adopted; any other NextState
                    // leaves VasCurrentState unchanged and publishes nothing.
                    nextState = GlobalArea_VAS.getInstance().vas_States_Manager.NextState;

                    switch (nextState)
	                    {
                            case VasStateType.CLIMB : GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.CLIMB);
                                publisher.CurrentState(new VasStates(VasStateType.CLIMB));
                                break;

                            case VasStateType.DESCENT :  GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.DESCENT);
                                publisher.CurrentState(new VasStates(VasStateType.DESCENT));
                                break;

                            // CRUISE also publishes the current waypoint, but
                            // Publisher.CurrentWaypoint sends nothing while the waypoint id is
                            // null or its id_ref is 999.
                            case VasStateType.CRUISE: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.CRUISE);
                                publisher.CurrentState(new VasStates(VasStateType.CRUISE));
                                publisher.CurrentWaypoint();
                                break;

	                    }
                    break;


                case (AP04StateType.DIRECTED):

                    // DIRECTED always becomes HEADING, whatever NextState holds.
                    GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.HEADING);
                    publisher.CurrentState(new VasStates(VasStateType.HEADING ));
                    break;


                case (AP04StateType.LAND):

                    GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.LAND);
                    publisher.CurrentState(new VasStates(VasStateType.LAND));
                    break;



                case (AP04StateType.MANUAL):

                    // In MANUAL the accepted next states are RTB, RV, BOR, HOLD and TAXI. TAKEOFF
                    // and anything else cause no state change and no publish.
                    nextState = GlobalArea_VAS.getInstance().vas_States_Manager.NextState;

                    switch (nextState)
	                    {
                             case VasStateType.RTB : GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.RTB );
                                publisher.CurrentState(new VasStates(VasStateType.RTB ));
                                

                             break;


	                         // TAKEOFF is listed on its own here but behaves like default.
	                         case VasStateType.TAKEOFF:
                              break;

	                         case VasStateType.RV: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.RV);
                                publisher.CurrentState(new VasStates(VasStateType.RV));
                                
                              break;

	                        case VasStateType.BOR: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.BOR);
                                publisher.CurrentState(new VasStates(VasStateType.BOR));
                               
                              break;

	                        case VasStateType.HOLD: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.HOLD);
                                publisher.CurrentState(new VasStates(VasStateType.HOLD));
                               
                              break;

	                        case VasStateType.TAXI: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.TAXI);
                                publisher.CurrentState(new VasStates(VasStateType.TAXI));
                               
                              break;

	                        default : break;
	                    }   break;

                case (AP04StateType.MANUAL_HOT):

                    // MANUAL_HOT repeats MANUAL's next-state table case for case, so editing one
                    // list without the other makes the two modes diverge.
                    nextState = GlobalArea_VAS.getInstance().vas_States_Manager.NextState;

                    switch (nextState)
	                    {
                             case VasStateType.RTB : GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.RTB );
                                publisher.CurrentState(new VasStates(VasStateType.RTB ));
                            
                             break;
	                         case VasStateType.TAKEOFF:
                              break;

	                         case VasStateType.RV: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.RV);
                                publisher.CurrentState(new VasStates(VasStateType.RV));
                             
                              break;

	                        case VasStateType.BOR: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.BOR);
                                publisher.CurrentState(new VasStates(VasStateType.BOR));
                               
                              break;

	                        case VasStateType.HOLD: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.HOLD);
                                publisher.CurrentState(new VasStates(VasStateType.HOLD));
                               
                              break;

	                        case VasStateType.TAXI: GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.TAXI);
                                publisher.CurrentState(new VasStates(VasStateType.TAXI));
                               
                              break;
	                        
	                        default : break;
	                    }   break;

                case (AP04StateType.SAFE):

                    GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.SAFE);
                    publisher.CurrentState(new VasStates(VasStateType.SAFE));
                    break;


                case (AP04StateType.TAKEOFF):

                    // TAKEOFF mode maps straight to the TAKEOFF state here, unlike in MANUAL,
                    // where a TAKEOFF next state is ignored.
                    GlobalArea_VAS.getInstance().vas_States_Manager.VasCurrentState = new VasStates(VasStateType.TAKEOFF);
                    publisher.CurrentState(new VasStates(VasStateType.TAKEOFF));
                    break;

               

            }

        }

    }
}
